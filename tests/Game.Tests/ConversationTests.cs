using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using ObvoLin.DialogSystem;
using ObvoLin.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ConversationTests : ConversationScene
    {
        /// <summary>
        /// A conversation whose only actor is the player.
        /// </summary>
        Conversation Convo(int id, params ConversationNode[] nodes) => Convo(id, new[] { _player }, nodes);

        /// <summary>The scene's dialog system with its database, awake before the first frame.</summary>
        void Dialog(params Conversation[] conversations) => Dialog(default, null, conversations);

        void Dialog(DialogSystemInternal.DialogSystemSettings settings, params Conversation[] conversations) => Dialog(settings, null, conversations);

        static ConversationStartResult Start(Conversation c) =>
            DialogSystemInternal.StartConversation(c, null, Conversation.StartType.Start).Result;

        [Fact]
        public void ConversationPlaysItsNodesInTimeAndTellsItsListeners()
        {
            // Node 0 lasts 1 s and leads to node 1, which lasts 0.5 s, giving 1.5 s in all.
            var convo = Convo(1, Node(0, 1f, 1), Node(1, 0.5f));
            Dialog(convo);
            // Without a start node the estimate runs from the initial one.
            Assert.True(ConversationController.GetRemainingDurationInit(convo, 10f, -1, out float duration));
            Assert.Equal(1.5f, duration);

            Assert.Equal(ConversationStartResult.Success, Start(convo));
            Assert.True(DialogSystemInternal.IsPlayerInConversation());
            // Eight steps of 0.25 s, well past the conversation's end at 1.5 s.
            Host.Run(2f, 0.25f);

            // A node's finish and the next node's entry fall in the same frame. The branch ends
            // before the conversation, which reports its last node, 1.
            Assert.Equal(new[] { "Started 0 @0", "enter 0 @0", "finish 0 @1", "enter 1 @1", "finish 1 @1.5", "branch init @1.5", "Finished 1 @1.5" }, _log.Lines);
            Assert.False(DialogSystemInternal.IsConversationActive(convo));
            // Ending the conversation releases its participants.
            Assert.Empty(convo.currentParticipants);
        }

        static T Step<T>(ConversationNode n, int id, float start, T step) where T : NodeSequence
        {
            // The start is in node time. The ID is what ChainAfter refers to.
            step.SetID(id);
            Host.SetField(step, "m_startTime", start);
            n.Sequences.Add(step);
            return step;
        }

        [Fact]
        public void AStepChainedOnStartBeginsAtItsPredecessorsStartPlusTheOffset()
        {
            var node = new ConversationNode(0, Vector2.zero, null);
            // Step 0 runs from 1 s to 3 s.
            Step(node, 0, 1f, new General_DelaySequence { Delay = 2f });
            // Its own start of 0 gives way to the chain: it begins at step 0's start, 1 s, plus
            // 0.5. It ends at 2.5 s, inside step 0's 3 s, so the node lasts 3 s.
            var chained = Step(node, 1, 0f, new General_DelaySequence { Delay = 1f, ChainAfter = 0 });
            Host.SetField(chained, "_chainOnStart", true);
            Host.SetField(chained, "_chainOffset", 0.5f);

            Assert.Equal(1.5f, node.GetSequenceStartTime(chained));
            Assert.Equal(3f, node.CalculateNodeTotalTime());
            // A copy of the node keeps the chain.
            var copy = new ConversationNode(1, Vector2.zero, null);
            copy.CopyValues(node);
            Assert.Equal(1.5f, copy.GetSequenceStartTime(copy.Sequences[1]));
        }

        [Fact]
        public void ConditionalStartPollsInItsWindowFromTheEndOfItsChainAndStartsTheOtherConversation()
        {
            var ask = Node(0, 1f);
            var met = new DummyCondition { IsTrue = true };
            // The condition tree's root is this condition, ID 0.
            met.SetID(0);
            var conditions = new ConditionTree();
            Host.SetField(conditions, "m_conditions", new List<Condition> { met });
            Host.SetField(conditions, "m_initNode", 0);
            var other = Convo(2, new DialogActor[0], Node(0, 5f));
            // Waits for the delay to end, then fires the first time the condition is false within a second.
            Step(ask, 1, 0f, new ConditionalStartConversation { Conditions = conditions, Convo = other, Comparison = ConditionUtils.BoolComparison.IsFalse, Duration = 1f, ChainAfter = 0 });
            var convo = Convo(1, ask);
            Dialog(convo, other);
            Start(convo);
            // The delay step ends at 1 s. The condition is still true then, so nothing starts.
            Host.Run(1f, 0.25f);
            met.IsTrue = false;
            // The condition turns false at 1 s and is seen on the next step, at 1.25 s, inside the
            // 1 s window. The other conversation starts then.
            Host.Run(0.5f, 0.25f);

            // The log hears the other conversation too; its node 0 starts at 1.25 s.
            Assert.Contains("Started 0 @1.25", _log.Lines);
            Assert.True(DialogSystemInternal.IsConversationActive(other));
        }

        [Fact]
        public void AConversationStartedDuringTheUpdateStillLetsTheEndedOnesGoThatFrame()
        {
            var ends = Convo(1, Node(0, 0.5f));
            var starter = Convo(2, new DialogActor[0], Node(0, 1f));
            var started = Convo(3, new DialogActor[0], Node(0, 1f));
            // This fires at 0.5 s, the same frame in which the first conversation ends.
            Step(starter.Nodes[0], 1, 0.5f, new StartConversation { Convo = started });
            Dialog(ends, starter, started);
            Start(ends);
            Start(starter);
            // After two steps, at 0.5 s, one conversation ends and another starts in the same
            // update.
            Host.Run(0.5f, 0.25f);

            Assert.True(DialogSystemInternal.IsConversationActive(started));
            Assert.False(DialogSystemInternal.IsConversationActive(ends));
        }

        /// <summary>A step that ends as it starts and counts the times it is told it finished.</summary>
        class Instant : NodeSequence
        {
            public int finished;
            /// <summary>
            /// The step finishes inside OnStart itself, yet the controller must still call
            /// OnFinished exactly once.
            /// </summary>
            protected override void OnStart(ISequenceController controller, float nodeLocalTime) => isFinished = true;
            protected override void OnFinished(ISequenceController controller) => finished++;
        }

        [Fact]
        public void AStepThatEndsAsItStartsIsToldItFinished()
        {
            var node = Node(0, 1f);
            // The step starts at 0.5 s in a 1 s node.
            var instant = Step(node, 1, 0.5f, new Instant());
            var convo = Convo(1, node);
            Dialog(convo);
            Start(convo);
            Host.Run(1f, 0.25f);

            Assert.Equal(1, instant.finished);
        }

        [Fact]
        public void AStepThatSkipsScrubbingStartsWhenPlayedAfterAScrubbedEntry()
        {
            var node = Node(0, 2f);
            // Both steps skip scrubbing. The one at 0.25 s lies before the 0.5 s entry and the one
            // at 1.1 s after it.
            var passed = Step(node, 1, 0.25f, new SetDynamicTransition { NodeID = 5 });
            var later = Step(node, 2, 1.1f, new SetDynamicTransition { NodeID = 7 });
            Host.SetField(passed, "_triggerOnScrubbed", false);
            Host.SetField(later, "_triggerOnScrubbed", false);
            var convo = Convo(1, node);
            Dialog(convo);

            // Entering at 0.5 s scrubs past the first step, so its target 5 is never set.
            DialogSystemInternal.StartConversation(convo, null, Conversation.StartType.Start, 0.5f);
            var controller = DialogSystemInternal.GetConversationController(convo);
            Assert.NotEqual(5, controller.dynamicTransitionTarget);
            // Node time reaches 1.5 s, past 1.1 s, so the second step plays and sets target 7.
            Host.Run(1f, 0.25f);
            Assert.Equal(7, controller.dynamicTransitionTarget);
        }

        /// <summary>A conversation whose first node leads to nodes 1, 2 and 3 the given way.</summary>
        Conversation Hub(int id, ConnectionSelectionType type, params uint[] priorities)
        {
            // The nodes have no length, so each run ends well within the second Picks gives it.
            var hub = Node(0, 0f, 1, 2, 3);
            Host.SetField(hub, "_connectionSelection", type);
            // Priorities go to the connections in order, the first to node 1.
            for (int i = 0; i < priorities.Length; i++)
                hub.Connections[i].Priority = priorities[i];
            return Convo(id, hub, Node(1, 0f), Node(2, 0f), Node(3, 0f));
        }

        /// <summary>Runs the conversation to its end, once for each pick, and gives the nodes it went on to.</summary>
        int[] Picks(Conversation c, int runs)
        {
            var picks = new int[runs];
            for (int i = 0; i < runs; i++)
            {
                // The log is cleared each run, so the last entered node is this run's pick.
                _log.Lines.Clear();
                Assert.Equal(ConversationStartResult.Success, Start(c));
                Host.Run(1f, 0.25f);
                Assert.False(DialogSystemInternal.IsConversationActive(c));
                picks[i] = _log.Entered.Last();
            }
            return picks;
        }

        [Fact]
        public void BranchFollowsTheConnectionsByPriorityRandomWithoutRepeatAndSequence()
        {
            // With priorities 5, 20 and 20, nodes 2 and 3 tie and node 3 is the later.
            var priority = Hub(1, ConnectionSelectionType.Priority, 5, 20, 20);
            var noRepeat = Hub(2, ConnectionSelectionType.RandomNoRepeat);
            var sequence = Hub(3, ConnectionSelectionType.Sequence);
            var loop = Hub(4, ConnectionSelectionType.SequenceLoop);
            Dialog(priority, noRepeat, sequence, loop);

            // The highest priority wins; of equal ones, the later connection.
            Assert.Equal(new[] { 3, 3 }, Picks(priority, 2));
            // Each target once a round, in any order; then a new round.
            var rounds = Picks(noRepeat, 6);
            Assert.Equal(new[] { 1, 2, 3 }, rounds.Take(3).OrderBy(n => n));
            Assert.Equal(new[] { 1, 2, 3 }, rounds.Skip(3).OrderBy(n => n));
            // One after the other: a plain sequence then stays on its last one, a loop starts over.
            Assert.Equal(new[] { 1, 2, 3, 3 }, Picks(sequence, 4));
            Assert.Equal(new[] { 1, 2, 3, 1 }, Picks(loop, 4));
        }

        [Fact]
        public void SkipMovesThePlayersConversationOnToTheNextNodeOrTheSkipTarget()
        {
            var skipNode = Node(1, 5f, 2);
            // Preset 0 is set on node 1, so a held skip there goes to node 3, not node 2.
            Host.SetField(skipNode, "m_skipPreset", 0);
            var convo = Convo(1, Node(0, 5f, 1), skipNode, Node(2, 5f), Node(3, 0f));
            var preset = new SkipConfigurations { Skips = new[] { new SkipConfiguration { TargetNodeID = 3 } } };
            preset.SetID(0);
            Host.SetField(convo, "m_skipConfigs", new List<SkipConfigurations> { preset });
            var npcTalk = Convo(2, Node(0, 5f));
            // Its events stay out of the log, which then holds only the player's conversation.
            npcTalk.RemoveListener(_log);
            // Its one participant is not the player.
            Host.SetField(npcTalk, "_allParticipants", new List<Conversation.Participant> { new Conversation.Participant(ScriptableObject.CreateInstance<DialogActor>()) });
            Dialog(new DialogSystemInternal.DialogSystemSettings { SkipEnabled = true, SkipTime = 0.5f, Player = _player }, convo, npcTalk);
            Start(convo);
            Start(npcTalk);
            Host.Run(0.5f, 0.25f);

            // Node 0 lasts 5 s, and an instant skip at 0.5 s moves on to node 1 at once.
            DialogSystemInternal.SkipInstant();
            // Held: the skip comes once it has been held for the skip time, to the preset's target.
            DialogSystemInternal.StartSkip();
            // Two steps of 0.25 s make up the 0.5 s skip time, so the held skip lands at 1 s, on
            // node 3.
            Host.Step(0.25f);
            DialogSystemInternal.SkipHeld(0f);
            Host.Step(0.25f);
            DialogSystemInternal.SkipHeld(0f);
            Host.Run(0.5f, 0.25f);

            Assert.Equal(new[] { "enter 0 @0", "enter 1 @0.5", "enter 3 @1" }, _log.Lines.Where(l => l.StartsWith("enter")));
            // Node 3 has no length and ends on the next step.
            Assert.Contains("Finished 3 @1.25", _log.Lines);
            // Only conversations the player is in are skipped.
            Assert.True(DialogSystemInternal.IsConversationActive(npcTalk));
        }

        [Fact]
        public void FastForwardSkipMakesTheChangesOfStepsNotStartedAndPassesStepsWithoutAnActor()
        {
            var coins = ScriptableObject.CreateInstance<IntVariable>();
            var talk = Node(0, 1f, 1);
            var steps = new NodeSequence[]
            {
                new SetIntVariable { Variable = coins, Mode = VariableUtils.SetNumberMode.Add, Value = 3 },
                new SetExpression(), new EnsureHasItem(), new ExchangeCurrency(), new PayCurrency(),
                new GiveItem { ItemData = new Inventory.GiveItemData() }, new RemoveItem(),
            };
            // All steps start at 0.5 s, after the skip at 0.25 s, so none has started when the
            // node is left.
            foreach (var step in steps)
                Host.SetField(step, "m_startTime", 0.5f);
            talk.Sequences.AddRange(steps);
            var convo = Convo(1, talk, Node(1, 0.5f));
            Dialog(convo);
            Start(convo);
            Host.Step(0.25f);

            // The +3 is applied although its step never ran. The steps with no actor or item set
            // do not hold the node.
            DialogSystemInternal.GetConversationController(convo).SkipToNextNode();
            Host.Run(0.75f, 0.25f);

            Assert.Equal(3, coins.intValue);
            // Node 1 is entered at the skip, 0.25 s, and lasts its 0.5 s.
            Assert.Equal(new[] { "enter 0 @0", "finish 0 @0.25", "enter 1 @0.25", "finish 1 @0.75" }, _log.Lines.Where(l => l.StartsWith("enter") || l.StartsWith("finish")));
        }

        [Fact]
        public void StepsWithNothingToDoFinishAsTheyStart()
        {
            // Both conversations' nodes have ID 0, hence "Finished 0" twice.
            var lipsync = Node(0, 0.5f);
            lipsync.Sequences.Add(new PlayLipsync());
            var wait = Node(0, 0.5f);
            wait.Sequences.Add(new WaitForItem());
            wait.Sequences.Add(new WaitForWatchFilled());
            var (lipsyncConvo, waitConvo) = (Convo(1, lipsync), Convo(2, wait));
            Dialog(lipsyncConvo, waitConvo);

            Assert.Equal(ConversationStartResult.Success, Start(lipsyncConvo));
            Host.Run(0.75f, 0.25f);
            // This one starts at 0.75 s, so its 0.5 s node ends at 1.25 s.
            Assert.Equal(ConversationStartResult.Success, Start(waitConvo));
            Host.Run(0.75f, 0.25f);

            // Neither the empty lipsync step nor the wait steps keep a node past its length.
            Assert.Equal(new[] { "Finished 0 @0.5", "Finished 0 @1.25" }, _log.Lines.Where(l => l.StartsWith("Finished")));
        }

        [Fact]
        public void SkippingIntoANodeThatStartsAnotherConversationGoesOn()
        {
            var others = new[] { Convo(2, new DialogActor[0], Node(0, 5f)), Convo(3, new DialogActor[0], Node(0, 5f)) };
            var nodes = new[] { Node(0, 5f, 1), Node(1, 5f, 2), Node(2, 5f) };
            for (int i = 0; i < 2; i++)
            {
                others[i].RemoveListener(_log);
                // A step at node time 0 starts the other conversation as soon as its node is
                // entered.
                Step(nodes[i + 1], 1, 0f, new StartConversation { Convo = others[i] });
            }
            var convo = Convo(1, nodes);
            Dialog(new DialogSystemInternal.DialogSystemSettings { Player = _player }, convo, others[0], others[1]);
            Start(convo);
            Host.Step(0.25f);

            DialogSystemInternal.SkipInstant();
            // A second skip in the same frame takes node 1 on to node 2, even though node 1 has
            // just started another conversation.
            DialogSystemInternal.SkipToNextNode();

            Assert.Equal(new[] { 0, 1, 2 }, _log.Entered);
            Assert.All(others, c => Assert.True(DialogSystemInternal.IsConversationActive(c)));
        }

        [Fact]
        public void StopEndsTheConversationThroughItsAbortNodeAndTellsItStopped()
        {
            var abort = new ConversationNode(4, Vector2.zero, null);
            var setTarget = new SetDynamicTransition { NodeID = 7 };
            setTarget.SetID(0);
            abort.Sequences.Add(setTarget);
            var convo = Convo(1, Node(0, 5f, 1), Node(1, 5f), abort);
            // Node 4 is reached only through the stop, and its step sets target 7.
            Host.SetField(convo, "_abortNode", 4);
            // Another conversation stops this one with a Stop Conversation step one second in.
            var stopper = Convo(2, new ConversationNode(0, Vector2.zero, null));
            stopper.RemoveListener(_log);
            // With no participants, the stopper does not take the player.
            Host.SetField(stopper, "_allParticipants", new List<Conversation.Participant>());
            var stopStep = new StopConversation { Convo = convo };
            // The stop fires 1 s into the stopper's node.
            Host.SetField(stopStep, "m_startTime", 1f);
            stopper.Nodes[0].Sequences.Add(stopStep);
            int stopped = 0;
            DialogSystemInternal.DialogSystemEvent onStopped = id => stopped += id;
            // This is a static event, so the handler is taken off again below to keep other tests
            // from being counted.
            DialogSystemInternal.onConversationStopped += onStopped;
            Dialog(convo, stopper);

            Start(convo);
            var controller = DialogSystemInternal.GetConversationController(convo);
            Host.Run(0.5f, 0.25f);
            // The abort node is not logged as entered, yet its step has run: the target is 7.
            DialogSystemInternal.StopConversation(convo.conversationID);

            Assert.Equal(new[] { "Started 0 @0", "enter 0 @0", "finish 0 @0.5", "Stopped 0 @0.5" }, _log.Lines);
            Assert.Equal(7, controller.dynamicTransitionTarget);
            Assert.False(DialogSystemInternal.IsConversationActive(convo));

            _log.Lines.Clear();
            // Both start at 0.5 s, where the clock now stands.
            Start(convo);
            Start(stopper);
            Host.Run(1.5f, 0.25f);
            DialogSystemInternal.onConversationStopped -= onStopped;
            // The stop step fires at 1.5 s and cuts node 0 then. "Stopped" is reported on the next
            // step, at 1.75 s.
            Assert.Equal(new[] { "Started 0 @0.5", "enter 0 @0.5", "finish 0 @1.5", "Stopped 0 @1.75" }, _log.Lines);
            // Each stop reports the conversation's ID, 1, so two stops add up to 2.
            Assert.Equal(2, stopped);
        }

        [Fact]
        public void QueuedConversationStartsWhenThePlayerIsFreeAndInterruptionComesBackToTheMainBranch()
        {
            var talk = Node(0, 2f, 1);
            // Only node 0 may be interrupted, not node 1.
            Host.SetField(talk, "m_canInterrupt", true);
            var convo = Convo(1, talk, Node(1, 0.5f), Node(5, 0.5f));
            var queued = Convo(2, Node(0, 0.5f));
            queued.RemoveListener(_log);
            Dialog(new DialogSystemInternal.DialogSystemSettings { Player = _player }, convo, queued);
            Start(convo);
            DialogSystemInternal.QueueConversation(new QueuedConversationData { Conversation = queued, Entry = -1 });
            // The same conversation queued twice leaves one entry, which waits while the player is
            // busy.
            DialogSystemInternal.QueueConversation(new QueuedConversationData { Conversation = queued, Entry = 0 });
            Host.Run(0.5f, 0.25f);

            // Joining with an interruption: the node that may be interrupted is cut, the entry plays
            // in its own branch, and the main branch goes on when that one is done.
            var interrupt = new InterruptionData(5, false, true, true);
            // At 0.5 s node 0 is cut and node 5 plays from 0.5 s to 1 s in the interruption
            // branch. Node 1 then goes on in the main branch.
            var joined = DialogSystemInternal.StartConversation(convo, null, Conversation.StartType.Join, 0f, -1, interrupt);
            Assert.True(joined.Joined);
            Host.Run(0.75f, 0.25f);
            // Node 1 may not be interrupted.
            DialogSystemInternal.StartConversation(convo, null, Conversation.StartType.Join, 0f, -1, interrupt);
            Assert.Single(DialogSystemInternal.queuedConversations);
            Assert.False(DialogSystemInternal.IsConversationActive(queued));
            // Node 1 ends at 1.5 s and the conversation finishes, freeing the player, so the
            // queued one starts.
            Host.Run(0.25f, 0.25f);

            Assert.Equal(new[] { "Started 0 @0", "enter 0 @0", "finish 0 @0.5", "enter 5 @0.5", "finish 5 @1", "enter 1 @1", "branch interruption @1",
                "finish 1 @1.5", "branch init @1.5", "Finished 1 @1.5" }, _log.Lines);
            Assert.True(DialogSystemInternal.IsConversationActive(queued));
            Assert.Empty(DialogSystemInternal.queuedConversations);
        }

        static T Ui<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            // The object is created with a RectTransform, so Ui<RectTransform> finds that one
            // instead of adding a second.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        [Fact]
        public void ABubblesMaterialTakesItsSizeAndColours()
        {
            var bubble = Ui<Image>("Bubble", null);
            var modifier = bubble.gameObject.AddComponent<TalkingBubbleMaterialModifier>();
            Host.SetField(modifier, "m_img", bubble);
            modifier.SetSizeAmount(0.5f);
            modifier.SetColors(Color.green, Color.red);

            var material = bubble.materialForRendering;
            // The bubble draws with a material other than its base one, and the size and colours
            // are read from that one.
            Assert.NotSame(bubble.material, material);
            Assert.Equal(0.5f, material.GetFloat(Shader.PropertyToID("_Size")));
            Assert.Equal(Color.green, material.GetColor(Shader.PropertyToID("_ComprehensionColor")));
            Assert.Equal(Color.red, material.GetColor(Shader.PropertyToID("_IncomprehensionColor")));
        }

        /// <summary>
        /// The scene's response menu: one bubble container (used for both display styles) with its bubble
        /// template, the selection group and the screen rects, as the UI prefab holds them; it tells the log.
        /// </summary>
        ResponseMenu Menu()
        {
            var go = new GameObject("Responses", typeof(RectTransform));
            // The menu is wired while inactive and activated only once every field is set.
            go.SetActive(false);
            var menu = go.AddComponent<ResponseMenu>();
            var group = go.AddComponent<UISelectionGroup>();
            group.SelectionChanged = new UnityEvent<MySelectable, MySelectable>();
            var screen = (RectTransform)go.transform;
            screen.sizeDelta = new Vector2(1920, 1080);
            Host.SetField(menu, "_group", go.AddComponent<CanvasGroup>());
            Host.SetField(menu, "_rect", screen);
            Host.SetField(menu, "_bounds", screen);
            Host.SetField(menu, "m_selectionGroup", group);

            var bubbles = Ui<ResponseMenuBubbles>("Bubbles", go.transform);
            var template = Ui<ResponseBubble>("Bubble", bubbles.transform);
            template.gameObject.SetActive(false);
            var tip = Ui<RectTransform>("Tip", template.transform);
            var arrow = Ui<TalkingBubbleArrow>("Arrow", template.transform);
            Host.SetField(arrow, "_target", tip);
            Host.SetField(arrow, "_sprite", Sprite.Create(null, new Rect(0, 0, 4, 4), Vector2.zero));
            var fields = new (string, object)[]
            {
                ("_arrow", arrow), ("_arrowTip", tip), ("_spikes", new Image[0]), ("_container", Ui<RectTransform>("Box", template.transform)),
                ("_background", Ui<Image>("Back", template.transform)), ("_animator", template.gameObject.AddComponent<Animator>()),
                ("m_Text", Ui<TMP_Text>("Text", template.transform)), ("_selectIcon", Ui<Image>("Select", template.transform)),
                ("_lockedIcon", Ui<Image>("Lock", template.transform)), ("m_selectionGroup", group),
                ("_defaultColorScheme", ScriptableObject.CreateInstance<ResponseColorScheme>()),
                ("_submitSfx", new EventReference { Guid = StudioHost.RegisterEvent("event:/UI/Submit", 200) }),
            };
            foreach (var (field, value) in fields)
                Host.SetField(template, field, value);
            template.MaxSize = new Vector2(600, 200);
            Host.SetField(bubbles, "_selectionGroup", group);
            Host.SetField(bubbles, "_parent", menu);
            Host.SetField(bubbles, "_responseItemTemplate", template);
            Host.SetField(bubbles, "_responseContainer", Ui<RectTransform>("List", bubbles.transform));
            Host.SetField(bubbles, "_group", bubbles.gameObject.AddComponent<CanvasGroup>());
            Host.SetField(bubbles, "_actor", _player);
            Host.SetField(menu, "_defaultResponseContainer", bubbles);
            Host.SetField(menu, "_toPointResponseContainer", bubbles);
            go.SetActive(true);
            // The log listens from here on.
            menu.AddListener(_log);
            return menu;
        }

        static DialogChoice Choice(int id, string text, int target)
        {
            var c = new DialogChoice(new LocalizedTextObject(), target);
            c.DisplayText.SetText(text);
            c.SetID(id);
            return c;
        }

        /// <summary>
        /// Node 0 lasts a second, offers the choices (preset 0) from choiceTime on and waits for one, then
        /// goes on to node 1; nodes 2 and 3 are the choices' targets.
        /// </summary>
        Conversation ChoiceConvo(float choiceTime, params DialogChoice[] choices)
        {
            var ask = Node(0, 1f, 1);
            Host.SetField(ask, "m_addChoice", new AddChoiceSetting { choicePreset = 0, choiceDisplayStyle = ChoiceDisplayStyle.Node_Start, choiceDisplayStartTime = choiceTime });
            Host.SetField(ask, "m_waitForChoice", true);
            var convo = Convo(1, ask, Node(1, 0.5f), Node(2, 1f), Node(3, 0.5f));
            Host.SetField(convo, "_dialogChoices", choices.ToList());
            var preset = new DialogChoiceConfiguration();
            // The preset lists the choices by config ID.
            preset.choices.AddRange(choices.Select(c => c.configID));
            Host.SetField(convo, "m_choiceConfigurations", new List<DialogChoiceConfiguration> { preset });
            return convo;
        }

        [Fact]
        public void NodesChoicesReachTheResponseMenuAndTheSelectedOneMovesTheBranch()
        {
            // A choice leading back to its own node or to no node is not offered.
            var convo = ChoiceConvo(0.5f, Choice(0, "Go left", 2), Choice(1, "Go right", 3), Choice(2, "Again", 0), Choice(3, "Nowhere", 9));
            Dialog(convo);
            var menu = Menu();
            // One frame sets the menu up before the conversation starts. The clock then stands at
            // 0.25 s.
            Host.Step(0.25f);

            Start(convo);
            // Choices show at 0.25 + 0.5 = 0.75 s. The 1 s node would end at 1.25 s but waits, and
            // the run reaches 2.25 s.
            Host.Run(2f, 0.25f);
            // Ordered as the choices are (the selected bubble is drawn last).
            var shown = menu.GetComponentsInChildren<ResponseBubble>().OrderBy(b => b.choiceIndex).ToArray();
            Assert.True(menu.isResponsesVisible);
            Assert.Equal(new[] { "Go left", "Go right" }, shown.Select(b => Host.GetField<TMP_Text>(b, "m_Text").text));
            Assert.Contains("choices 0 @0.75", _log.Lines);
            // The node has run out but waits for the player's choice.
            Assert.DoesNotContain(_log.Lines, l => l.StartsWith("finish"));

            // This submits "Go right", whose target is node 3.
            shown[1].OnSubmit(null);
            Host.Run(1f, 0.25f);

            Assert.False(menu.isResponsesVisible);
            // The chosen target replaces node 1 as the next node.
            Assert.Equal(new[] { "finish 0 @2.25", "enter 3 @2.25", "selected 3 @2.25", "finish 3 @2.75", "branch init @2.75", "Finished 3 @2.75" },
                _log.Lines.Where(l => l.Contains("@2")));
        }

        /// <summary>Stops listening to the conversation when it is shown choices.</summary>
        class LeavesOnChoices : IConversationListener
        {
            public Conversation Convo;
            public void OnConversationEvent(Conversation c, Conversation.ConversationEventData e) { }
            public void OnNodeEntered(int id) { }
            public void OnNodeFinished(int id) { }
            public void OnBranchFinished(string name) { }
            public void OnDisplayChoicesEvent(int id, ChoiceDisplayData d) => Convo.RemoveListener(this);
        }

        [Fact]
        public void AListenerLeavingWhenChoicesAreShownDoesNotKeepTheNextFromThem()
        {
            var convo = ChoiceConvo(0f, Choice(0, "Go left", 2));
            convo.RemoveListener(_log);
            // Added before the log, so this listener removes itself while the choices are being
            // told and the log must still hear them.
            convo.AddListener(new LeavesOnChoices { Convo = convo });
            convo.AddListener(_log);
            Dialog(convo);
            Start(convo);
            Host.Run(0.5f, 0.25f);

            // With a choice time of 0, the choices come at the node's start.
            Assert.Contains("choices 0 @0", _log.Lines);
        }

        [Fact]
        public void CopiesOfChoicesAndWaitStepsKeepTheirSettings()
        {
            var choice = Choice(0, "Go left", 2);
            choice.TargetNodeIDFail = 3;
            var copy = choice.Copy();
            // The fail target must be copied along with the rest.
            Assert.Equal(("Go left", 2, 3), (copy.dialogText, copy.TargetNodeID, copy.TargetNodeIDFail));

            var wait = new WaitForItem();
            wait.CopyValues(new WaitForItem { AnyItem = true, FailNode = 3 });
            Assert.Equal((true, 3), (wait.AnyItem, wait.FailNode));
            var watch = new WaitForWatchFilled();
            watch.CopyValues(new WaitForWatchFilled { FailNode = 3 });
            Assert.Equal(3, watch.FailNode);
        }

        [Fact]
        public void HiddenSkipsAreNoLongerReportedVisible()
        {
            var menu = Menu();
            Host.Step(0.25f);
            menu.DisplaySkips(new List<DialogSkipData> { new DialogSkipData { IsValid = true } });
            Assert.True(menu.isSkipVisible);

            menu.HideSkips(false, SkipType.Fast);
            Assert.False(menu.isSkipVisible);
        }

        [Fact]
        public void AResponseListOfOneIsSizedToItsItemAndThePadding()
        {
            var go = new GameObject("Responses", typeof(RectTransform));
            var group = go.AddComponent<UISelectionGroup>();
            group.SelectionChanged = new UnityEvent<MySelectable, MySelectable>();
            var list = Ui<VerticalLayoutGroup>("List", go.transform);
            list.padding.top = list.padding.bottom = 10;
            var item = Ui<ResponseMenuItem>("Item", go.transform);
            ((RectTransform)item.transform).sizeDelta = new Vector2(300, 40);
            Host.SetField(item, "m_Text", Ui<TMP_Text>("Text", item.transform));
            var container = go.AddComponent<ResponseMenuContainer>();
            foreach (var (field, value) in new (string, object)[] { ("_selectionGroup", group), ("_responseItemTemplate", item),
                ("_responseContainer", list.transform), ("_responseContainerLayout", list), ("_group", go.AddComponent<CanvasGroup>()) })
                Host.SetField(container, field, value);

            container.BuildResponses(new List<DialogChoice> { Choice(0, "Hello", 1) });

            // The height is 10 top padding + 40 for the item + 10 bottom padding = 60.
            Assert.Equal(60f, ((RectTransform)list.transform).sizeDelta.y);
        }

        [Fact]
        public void ChoicesWaitForThePlayerInTheConversationAndABranchChoiceRunsBesideTheMainBranch()
        {
            var side = Choice(0, "Meanwhile", 2);
            side.StartNewBranch = true;
            side.BranchName = "side";
            var convo = ChoiceConvo(0f, side);
            // With no participants, starting does not put the player in, so the menu stays shut.
            Host.SetField(convo, "_allParticipants", new List<Conversation.Participant>());
            Dialog(new DialogSystemInternal.DialogSystemSettings { Player = _player }, convo);
            var menu = Menu();
            Host.Step(0.25f);
            Start(convo);
            Host.Run(0.5f, 0.25f);
            Assert.False(menu.isResponsesVisible);

            // Joining shows the held choices.
            DialogSystemInternal.StartConversation(convo, null, Conversation.StartType.Join);
            Assert.True(menu.isResponsesVisible);
            // Leaving closes the menu; the choices come back when the player joins again.
            Assert.True(DialogSystemInternal.GetConversationController(convo).LeaveConversation(_player));
            Assert.False(menu.isResponsesVisible || DialogSystemInternal.IsPlayerInConversation());
            DialogSystemInternal.StartConversation(convo, null, Conversation.StartType.Join);
            // The branch choice runs node 2 in the "side" branch from 0.75 s to 1.75 s.
            menu.GetComponentsInChildren<ResponseBubble>().Single().OnSubmit(null);
            Host.Run(1f, 0.25f);

            // Node 0 still runs out its second, to 1.25 s, and the main branch goes on to node 1,
            // which ends at 1.75 s together with the side branch. "choices" is logged once per
            // join.
            Assert.Equal(new[] { "Started 0 @0.25", "enter 0 @0.25", "choices 0 @0.75", "choices 0 @0.75", "enter 2 @0.75", "selected 2 @0.75", "finish 0 @1.25", "enter 1 @1.25",
                "finish 1 @1.75", "finish 2 @1.75", "branch init @1.75", "branch side @1.75", "Finished 1 @1.75" }, _log.Lines);
        }
    }
}
