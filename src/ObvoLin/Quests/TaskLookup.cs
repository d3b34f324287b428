namespace ObvoLin.Quests
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Owns every task asset, as QuestLookup owns the quests.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/Quests/TaskLookup")]
    public class TaskLookup : ScriptableObject
    {
        [SerializeField]
        private List<Task> _tasks = new List<Task>();

        public List<Task> tasks => _tasks;

        /// <summary>
        /// Hands every task its lookup.
        /// </summary>
        public void Init()
        {
            for(int i = 0; i < _tasks.Count; i++)
            {
                _tasks[i].Init(this);
            }
        }

        /// <summary>
        /// Returns null when no task has that ID.
        /// </summary>
        public Task FindTask(int id)
        {
            return _tasks.Find(item => item.taskID == id);
        }
    }
}
