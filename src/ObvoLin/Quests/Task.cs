/*
 * Stores a set of named bit flags as an asset. Each TaskItem names one mask value, and the runtime
 * _taskValue holds the combination currently set. Flags are added, removed and tested with bitwise
 * operations, and LoadValue replaces the whole value at once.
 */
namespace ObvoLin.Quests
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "ObvoLin/Quests/Task")]
    public class Task : ScriptableObject
    {
        /// <summary>
        /// GetNextAvailableMaskID hands out powers of two for TaskValue.
        /// </summary>
        [System.Serializable]
        public struct TaskItem
        {
            public int TaskValue;
            public string TaskName;
        }

        [HideInInspector]
        [SerializeField]
        private int _taskID = 0;
        [SerializeField]
        private string _devDescription;
        public TaskItem[] _tasks;

        [System.NonSerialized]
        private TaskLookup _lookup;
        /// <summary>
        /// Runtime flag value. It is not serialized, so it starts at 0 on each load until LoadValue
        /// or AddFlags sets it.
        /// </summary>
        [System.NonSerialized]
        private int _taskValue = 0;

        public int taskID => _taskID;
        public int taskValue => _taskValue;

        public void Init(TaskLookup l)
        {
            _lookup = l;
        }

        public void OnCreated(int id)
        {
            _taskID = id;
        }

        public void ResetTask()
        {
            _taskID = 0;
        }

        public static bool ContainsAnyFlags(Task layer, int flags)
        {
            // True when any bit of flags is set, not necessarily all of them; for example, a value
            // of 5 with flags 6 gives 4, which is non-zero, so the result is true.
            return (layer._taskValue & flags) != 0;
        }

        public bool HasFlags(int v)
        {
            return ContainsAnyFlags(this, v);
        }

        public void AddFlags(int f)
        {
            _taskValue |= f;
        }

        public void RemoveFlags(int f)
        {
            // Clears only the given bits; for example, 7 with f = 2 gives 5.
            _taskValue &= ~f;
        }

        public void LoadValue(int v)
        {
            _taskValue = v;
        }

        /// <summary>
        /// Returns the first power of two, starting at 1, that no TaskValue uses; with values 1, 2
        /// and 8 it returns 4. NextPowerOfTwo(n + 1) steps from one power of two to the next.
        /// </summary>
        public int GetNextAvailableMaskID()
        {
            if (_tasks == null) return 1;
            int nextAvailableTaskMask = 1;
            bool isAvailable = false;

            while (!isAvailable)
            {
                bool taskMaskToCheckIsReserved = false;

                for(int i = 0; i < _tasks.Length; i++)
                {
                    if(_tasks[i].TaskValue == nextAvailableTaskMask)
                    {
                        taskMaskToCheckIsReserved = true;
                        break;
                    }
                }

                if (taskMaskToCheckIsReserved)
                {
                    nextAvailableTaskMask = Mathf.NextPowerOfTwo(nextAvailableTaskMask + 1);//if current value not available, get next power of 2, increase loop
                }
                else
                {
                    isAvailable = true;//if current value is available, set exit current loop
                }
            }

            return nextAvailableTaskMask;
        }

        public string[] GetTaskNames()
        {
            string[] names = new string[_tasks.Length];

            for(int i = 0; i < names.Length; i++)
            {
                names[i] = _tasks[i].TaskName;
            }

            return names;
        }
    }
}
