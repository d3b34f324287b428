/*
 * Exercises the dialog system's variables, conditions and dialog lines through the static
 * DialogSystemInternal entry points. Helpers build variable assets, conversations, nodes and
 * condition trees in memory, writing private fields through Host.SetField. StartSystem then wires
 * these into a DialogSystem before activating it. Each test starts conversations, advances time
 * with Host.Run or Host.Step, and asserts on variable values, conversation state or the texts in a
 * subtitle view built by SubtitleView. Because the dialog state is static, every StartSystem call
 * first stops any conversation an earlier test left running.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using ObvoLin.Audio;
using ObvoLin.DialogSystem;
using ObvoLin.Localization;
using ObvoLin.TimeManagement;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class VariablesTests : HostTest
    {
        /// <summary>
        /// Variables are ScriptableObjects, so they are made with CreateInstance rather than new,
        /// then named.
        /// </summary>
        static T Var<T>(string name) where T : Variable
        {
            var v = ScriptableObject.CreateInstance<T>();
            v.name = name;
            return v;
        }

        /// <summary>One variable of each kind: a bool, an int, a text and a flags variable.</summary>
        static (BoolVariable, IntVariable, TextVariable, FlagsVariable) Vars() =>
            (Var<BoolVariable>("met"), Var<IntVariable>("coins"), Var<TextVariable>("who"), Var<FlagsVariable>("quests"));

        /// <summary>
        /// Places a node at the origin holding the given steps, registers it in the conversation's
        /// node list and returns it so the test can add connections and conditions. The id is what
        /// connections and the conversation's start node refer to.
        /// </summary>
        static ConversationNode Node(Conversation c, int id, params NodeSequence[] steps)
        {
            var n = new ConversationNode(id, Vector2.zero, c);
            n.Sequences.AddRange(steps);
            c.Nodes.Add(n);
            return n;
        }

        /// <summary>A conversation asset starting at node 0.</summary>
        static Conversation NewConversation()
        {
            var c = ScriptableObject.CreateInstance<Conversation>();
            Host.SetField(c, "m_initNode", 0);
            return c;
        }

        /// <summary>A DialogSystem running the conversation's database, on the main update loop.</summary>
        static void StartSystem(Conversation c, VariableLookup variables)
        {
            var db = ScriptableObject.CreateInstance<ConversationDatabase>();
            db.Conversations = new List<Conversation> { c };
            var go = new GameObject("dialog");
            // The object stays inactive while Database and Variables are assigned. Unity runs a
            // component's Awake and OnEnable only once its object becomes active, so the system
            // sees both when it wakes below.
            go.SetActive(false);
            var system = go.AddComponent<DialogSystem>();
            system.Database = db;
            system.Variables = variables;
            // Conversations live in static state, so any left running by earlier tests are stopped
            // before this system takes over.
            DialogSystemInternal.StopAllConversations(true);
            TimeManager.currentUpdateMode = UpdateMode.MainLoop;
            go.SetActive(true);
        }

        /// <summary>
        /// Replaces the node's condition list and makes the first condition the root. The root gate
        /// must therefore come first, and at least one condition must be given.
        /// </summary>
        static void Tree(ConversationNode n, params Condition[] conditions)
        {
            Host.SetField(n.Conditions, "m_conditions", new List<Condition>(conditions));
            Host.SetField(n.Conditions, "m_initNode", conditions[0].ID);
        }

        /// <summary>
        /// The ID set here is what a gate's Children list and a tree's root refer to.
        /// </summary>
        static T Cond<T>(int id) where T : Condition, new()
        {
            var c = new T();
            c.SetID(id);
            return c;
        }

        [Fact]
        public void SetStepsFeedTheGatedBranchWhichWaitsForAFlag()
        {
            var (met, coins, who, quests) = Vars();
            // Coins start at 2, so the first run's add of 3 brings them to the 5 that the int
            // check below compares with.
            coins.InitValue = 2;
            // Flag A is bit 1 and B is bit 2; the start node sets bit 1 and the gated node waits
            // for bit 2.
            quests._flags = new[] { new FlagsVariable.FlagItem { FlagName = "A", FlagValue = 1 }, new FlagsVariable.FlagItem { FlagName = "B", FlagValue = 2 } };
            var lookup = ScriptableObject.CreateInstance<VariableLookup>();
            lookup.variables.AddRange(new Variable[] { met, coins, who, quests });
            var c = NewConversation();

            var start = Node(c, 0,
                new SetBoolVariable { Variable = met, IsTrue = true },
                new SetIntVariable { Variable = coins, Mode = VariableUtils.SetNumberMode.Add, Value = 3 },
                new SetTextVariable { Variable = who, Value = "Ada" },
                new SetFlagVariable { Flag = new FlagReference { Variable = quests, FlagValue = 1 } });
            // Node 0 links to the gated node 1 and to node 2, which gets priority 0. The test
            // expects node 1 while its conditions pass and node 2 otherwise.
            start.AddConnection(1);
            start.AddConnection(2);
            start.GetConnection(2).Priority = 0;
            var gated = Node(c, 1, new WaitForFlagVariable { Flag = new FlagReference { Variable = quests, FlagValue = 2 } });
            var and = Cond<Logic_AndGate>(0);
            // The AND gate's children are the IDs of the four checks created below: met is true,
            // coins compared with 5, who against Ada, and flag A.
            and.Children.AddRange(new[] { 1, 2, 3, 4 });
            var checkBool = Cond<CheckBoolVariable>(1);
            checkBool.Variable = met;
            checkBool.IsTrue = true;
            var checkInt = Cond<CheckIntVariable>(2);
            checkInt.Variable = coins;
            checkInt.Value = 5;
            var checkText = Cond<CheckTextVariable>(3);
            checkText.Variable = who;
            checkText.Value = "Ada";
            var checkFlag = Cond<CheckFlagVariable>(4);
            checkFlag.Flag = new FlagReference { Variable = quests, FlagValue = 1 };
            // And is passed first, so it becomes the root of node 1's tree.
            Tree(gated, and, checkBool, checkInt, checkText, checkFlag);
            Node(c, 2, new SetTextVariable { Variable = who, Value = "fallback" });

            StartSystem(c, lookup);
            DialogSystemInternal.StartConversation(c, null, ObvoLin.DialogSystem.Conversation.StartType.Start);
            Host.Run(0.5f, 0.1f);
            Assert.True(met.boolValue);
            Assert.Equal(5, coins.intValue);
            Assert.Equal("Ada", who.textValue);
            // Still active because node 1 waits for flag B, which nothing has set yet.
            Assert.True(DialogSystemInternal.IsConversationActive(c));

            // Adding B by name sets bit 2, which ends the wait and, with no further link, the
            // conversation.
            quests.AddFlag("B");
            Host.Run(0.2f, 0.1f);
            Assert.False(DialogSystemInternal.IsConversationActive(c));
            Assert.Equal("Ada", who.textValue);

            // A second run adds again: 8 coins fail the gate and the branch takes the fallback.
            DialogSystemInternal.StartConversation(c, null, ObvoLin.DialogSystem.Conversation.StartType.Start);
            Host.Run(0.3f, 0.1f);
            Assert.Equal(8, coins.intValue);
            Assert.Equal("fallback", who.textValue);
            Assert.False(DialogSystemInternal.IsConversationActive(c));
        }

        [Fact]
        public void FastForwardPastANodeThatAlreadyAddedDoesNotAddAgain()
        {
            var coins = Var<IntVariable>("coins");
            var who = Var<TextVariable>("who");
            var c = NewConversation();
            // Node 0 adds 3 coins and appends "a", then waits one second before node 1, which
            // waits another second. One pass from the starting values is expected to give 3 and
            // "a".
            var add = Node(c, 0, new SetIntVariable { Variable = coins, Mode = VariableUtils.SetNumberMode.Add, Value = 3 },
                new SetTextVariable { Variable = who, Mode = VariableUtils.SetTextMode.Add, Value = "a" }, new General_DelaySequence { Delay = 1f });
            add.AddConnection(1);
            Node(c, 1, new General_DelaySequence { Delay = 1f });
            StartSystem(c, null);
            DialogSystemInternal.StartConversation(c, null, ObvoLin.DialogSystem.Conversation.StartType.Start);
            // After 0.3 s the conversation is inside node 0's delay, with its set steps already
            // applied.
            Host.Run(0.3f, 0.1f);
            Assert.Equal(3, coins.intValue);

            // Fast-forwarding is expected to finish the conversation without running node 0's set
            // steps a second time.
            DialogSystemInternal.FastForwardAllConversations(Time.time, 5f);
            Assert.Equal(3, coins.intValue);
            Assert.Equal("a", who.textValue);
            Assert.False(DialogSystemInternal.IsConversationActive(c));

            // A run that starts past the node still adds, once.
            DialogSystemInternal.StartConversation(c, null, ObvoLin.DialogSystem.Conversation.StartType.Start, 1.5f);
            // Asserted without any Host.Run, so StartConversation itself is expected to apply node
            // 0's steps, which lie before the 1.5 s start point: 3 + 3 = 6 coins and "a" appended
            // to "a".
            Assert.Equal(6, coins.intValue);
            Assert.Equal("aa", who.textValue);
        }

        [Fact]
        public void VariablesSavedThroughTheLookupComeBackAfterAReset()
        {
            var (met, coins, who, quests) = Vars();
            var day = Var<IntVariable>("day");
            // Day is the only variable marked to reset with the cycle, which splits the save lists
            // below into four entries and one.
            day.ResetOnCycleReset = true;
            var lookup = ScriptableObject.CreateInstance<VariableLookup>();
            lookup.variables.AddRange(new Variable[] { met, coins, who, quests, day });
            // The variables are created with indexes 0 to 4; the entry with I = 99 added later
            // matches none of them.
            for (int i = 0; i < lookup.variables.Count; i++)
                lookup.variables[i].OnCreated(i);
            StartSystem(NewConversation(), lookup);

            met.boolValue = true;
            coins.intValue = 12;
            who.textValue = "Ada";
            quests.SetFlags(5);
            day.intValue = 3;
            // Save(false) is expected to hold the four variables that keep their value across a
            // cycle reset, and Save(true) only day.
            var kept = DialogSystemInternal.variables.Save(false);
            var cycle = DialogSystemInternal.variables.Save(true);
            Assert.Equal(4, kept.Count);
            Assert.Single(cycle);

            // Resetting without save data puts met back to false before the kept list restores it.
            DialogSystemInternal.ResetVariables(true);
            Assert.False(met.boolValue);
            // Loading kept with willReset false restores the four saved values. Day is not in that
            // list, so it stays at its start of 0.
            DialogSystemInternal.ResetVariables(ref kept, false);
            Assert.True(met.boolValue);
            Assert.Equal(12, coins.intValue);
            Assert.Equal("Ada", who.textValue);
            Assert.Equal(5, quests.flagValue);
            Assert.Equal(0, day.intValue);

            // Each list loads only under the willReset it was saved with; an unknown ID is skipped.
            cycle.Add(new VariableSaveData { I = 99, V = "1" });
            DialogSystemInternal.ResetVariables(ref cycle, false);
            Assert.Equal(0, day.intValue);
            // The same list under true now restores day's saved 3.
            DialogSystemInternal.ResetVariables(ref cycle, true);
            Assert.Equal(3, day.intValue);
            // Without save data only the cycle variables go back to their start.
            List<VariableSaveData> none = null;
            DialogSystemInternal.ResetVariables(ref none, false);
            Assert.Equal(0, day.intValue);
            Assert.Equal(12, coins.intValue);
        }

        [Fact]
        public void VariablesStartAtTheirInitialValues()
        {
            var (met, coins, who, quests) = Vars();
            coins.InitValue = 3;
            who.InitValue = "Ada";
            var lookup = ScriptableObject.CreateInstance<VariableLookup>();
            lookup.variables.AddRange(new Variable[] { met, coins, who, quests });

            // Starting the system is expected to copy each InitValue into the live value: 3 coins
            // and Ada.
            StartSystem(NewConversation(), lookup);

            Assert.Equal(3, coins.intValue);
            Assert.Equal("Ada", who.textValue);
        }

        /// <summary>
        /// Builds a tree whose root, ID 0, is the given gate, linked to one dummy condition per
        /// entry with IDs counting from 1. It then validates the tree and returns its evaluation.
        /// </summary>
        static bool Gate(Condition gate, params bool[] children)
        {
            var tree = new ConditionTree();
            gate.SetID(0);
            tree.Conditions.Add(gate);
            for (int i = 0; i < children.Length; i++)
            {
                tree.Conditions.Add(new DummyCondition { ID = i + 1, IsTrue = children[i] });
                gate.AddConnection(i + 1);
            }
            // A link to itself or a repeated link is refused.
            gate.AddConnection(0);
            // A repeated link can only be tried when child 1 exists.
            if (children.Length > 0)
                gate.AddConnection(1);
            Host.SetField(tree, "m_initNode", 0);
            tree.Validate(null);
            return tree.Evaluate(-1);
        }

        [Fact]
        public void GatesCombineTheirChildrenAndATreeWithoutRootPasses()
        {
            Assert.True(Gate(new Logic_AndGate(), true, true));
            Assert.False(Gate(new Logic_AndGate(), true, false, true));
            // With no children, AND passes, while OR below fails.
            Assert.True(Gate(new Logic_AndGate()));
            Assert.True(Gate(new Logic_OrGate(), false, true));
            Assert.False(Gate(new Logic_OrGate(), false, false));
            Assert.False(Gate(new Logic_OrGate()));
            // XOR is expected to pass on an odd count of true children: one of two and three of
            // three pass, two of two fail.
            Assert.True(Gate(new Logic_XOrGate(), true, false));
            Assert.False(Gate(new Logic_XOrGate(), true, true));
            Assert.True(Gate(new Logic_XOrGate(), true, true, true));

            var tree = new ConditionTree();
            // A tree with no conditions passes. So does one whose root ID 3 matches no condition,
            // while root 4 evaluates the dummy added below, which fails.
            Assert.True(tree.Evaluate(-1));
            tree.Conditions.Add(new DummyCondition { ID = 4 });
            Host.SetField(tree, "m_initNode", 3);
            Assert.True(tree.Evaluate(-1));
            Host.SetField(tree, "m_initNode", 4);
            Assert.False(tree.Evaluate(-1));
        }

        [Fact]
        public void ChecksCompareBoolsNumbersTextAndFlagsByTheirMode()
        {
            var (on, n, t, f) = Vars();
            n.intValue = 5;
            t.textValue = "hello world";
            // f holds bits 1 and 4, a value of 5.
            f.SetFlags(1 | 4);
            bool Bool(bool isTrue) => new CheckBoolVariable { Variable = on, IsTrue = isTrue }.Evaluate(-1, default);
            bool Int(ConditionUtils.NumberComparison m, int v) => new CheckIntVariable { Variable = n, Comparison = m, Value = v }.Evaluate(-1, default);
            bool Text(ConditionUtils.TextComparison m, string v, int start = 0, int length = 1) =>
                new CheckTextVariable { Variable = t, Comparison = m, Value = v, StartIndex = start, Length = length }.Evaluate(-1, default);
            bool Flags(ConditionUtils.FlagsComparison m, int v, FlagsVariable var = null) =>
                new CheckFlagVariable { Flag = new FlagReference { Variable = var ?? f, FlagValue = v }, Mode = m }.Evaluate(-1, default);

            // On has never been set, so it reads false: checking for false passes and checking for
            // true fails.
            Assert.True(Bool(false));
            Assert.False(Bool(true));

            // n is 5, so each comparison is made against 5 or its neighbour 4.
            Assert.True(Int(ConditionUtils.NumberComparison.Equals, 5));
            Assert.True(Int(ConditionUtils.NumberComparison.More_Than, 4));
            Assert.False(Int(ConditionUtils.NumberComparison.More_Than, 5));
            Assert.True(Int(ConditionUtils.NumberComparison.More_Than_Or_Equals, 5));
            Assert.False(Int(ConditionUtils.NumberComparison.Less_Than, 5));
            Assert.True(Int(ConditionUtils.NumberComparison.Less_Than_Or_Equals, 5));
            Assert.False(Int(ConditionUtils.NumberComparison.Not_Equal, 5));

            Assert.False(Text(ConditionUtils.TextComparison.Equals, "hello"));
            Assert.True(Text(ConditionUtils.TextComparison.Not_Equal, "hello"));
            Assert.True(Text(ConditionUtils.TextComparison.Contains, "lo w"));
            Assert.False(Text(ConditionUtils.TextComparison.Not_Contains, "lo w"));
            Assert.True(Text(ConditionUtils.TextComparison.Starts_With, "hell"));
            Assert.True(Text(ConditionUtils.TextComparison.Ends_With, "world"));
            // In "hello world" the five characters from index 6 are "world", so Substring_Equals
            // passes, and Substring_Not_Equal passes against "words".
            Assert.True(Text(ConditionUtils.TextComparison.Substring_Equals, "world", 6, 5));
            Assert.True(Text(ConditionUtils.TextComparison.Substring_Not_Equal, "words", 6, 5));
            // A range past the end fails both ways.
            Assert.False(Text(ConditionUtils.TextComparison.Substring_Equals, "world", 8, 5));
            Assert.False(Text(ConditionUtils.TextComparison.Substring_Not_Equal, "world", 8, 5));

            // With f at 5, Has_Flags needs every bit of the value (5 passes, 3 lacks bit 2).
            // Does_Not_Have_Flags needs none of them (2 passes, 3 shares bit 1). Has_Any_Flags
            // needs one (6 shares bit 4).
            Assert.True(Flags(ConditionUtils.FlagsComparison.Has_Flags, 5));
            Assert.False(Flags(ConditionUtils.FlagsComparison.Has_Flags, 3));
            Assert.True(Flags(ConditionUtils.FlagsComparison.Does_Not_Have_Flags, 2));
            Assert.False(Flags(ConditionUtils.FlagsComparison.Does_Not_Have_Flags, 3));
            Assert.True(Flags(ConditionUtils.FlagsComparison.Has_Any_Flags, 6));
            // A value of 0 makes the any-modes look at whether the variable has any flag at all: f
            // counts as having some, a fresh variable as having none.
            Assert.True(Flags(ConditionUtils.FlagsComparison.Has_Any_Flags, 0));
            Assert.False(Flags(ConditionUtils.FlagsComparison.Does_Not_Have_Any_Flags, 0));
            Assert.True(Flags(ConditionUtils.FlagsComparison.Does_Not_Have_Any_Flags, 0, Var<FlagsVariable>("empty")));
            // With no variable set, the check fails.
            Assert.False(new CheckFlagVariable { Mode = ConditionUtils.FlagsComparison.Does_Not_Have_Any_Flags }.Evaluate(-1, default));
        }

        [Fact]
        public void SetStepsApplyTheirModeWithinTheVariablesRules()
        {
            var n = Var<IntVariable>("n");
            n.MinValue = 0;
            n.MaxValue = 10;
            int changes = 0;
            n.ValueChanged.AddListener(() => changes++);
            // Add 15 from 0 is clamped to the maximum of 10.
            new SetIntVariable { Variable = n, Mode = VariableUtils.SetNumberMode.Add, Value = 15 }.TriggerInstant();
            Assert.Equal(10, n.intValue);
            // Subtract 30 gives -20, which clamps to 0. Set -4 also clamps to 0, leaving the value
            // unchanged with no event, so only two changes are counted.
            new SetIntVariable { Variable = n, Mode = VariableUtils.SetNumberMode.Subtract, Value = 30 }.TriggerInstant();
            new SetIntVariable { Variable = n, Mode = VariableUtils.SetNumberMode.Set, Value = -4 }.TriggerInstant();
            Assert.Equal(0, n.intValue);
            Assert.Equal(2, changes);
            // Loading bypasses the bounds and the event.
            n.value = "42";
            Assert.Equal(42, n.intValue);
            Assert.Equal(2, changes);

            var t = Var<TextVariable>("t");
            t.textValue = "Ada";
            // Add appends the text and Replace removes it: "Ada Lovelace" minus "Ada " leaves
            // "Lovelace".
            new SetTextVariable { Variable = t, Mode = VariableUtils.SetTextMode.Add, Value = " Lovelace" }.TriggerInstant();
            Assert.Equal("Ada Lovelace", t.textValue);
            new SetTextVariable { Variable = t, Mode = VariableUtils.SetTextMode.Replace, Value = "Ada " }.TriggerInstant();
            Assert.Equal("Lovelace", t.textValue);

            var b = Var<BoolVariable>("b");
            // A loaded "3" reads as true, and a SetBoolVariable with IsTrue left unset writes "0".
            b.value = "3";
            Assert.True(b.boolValue);
            new SetBoolVariable { Variable = b }.TriggerInstant();
            Assert.Equal("0", b.value);

            var f = Var<FlagsVariable>("f");
            f._flags = new[] { new FlagsVariable.FlagItem { FlagName = "A", FlagValue = 1 }, new FlagsVariable.FlagItem { FlagName = "B", FlagValue = 2 } };
            // With A as bit 1 and B as bit 2, adding A and then setting bit 2 gives 3. The Add =
            // false step then clears bit 1 and leaves B.
            f.AddFlag("A");
            new SetFlagVariable { Flag = new FlagReference { Variable = f, FlagValue = 2 } }.TriggerInstant();
            Assert.Equal(3, f.flagValue);
            new SetFlagVariable { Flag = new FlagReference { Variable = f, FlagValue = 1 }, Add = false }.TriggerInstant();
            Assert.False(f.HasFlag("A"));
            Assert.True(f.HasFlag("B"));
            // A name that matches no flag item is expected to report true.
            Assert.True(f.HasFlag("unknown"));
        }

        /// <summary>
        /// Builds a subtitle object under the view with a box and a text child. It wires the view,
        /// canvas group, both containers and the text template into the subtitle's private fields.
        /// </summary>
        static T SubtitleTemplate<T>(SubtitleView view) where T : SubtitleBase
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform), typeof(CanvasGroup));
            go.transform.SetParent(view.transform, false);
            var box = new GameObject("box", typeof(RectTransform));
            box.transform.SetParent(go.transform, false);
            var text = new GameObject("text", typeof(RectTransform));
            text.transform.SetParent(box.transform, false);
            var sub = go.AddComponent<T>();
            Host.SetField(sub, "_view", view);
            Host.SetField(sub, "_group", go.GetComponent<CanvasGroup>());
            Host.SetField(sub, "_container", (RectTransform)go.transform);
            Host.SetField(sub, "_textContainer", (RectTransform)box.transform);
            Host.SetField(sub, "_textTemplate", text.AddComponent<TMP_Text>());
            return sub;
        }

        /// <summary>The subtitle view on its canvas, awake, with its static line and speech bubble templates; gives the static line template.</summary>
        static StaticSubtitle SubtitleView()
        {
            var canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
            var viewGo = new GameObject("subtitles", typeof(RectTransform), typeof(CanvasGroup));
            viewGo.transform.SetParent(canvas.transform, false);
            // Kept inactive until both templates are wired, so the view wakes with them in place
            // when it is activated at the end.
            viewGo.SetActive(false);
            var view = viewGo.AddComponent<SubtitleView>();
            Host.SetField(view, "_group", viewGo.GetComponent<CanvasGroup>());
            Host.SetField(view, "_rect", (RectTransform)viewGo.transform);
            var line = SubtitleTemplate<StaticSubtitle>(view);
            Host.SetField(view, "_staticSubTemplate", line);
            Host.SetField(view, "_speechBubbleTemplate", SubtitleTemplate<TalkingBubble>(view));
            viewGo.SetActive(true);
            return line;
        }

        /// <summary>An actor whose subtitles always show, and a two-second line of theirs with its sound.</summary>
        static (DialogActor, DialogReference) Speaker()
        {
            // Audio is started and the sound named by the line's FMODName is registered before any
            // PlayDialog step can refer to it.
            AudioTests.StartAudio();
            StudioHost.RegisterSound("hello_01", 2000);
            var actor = ScriptableObject.CreateInstance<DialogActor>();
            Host.SetField(actor, "_alwaysDisplaySubtitle", true);
            var dialog = ScriptableObject.CreateInstance<DialogReference>();
            dialog.FMODName = "hello_01";
            Host.SetField(dialog, "DialogLength", 2f);
            dialog.SetLanguage("English");
            return (actor, dialog);
        }

        /// <summary>
        /// Looks through the template and its descendants, skips the template itself and returns
        /// the texts of the visible subtitles.
        /// </summary>
        static string[] Shown(StaticSubtitle line) =>
            line.GetComponentsInChildren<StaticSubtitle>().Where(s => s != line && s.isVisible).Select(s => s.textContainer.GetComponentInChildren<TMP_Text>().text).ToArray();

        [Fact]
        public void ALineForcedToItsReferencesSubtitleShowsItAndALineWithoutActorShowsToo()
        {
            var line = SubtitleView();
            var (actor, dialog) = Speaker();
            dialog.Subtitle = new LocalizedTextObject("From the line", "", "");
            var c = NewConversation();
            // The step's own text is empty; ForceSubtitleFromDialogReference makes the line show
            // the reference's subtitle instead.
            Node(c, 0, new PlayDialog { Actor = actor, Dialog = dialog, SubtitleType = SubtitleType.Static, ForceSubtitleFromDialogReference = true, Text = new LocalizedTextObject() });
            StartSystem(c, null);
            Host.Step(0.1f);
            DialogSystemInternal.StartConversation(c, null, ObvoLin.DialogSystem.Conversation.StartType.Start);
            Host.Run(0.5f, 0.1f);
            Assert.Equal(new[] { "From the line" }, Shown(line));

            // A subtitle sent directly, with no actor or conversation, is expected to show as
            // well.
            DialogSystemInternal.DisplaySubtitle(new Subtitle { SubtitleType = SubtitleType.Static, Text = "Meanwhile", DisplayDuration = 1f });
            Host.Run(0.2f, 0.1f);
            Assert.Contains("Meanwhile", Shown(line));
        }

        [Fact]
        public void APlayDialogLineShowsInTheSubtitleViewUntilItsSoundEnds()
        {
            var line = SubtitleView();
            var viewGo = line.transform.parent.gameObject;
            var (actor, dialog) = Speaker();
            var c = NewConversation();
            Node(c, 0, new PlayDialog { Actor = actor, Dialog = dialog, SubtitleType = SubtitleType.Static, Text = new LocalizedTextObject("Hello there", "", "") });
            StartSystem(c, null);
            Host.Step(0.1f);

            DialogSystemInternal.StartConversation(c, null, ObvoLin.DialogSystem.Conversation.StartType.Start);
            // 1.7 s falls inside the two-second line, so exactly one subtitle besides the template
            // is shown and the view is fully opaque.
            Host.Run(1.7f, 0.1f);
            var shown = Assert.Single(line.GetComponentsInChildren<StaticSubtitle>(), s => s != line);
            Assert.True(shown.isVisible);
            Assert.Equal("Hello there", shown.textContainer.GetComponentInChildren<TMP_Text>().text);
            Assert.Equal(1f, viewGo.GetComponent<CanvasGroup>().alpha);

            // By 2.2 s the line has ended: the subtitle is hidden, the view has faded to 0 and the
            // conversation is over.
            Host.Run(0.5f, 0.1f);
            Assert.False(shown.isVisible);
            Assert.Equal(0f, viewGo.GetComponent<CanvasGroup>().alpha);
            Assert.False(DialogSystemInternal.IsConversationActive(c));
        }
    }
}
