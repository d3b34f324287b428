using UnityEngine;
using UnityEngine.UIElements;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// A conversation editor view: told which node plays, and asked by steps to draw their links.
    /// </summary>
    public interface IConversationEditor
    {
        void DisplayingNode(Conversation conversation, int nodeID, bool displaying);
        void DrawConnection(MeshGenerationContext cxt, int fromNode, int toNode, Color color, float width = 1f);
    }
}
