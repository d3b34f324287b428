namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Marks what runs a node in time and hands itself to the node's steps on entry (ActiveNode).
    /// </summary>
    public interface INodeController
    {
    }
}
