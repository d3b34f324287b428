/*
 * Checks a quest's life cycle through its lookup: initial unlocks, giving the quest, completion by
 * an entry, and a reset by re-initialising. A counter on the completion event shows how often
 * completion fires.
 */
using System.Collections.Generic;
using ObvoLin.Quests;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    public class QuestsTests : HostTest
    {
        /// <summary>
        /// Builds an entry with its id and two private flags: unlocked at start, and completing the
        /// quest once unlocked.
        /// </summary>
        static QuestEntry Entry(int id, bool initUnlocked, bool completeQuest)
        {
            var e = new QuestEntry();
            e.SetID(id);
            Host.SetField(e, "_initUnlocked", initUnlocked);
            Host.SetField(e, "_completeQuest", completeQuest);
            return e;
        }

        [Fact]
        public void QuestGivenUnlockedAndCompletedReportsItsState()
        {
            var quest = ScriptableObject.CreateInstance<Quest>();
            int completed = 0;
            var onComplete = new UnityEvent();
            onComplete.AddListener(() => completed++);
            Host.SetField(quest, "_completeEvent", onComplete);
            Host.SetField(quest, "_entries", new[] { Entry(0, true, false), Entry(1, false, false), Entry(2, false, true) });
            var lookup = ScriptableObject.CreateInstance<QuestLookup>();
            Host.SetField(lookup, "_allQuests", new List<Quest> { quest });
            // Init applies the initial state: the quest is Inactive and entry 0, flagged to start
            // unlocked, is open.
            lookup.Init();
            Assert.Equal(QuestState.Inactive, quest.questState);
            Assert.True(quest.GetEntry(0).isUnlocked);

            quest.GiveQuest(1);
            Assert.Equal(QuestState.Active, quest.questState);
            Assert.True(quest.GetEntry(1).isUnlocked);
            // There is no entry 7, so the lookup reports failure.
            Assert.False(lookup.UnlockEntry(quest, 7));

            quest.UnlockEntry(2);
            Assert.Equal(QuestState.Complete, quest.questState);
            // Completing and giving again leave the quest Complete and the event count at 1.
            quest.CompleteQuest();
            quest.GiveQuest();
            Assert.Equal(QuestState.Complete, quest.questState);
            Assert.Equal(1, completed);

            // A second Init resets the quest to Inactive, so giving it straight at entry 2
            // completes it and fires the event a second time.
            lookup.Init();
            Assert.Equal(QuestState.Inactive, quest.questState);
            quest.GiveQuest(2);
            Assert.Equal(2, completed);
        }
    }
}
