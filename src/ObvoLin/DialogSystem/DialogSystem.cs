using UnityEngine;
using ObvoLin.Quests;
namespace ObvoLin.DialogSystem
{
    public class DialogSystem : MonoBehaviour
    {
        public bool                         AutoUpdate = true;
        public ConversationDatabase         Database;
        public QuestLookup                  Quests;
        public VariableLookup               Variables;
        public ActorLookup                  Actors;
        public DialogSystemInternal.DialogSystemSettings     InitSettings;
        
        /// <summary>
        /// The static system is set up in Awake, so other scripts should use it from Start onward.
        /// </summary>
        void Awake()
        {
            DialogSystemInternal.Init(Database, Variables, Actors, InitSettings);
            DialogSystemInternal.InitQuests(Quests, null);
            // With AutoUpdate off, this component stops running Update, and something else must
            // call DialogSystemInternal.Update each frame.
            if(!AutoUpdate)
            {
                enabled = false;
            }
        }

        void Update()
        {
            DialogSystemInternal.Update(Time.deltaTime);
        }
    }
}
