using System;
using System.Collections.Generic;
using System.Linq;
using ObvoLin.DialogSystem;
using ObvoLin.Localization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ConversationSaveTests : ConversationScene
    {
        /// <summary>The running conversations as the game's save file holds them.</summary>
        [Serializable]
        class SaveFile
        {
            public List<ActiveConversationSaveData> Active;
        }

        readonly DialogActor _npc;

        public ConversationSaveTests()
        {
            // The game's actors carry inventories, whose item database is ready before any save is loaded.
            ScriptableObject.CreateInstance<ItemDatabase>().Init();
            _npc = ScriptableObject.CreateInstance<DialogActor>();
            Host.SetField(_npc, "_actorID", 1);
        }

        /// <summary>The scene's dialog system with the actor lookup saves name actors by.</summary>
        void Dialog(params Conversation[] conversations)
        {
            var actors = ScriptableObject.CreateInstance<ActorLookup>();
            Host.SetField(actors, "_availableActors", new List<DialogActor> { _player, _npc });
            Dialog(new DialogSystemInternal.DialogSystemSettings { Player = _player }, actors, conversations);
        }

        static void Start(Conversation c) => DialogSystemInternal.StartConversation(c, null, Conversation.StartType.Start);

        /// <summary>Saves the running conversations to JSON and stops them all, as leaving the game does.</summary>
        static string SaveAndStop()
        {
            string json = JsonUtility.ToJson(new SaveFile { Active = DialogSystemInternal.SaveActiveConversations() });
            DialogSystemInternal.StopAllConversations(true);
            return json;
        }

        /// <summary>Loads the saved conversations; the log then holds only what comes after.</summary>
        void Load(string json, float scrubForward = 0, DialogSystemInternal.LoadType type = DialogSystemInternal.LoadType.LoadGame)
        {
            _log.Lines.Clear();
            var data = JsonUtility.FromJson<SaveFile>(json).Active;
            DialogSystemInternal.LoadActiveConversations(ref data, scrubForward, type);
        }

        [Fact]
        public void SavedConversationResumesEachBranchAtItsNodeAndTimeAfterLoading()
        {
            var convo = Convo(1, new[] { _player, _npc }, Node(0, 1f, 1), Node(1, 1f), Node(2, 2f));
            Dialog(convo);
            Start(convo);
            Host.Run(0.5f, 0.25f);
            DialogSystemInternal.GetConversationController(convo).StartBranch(2, "side");
            DialogSystemInternal.GetConversationController(convo).SetDynamicTransitionTarget(7);
            Host.Run(1f, 0.25f);

            string json = SaveAndStop();
            Assert.False(DialogSystemInternal.IsConversationActive(convo) || DialogSystemInternal.IsPlayerInConversation());
            Load(json);

            // Node 1 is 0.5 s in and the side branch's node 2 1 s in: they end 0.5 s and 1 s later.
            Assert.True(DialogSystemInternal.IsPlayerInConversation());
            Assert.Equal(new[] { _player, _npc }, convo.currentParticipants);
            Assert.Equal(7, DialogSystemInternal.GetConversationController(convo).dynamicTransitionTarget);
            Host.Run(1.5f, 0.25f);
            Assert.Equal(new[] { "enter 1 @1.5", "enter 2 @1.5", "finish 1 @2", "branch init @2", "finish 2 @2.5", "branch side @2.5", "Finished 2 @2.5" }, _log.Nodes);
            Assert.False(DialogSystemInternal.IsConversationActive(convo));
        }

        [Fact]
        public void BranchStoppedBeforeTheSaveDoesNotComeBackOnLoading()
        {
            // The side branch's node stops the main branch as it starts; the game saves before the
            // next frame removes the stopped branch.
            var stopMain = Node(2, 1f);
            var stop = new StopBranch { BranchName = "init" };
            stop.SetID(1);
            stopMain.Sequences.Add(stop);
            var convo = Convo(1, new[] { _player }, Node(0, 2f), stopMain);
            Dialog(convo);
            Start(convo);
            Host.Run(0.5f, 0.25f);
            DialogSystemInternal.GetConversationController(convo).StartBranch(2, "side");

            string json = SaveAndStop();
            Load(json);
            Host.Run(1f, 0.25f);
            Assert.Equal(new[] { "enter 2 @0.5", "finish 2 @1.5", "branch side @1.5", "Finished 2 @1.5" }, _log.Nodes);
        }

        [Fact]
        public void InterruptedMainBranchWaitsForItsInterruptionAgainAfterLoading()
        {
            var talk = Node(0, 2f, 1);
            Host.SetField(talk, "m_canInterrupt", true);
            var convo = Convo(1, new[] { _player }, talk, Node(1, 0.5f), Node(5, 1f));
            Dialog(convo);
            Start(convo);
            Host.Run(0.5f, 0.25f);
            DialogSystemInternal.StartConversation(convo, null, Conversation.StartType.Join, 0f, -1, new InterruptionData(5, false, true, true));
            Host.Run(0.5f, 0.25f);

            string json = SaveAndStop();
            Load(json);
            Host.Run(1f, 0.25f);
            // Node 0 is cut again at once; node 1 follows when the interruption ends, as unsaved.
            Assert.Equal(new[] { "enter 0 @1", "enter 5 @1", "finish 0 @1", "finish 5 @1.5", "enter 1 @1.5", "branch interruption @1.5",
                "finish 1 @2", "branch init @2", "Finished 1 @2" }, _log.Nodes);
        }

        [Fact]
        public void ConversationSavedWhileWaitingForAChoiceShowsItAgainAndGoesOnWithTheSelection()
        {
            var ask = Node(0, 1f, 1);
            Host.SetField(ask, "m_addChoice", new AddChoiceSetting { choicePreset = 0, choiceDisplayStyle = ChoiceDisplayStyle.Node_Start, choiceDisplayStartTime = 0.5f });
            Host.SetField(ask, "m_waitForChoice", true);
            var convo = Convo(1, new[] { _player }, ask, Node(1, 0.5f), Node(2, 0.5f));
            var choice = new DialogChoice(new LocalizedTextObject(), 2);
            choice.SetID(0);
            Host.SetField(convo, "_dialogChoices", new List<DialogChoice> { choice });
            var preset = new DialogChoiceConfiguration();
            preset.choices.Add(choice.configID);
            Host.SetField(convo, "m_choiceConfigurations", new List<DialogChoiceConfiguration> { preset });
            Dialog(convo);
            Start(convo);
            Host.Run(1.5f, 0.25f);

            string json = SaveAndStop();
            Load(json);
            Host.Run(0.5f, 0.25f);

            // Still waiting: the node does not end, and the choice is on display again.
            var controller = DialogSystemInternal.GetConversationController(convo);
            Assert.True(controller.displayingChoices);
            Assert.Equal(choice, controller.currentlyDisplayedChoices.Single().Choice);
            Assert.Contains("choices 0 @1.5", _log.Lines);
            Assert.DoesNotContain(_log.Lines, l => l.StartsWith("finish"));
            // As the response menu selects it, for the branch the choices were shown for.
            controller.OnChoiceSelected(choice, Host.GetField<int>(controller, "_cachedChoiceBranch"));
            Host.Run(0.5f, 0.25f);
            Assert.Equal(new[] { "finish 0 @2", "enter 2 @2", "finish 2 @2.5", "branch init @2.5", "Finished 2 @2.5" }, _log.Nodes.Where(l => l.Contains("@2")));
        }

        [Fact]
        public void LoadingLaterMovesTheSavedNodesOnAndTravellingBackEntersTheRewindNode()
        {
            var rewound = Node(1, 1f, 2);
            Host.SetField(rewound, "_rewindReplacementNode", 3);
            var convo = Convo(1, new[] { _player }, Node(0, 1f, 1), rewound, Node(2, 1f), Node(3, 0.5f));
            Dialog(convo);
            Start(convo);
            Host.Run(1.5f, 0.25f);
            string json = SaveAndStop();

            // Loaded 1 s later: node 1 has run out, node 2 is half done.
            Load(json, 1f, DialogSystemInternal.LoadType.TravelForward);
            Host.Run(0.5f, 0.25f);
            Assert.Equal(new[] { "enter 2 @1.5", "finish 2 @2", "branch init @2", "Finished 2 @2" }, _log.Nodes);

            // Loaded past the end: nothing runs any more.
            Load(json, 5f, DialogSystemInternal.LoadType.TravelForward);
            Assert.False(DialogSystemInternal.IsConversationActive(convo));

            // Travelled back: the main branch's node is replaced by its rewind node, from its start.
            Load(json, 0, DialogSystemInternal.LoadType.TravelBackward);
            Host.Run(0.5f, 0.25f);
            Assert.Equal(new[] { "enter 3 @2", "finish 3 @2.5", "branch init @2.5", "Finished 3 @2.5" }, _log.Nodes);
        }

        [Fact]
        public void JoiningTakesThePlayerFromTheConversationItWasInAndLeavingNeedsAParticipant()
        {
            var first = Convo(1, new[] { _player }, Node(0, 2f));
            var second = Convo(2, new[] { _npc }, Node(0, 2f));
            Dialog(first, second);

            // Only a running conversation can be joined.
            Assert.Equal(ConversationStartResult.Failed, DialogSystemInternal.StartConversation(second, null, Conversation.StartType.Join).Result);
            Start(first);
            Start(second);
            Host.Run(0.5f, 0.25f);
            Assert.True(DialogSystemInternal.StartConversation(second, null, Conversation.StartType.Join).Joined);

            Assert.Contains("Stopped 0 @0.5", _log.Lines);
            Assert.Equal(new[] { _npc, _player }, second.currentParticipants);
            var controller = DialogSystemInternal.GetConversationController(second);
            Assert.False(controller.LeaveConversation(ScriptableObject.CreateInstance<DialogActor>()));
            Assert.True(controller.LeaveConversation(_player));
            Assert.False(DialogSystemInternal.IsPlayerInConversation());
            // The conversation goes on without the player.
            Host.Step(0.25f);
            Assert.False(DialogSystemInternal.IsConversationActive(first));
            Assert.True(DialogSystemInternal.IsConversationActive(second));
        }
    }
}
