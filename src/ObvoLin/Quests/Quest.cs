/*
 * Defines quests as assets with ordered entries, plus a lookup asset that performs every state
 * change. A quest's Give, Unlock and Complete calls forward to the QuestLookup passed to Init,
 * which moves the quest from Inactive to Active to Complete and unlocks entries. Unlocking an
 * entry marked to complete the quest completes it, and completing a quest with an entry also
 * unlocks that entry. Quest state, entry unlocks and the lookup link are not serialized, so
 * QuestLookup.Init has to run each session to set them up.
 */
namespace ObvoLin.Quests
{
    using ObvoLin.Localization;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.Serialization;

    [CreateAssetMenu(menuName = "ObvoLin/Quests/Quest")]
    public class Quest : ScriptableObject
    {
        /// <summary>
        /// Hidden from the inspector and set through OnCreated; QuestLookup.FindQuest matches on
        /// this value.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private int _questID = 0;
        [SerializeField]
        private string _devDescription;
        [SerializeField]
        private LocalizedTextObject _title;
        [SerializeField]
        private LocalizedTextObject _description;
        [SerializeField]
        private QuestEntry[] _entries = new QuestEntry[0];
        [SerializeField]
        private List<Quest> _quests = new List<Quest>();
        [SerializeField]
        private UnityEvent _completeEvent;

        [NonSerialized]
        private QuestLookup _lookup;
        /// <summary>
        /// Reset to Inactive by Init and never saved with the asset.
        /// </summary>
        [NonSerialized]
        private QuestState _state = QuestState.Inactive;


        public int questID => _questID;
        public QuestEntry[] entries => _entries;
        public LocalizedTextObject titleObj => _title;
        public string title => _title.text;
        public LocalizedTextObject descriptionObj => _description;
        public string description => _description.text;

        public void OnCreated(int id)
        {
            _questID = id;
        }
        public List<Quest> quests => _quests;
        public QuestState questState => _state;

        /// <summary>
        /// Has to run before any Give, Unlock or Complete call, because those go through _lookup.
        /// It also resets the quest to Inactive and each entry to its initial unlocked state.
        /// </summary>
        public void Init(QuestLookup l)
        {
            _lookup = l;
            _state = QuestState.Inactive;

            for(int i = 0; i < _entries.Length; i++)
            {
                _entries[i].Reset();
            }
        }

        /// <summary>
        /// Searches by entry ID, which need not equal the array position. Returns null when no
        /// entry has the ID, and the first match when IDs repeat.
        /// </summary>
        public QuestEntry GetEntry(int id)
        {
            for(int i = 0; i < _entries.Length; i++)
            {
                if (_entries[i].entryID == id) return _entries[i];
            }

            return null;
        }

