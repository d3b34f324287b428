using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.DialogSystem
{/// <summary>
 /// Stores a list of actors in the game. This is an asset type so 
 /// the data stored here is not attached to a specific scene, but rather
 /// at the project level and thus shared across all scene instances
 /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/ActorLookup")]
    public class ActorLookup : ScriptableObject
    {
        [SerializeField]
        private List<DialogActor> _availableActors = null;
        /// <summary>
        /// Static, so it is shared by every ActorLookup instance: the last instance to run Init
        /// decides what GetActor returns.
        /// </summary>
        [System.NonSerialized]
        private static Dictionary<int, DialogActor> _actorLookup;

        public List<DialogActor> availableActors { get { return _availableActors; } }

        public void Init()
        {
            // Rebuilt from scratch on each call. Dictionary.Add throws if two actors share an
            // actorID, so IDs in the list must be unique.
            _actorLookup = new Dictionary<int, DialogActor>();
            for (int i = 0; i < _availableActors.Count; i++)
            {
                _availableActors[i].Init();
                _actorLookup.Add(_availableActors[i].actorID, _availableActors[i]);
            }
        }

        private bool IsActorIDReserved(int id)
        {
            for (int i = 0; i < _availableActors.Count 
                ; i++)
            {
                if (_availableActors[i].actorID == id)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Returns the smallest non-negative ID that no actor holds: with IDs 0, 1 and 3 it tests 0
        /// and 1, then stops at 2.
        /// </summary>
        private int GetNextAvailableActorID()
        {
            int index = 0;
            while (IsActorIDReserved(index))
            {
                index++;
            }
            return index;
        }

        public static DialogActor GetActor(int id)
        {
            DialogActor kActor = null;
            _actorLookup.TryGetValue(id, out kActor);
            return kActor;
        }
        public static bool IsActorIDValid(int id)
        {
            return _actorLookup.ContainsKey(id);
        }

        /// <summary>
        /// IDs without an actor are dropped, so the result keeps the order of ids but can be
        /// shorter.
        /// </summary>
        public List<DialogActor> GetActors(int[] ids)
        {
            var list = new List<DialogActor>();

            for (int i = 0; i < ids.Length; i++)
            {
                var a = GetActor(ids[i]);

                if (a)
                    list.Add(a);
            }

            return list;
        }

        public List<ActorSaveData> Save()
        {
            var list = new List<ActorSaveData>();

            for (int i = 0; i < _availableActors.Count; i++)
            {
                ActorSaveData v = new ActorSaveData();
                _availableActors[i].Save(ref v);
                list.Add(v);
            }

            return list;
        }
        public void Load(ref List<ActorSaveData> d)
        {
            for (int i = 0; i < d.Count; i++)
            {
                var a = GetActor(d[i].I);
                // The record is copied to a local because a List indexer result cannot be passed
                // by ref.
                var e = d[i];

                if (a != null)
                    a.Load(ref e);
            }
        }
        public void LoadPost(ref List<ActorSaveData> d)
        {
            for (int i = 0; i < d.Count; i++)
            {
                var a = GetActor(d[i].I);
                var e = d[i];

                if (a != null)
                    a.LoadPost(ref e);
            }
        }

        public void ResetActors()
        {
            for (int j = 0; j < _availableActors.Count; j++)
            {
                _availableActors[j].ResetActor();
            }
        }
    }
}
