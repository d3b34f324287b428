namespace ObvoLin.Quests
{
    using UnityEngine;

    /// <summary>
    /// The task asset lookup that DialogSystemInternal.InitQuests and Task.Init are handed, beside QuestLookup.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/Quests/TaskLookup")]
    public class TaskLookup : ScriptableObject
    {
    }
}