        /// <summary>
        /// Returns the array position of the entry with this ID, or -1 when no entry has it.
        /// </summary>
        public int GetEntryOrder(int id)
        {
            for(int i = 0; i < _entries.Length; i++)
            {
                if (_entries[i].entryID == id) return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns the smallest non-negative ID not used by any entry; with IDs 0, 1 and 3 it
        /// returns 2. Each probe scans every entry.
        /// </summary>
        public int GetNextAvailableEntryID()
        {
            int nextAvailableEntryID = 0;

            while (IsEntryIDReserved(nextAvailableEntryID))
            {
                nextAvailableEntryID++;
            }

            return nextAvailableEntryID;
        }

        private bool IsEntryIDReserved(int id)
        {
            for(int i = 0; i < _entries.Length; i++)
            {
                if (_entries[i].entryID == id) return true;
            }

            return false;
        }

        /// <summary>
        /// Renumbers entries to their array positions, so IDs 4, 0, 7 become 0, 1, 2. Any value
        /// stored elsewhere under an old ID then points to a different entry or to none.
        /// </summary>
        public void RegenerateEntryIDs()
        {
            for(int i = 0; i < _entries.Length; i++)
            {
                _entries[i].SetID(i);
            }
        }

        /// <summary>
        /// Returns 0 for an empty array, the same result as when the highest ID is 0.
        /// </summary>
        private int GetHighestEntryID()
        {
            int highestEntryID = 0;

            for(int i = 0; i < _entries.Length; i++)
            {
                if (_entries[i].entryID > highestEntryID)
                {
                    highestEntryID = _entries[i].entryID;
                }
            }

            return highestEntryID;
        }

        public void GiveQuest()
        {
            // -1 gives the quest without unlocking any entry.
            GiveQuest(-1);
        }

        public void GiveQuest(int entry)
        {
            _lookup.GiveQuest(this, entry);
        }

        

        public void UnlockEntry(int entry)
        {
            _lookup.UnlockEntry(this, entry);
        }

        public void CompleteQuest()
        {
            // -1 completes the quest without unlocking any entry.
            CompleteQuest(-1);
        }

        public void CompleteQuest(int entry)
        {
            _lookup.CompleteQuest(this, entry);
        }

        public void SetState(QuestState s)
        {
            _state = s;
        }

        /// <summary>
        /// QuestLookup.CompleteQuest calls this right after it sets the state to Complete.
        /// </summary>
        public void DoComplete()
        {
            _completeEvent.Invoke();
        }

        public string GetQuestEntryEditorDesc(int entry)
        {
            QuestEntry e = GetEntry(entry);

            // Falls back to the bare number when no entry has this ID.
            return e != null ? e.getEditorText : entry.ToString();
        }
    }

    /// <summary>
    /// One step of a quest: a stable ID, localized text, a flag for starting unlocked, and a flag
    /// that makes unlocking this step complete the whole quest.
    /// </summary>
    [Serializable]
    public class QuestEntry
    {
        [SerializeField]
        private int _entryID = 0;
        [SerializeField]
        private LocalizedTextObject _text = new LocalizedTextObject();
        [SerializeField]
        private bool _initUnlocked = false;
        [SerializeField]
        //If set to true, completing this quest entry makes the entier quest complete
        private bool _completeQuest = false;

        /// <summary>
        /// Runtime unlock state, which Reset copies from _initUnlocked.
        /// </summary>
        [NonSerialized]
        private bool _isUnlocked = false;

        public int entryID => _entryID;
        public LocalizedTextObject textObj => _text;
        public string text => _text.text;
        public bool initUnlocked => _initUnlocked;
        public bool completeQuest => _completeQuest;
        public bool isUnlocked { get { return _isUnlocked; } set { _isUnlocked = true; } }
        /// <summary>
        /// Editor label made of the ID and at most the first 20 characters of the text, for example
        /// "3: Find the key".
        /// </summary>
        public string getEditorText { get { var t = _text.text; return string.Format("{0}: {1}", _entryID, t.Substring(0, Mathf.Min(20, t.Length))); } }

        public void Reset()
        {
            _isUnlocked = _initUnlocked;
        }

        public void SetID(int id)
        {
            _entryID = id;
        }
    }

    /// <summary>
    /// Attribute carrying one optional string, dataField, which defaults to empty; deriving from
    /// PropertyAttribute lets a Unity property drawer pick it up.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class QuestEntryProperty : PropertyAttribute
    {
        public string dataField = "";

        public QuestEntryProperty(string dataField = "")
        {
            this.dataField = dataField;
        }
    }

    [CreateAssetMenu(menuName = "ObvoLin/Quests/QuestLookup")]
    public class QuestLookup : ScriptableObject
    {
        /// <summary>
        /// Every quest known to the lookup; Init, ID reservation and FindQuest all work over this
        /// list.
        /// </summary>
        [SerializeField]
        private List<Quest> _allQuests = new List<Quest>();
        [SerializeField]
        private List<Quest> _quests = new List<Quest>();

        /// <summary>
        /// Uses the same smallest-free-number search as Quest.GetNextAvailableEntryID, applied to
        /// questID values in _allQuests.
        /// </summary>
        private int GetNextAvailableQuestID()
        {
            int nextAvailableQuestID = 0;

            while (IsQuestIDReserved(nextAvailableQuestID))
            {
                nextAvailableQuestID++;
            }

            return nextAvailableQuestID;
        }

        private bool IsQuestIDReserved(int id)
        {
            for(int i = 0; i < _allQuests.Count; i++)
            {
                if (_allQuests[i].questID == id) return true;
            }

            return false;
        }

        public List<Quest> allQuests => _allQuests;
        public List<Quest> quests => _quests;

        /// <summary>
        /// Calls Init on each quest with this lookup, which resets its state and entry unlocks;
        /// this is needed before any quest action.
        /// </summary>
        public void Init()
        {
            for(int i = 0; i < _allQuests.Count; i++)
            {
                _allQuests[i].Init(this);
            }
        }

        public void GiveQuest(Quest q, int entry)
        {
            // Only an Inactive quest can be given; for an Active or Complete quest nothing
            // happens, including the entry unlock.
            if(q.questState == QuestState.Inactive)
            {
                q.SetState(QuestState.Active);

                if(entry >= 0)
                {
                    UnlockEntry(q, entry);
                }
            }
        }

        public bool UnlockEntry(Quest q, int entry)
        {
            QuestEntry e = q.GetEntry(entry);

            // An unknown entry ID, including -1, returns false and changes nothing.
            if (e == null) return false;

            e.isUnlocked = true;

            // The state check stops CompleteQuest from running again when CompleteQuest itself
            // unlocks a completing entry. Unlocking such an entry on an Inactive quest completes
            // it directly.
            if(e.completeQuest && q.questState != QuestState.Complete)
            {
                CompleteQuest(q, -1);
            }

            return true;
        }

        public void CompleteQuest(Quest q, int entry)
        {
            // Completion happens once: a second call neither repeats the event nor unlocks the
            // given entry.
            if (q.questState == QuestState.Complete) return;

            // The state is set before the event and the unlock, so that UnlockEntry sees Complete
            // and does not call back into this method.
            q.SetState(QuestState.Complete);
            q.DoComplete();

            if (entry >= 0)
            {
                UnlockEntry(q, entry);
            }
        }

        public Quest FindQuest(int id)
        {
            // Returns null when no quest has the ID; with repeated IDs, the first in list order
            // wins.
            return _allQuests.Find(item => item.questID == id);

        }
    }
}
