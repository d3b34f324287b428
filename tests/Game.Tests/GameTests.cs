/*
 * Runs the game on the example's forest scene, stepping Host at 30 frames a second, to check
 * screen switches with wrap-around, the fade transition and its save values, health drain and
 * traveller inspiration, a traveller's walk, conversation nodes and departure, conversation stop
 * events, Cinemachine camera choice, and area focus and entry listeners. Helpers press buttons,
 * run time until a condition holds or a time limit fails the check, and read private fields
 * through Host.GetField. The dialog system and the transition effect are static, so the
 * constructor stops every conversation and one check resets the transition's initialized flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using Example;
using MelvaTor;
using ObvoLin.DialogSystem;
using ObvoLin.UpdateManager;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>
    /// The game's jobs on the example's scene, stepped at 30 frames a second.
    /// </summary>
    public class GameTests : HostTest
    {
        /// <summary>
        /// One frame at 30 frames a second; every press and step uses it, so per-frame amounts such
        /// as one frame of drain, 2 × 1/30, can be checked exactly.
        /// </summary>
        const float Frame = 1f / 30f;

        /// <summary>
        /// xUnit creates a new instance for each check, so this runs before every one of them.
        /// </summary>
        public GameTests()
        {
            // The dialog system is static, as in the game: a new scene starts with no conversation.
            DialogSystemInternal.StopAllConversations(true);
        }

        /// <summary>
        /// Delegates to the scene helper with the frame length; the health checks below show that a
        /// press also advances one frame.
        /// </summary>
        static void Press(int button) => ForestScene.Press(button, Frame);

        /// <summary>Presses a button and runs the whole screen transition.</summary>
        static void Switch(int button)
        {
            Press(button);
            // 1.1 s covers the half-second fade-out, the area switch and the half-second fade-in,
            // the same span the opening is checked to take.
            Host.Run(1.1f, Frame);
        }

        /// <summary>
        /// done is checked before each step, so nothing runs if it already holds; the check fails
        /// once the accumulated time reaches maxSeconds, for example after 150 frames for a limit
        /// of 5.
        /// </summary>
        static void RunUntil(Func<bool> done, float maxSeconds)
        {
            for (float t = 0; !done(); t += Frame)
            {
                Assert.True(t < maxSeconds, "timed out");
                Host.Step(Frame);
            }
        }

        /// <summary>
        /// Reads the game's private health value.
        /// </summary>
        static float HP(ForestScene scene) => Host.GetField<float>(scene.Game, "_currentHP");

        /// <summary>
        /// Compares animation references, so this is true only when track 0 is playing the
        /// animation found under that name in the skeleton data.
        /// </summary>
        static bool Plays(GameActor actor, string animation)
        {
            var spine = actor.animator.skeleton;
            return spine.state.GetCurrent(0).Animation == spine.skeleton.Data.FindAnimation(animation);
        }

        /// <summary>
        /// Reads the area's private traveller state.
        /// </summary>
        static ForestArea.TravelerState State(ForestArea area) => Host.GetField<ForestArea.TravelerState>(area, "_travelerState");

        /// <summary>
        /// The example's scene with one area, after its opening, on the same random draws each time;
        /// nodes gets the ids of the nodes its conversation enters.
        /// </summary>
        static ForestScene OneArea(out List<int> nodes)
        {
            // Seed 5 fixes Unity's random draws, so the traveller's timing and the node ids
            // entered are the same on each run.
            Random.InitState(5);
            ForestScene scene = ForestScene.Build(1);
            nodes = new List<int>();
            // Records each node id that the area's conversation enters, in order.
            scene.Areas[0].GetComponentInChildren<ConversationReference>().onNodeEntered += nodes.Add;
            scene.RunOpening(Frame);
            return scene;
        }

        [Fact]
        public void GameOpensOnTheFirstAreaAfterTheFadeAndSwitchesAreasWithWrapAround()
        {
            ForestScene scene = ForestScene.Build();
            // Half a second of fade-out, the first area entered while black, half a second of fade-in.
            Assert.InRange(scene.RunOpening(Frame), 1f, 1.1f);
            Assert.Same(scene.Areas[0], scene.currentArea);
            Assert.True(CameraTransitionEffect.FadeAlpha <= 0);
            Assert.Null(scene.Transition.drawnMaterial);

            // Previous from area 0 wraps to the last of the three areas, index 2, and Next from
            // there wraps back to 0.
            Switch(ForestScene.ButtonPrevious);
            Assert.Same(scene.Areas[2], scene.currentArea);
            Switch(ForestScene.ButtonNext);
            Assert.Same(scene.Areas[0], scene.currentArea);
            // At 0.4 s into a switch the area has not changed yet, the fade is past 0.7 and the
            // transition material is drawn; by 1.1 s area 1 is current and is the only area
            // focused.
            Press(ForestScene.ButtonNext);
            Host.Run(0.4f, Frame);
            Assert.Same(scene.Areas[0], scene.currentArea);
            Assert.True(CameraTransitionEffect.FadeAlpha > 0.7f);
            Assert.NotNull(scene.Transition.drawnMaterial);
            Host.Run(0.7f, Frame);
            Assert.Same(scene.Areas[1], scene.currentArea);
            Assert.Single(scene.Areas, a => a.isAreaFocused);
            // Leaving area 0 disables its tree, and entering area 1 enables that area's tree.
            Assert.False(scene.Trees[0].isActorActive);
            Assert.True(scene.Trees[1].isActorActive);
        }

        [Fact]
        public void SavingDuringAFadeAfterAWipeReportsTheFadesFullThreshold()
        {
            // A new program run: the transition is static and set up by the first instance.
            typeof(CameraTransitionEffect).GetField("_initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Built after the flag is cleared, so this instance sets up the transition again.
            ForestScene.Build(1).RunOpening(Frame);
            // A 0.2 s wipe to black is given 0.3 s so that it finishes; then a 1 s fade from black
            // to white is run halfway.
            CameraTransitionEffect.TransitionTo(new CameraTransitionEffect.TranstitionData { Transition = CameraTransitionEffect.TransitionType.TransitionIn, TargetColor = Color.black }, 0.2f);
            Host.Run(0.3f, Frame);
            CameraTransitionEffect.TransitionTo(new CameraTransitionEffect.TranstitionData { Transition = CameraTransitionEffect.TransitionType.FadeOut, FadeFrom = Color.black, TargetColor = Color.white }, 1f);
            Host.Run(0.5f, Frame);

            // Halfway through the fade, the saved threshold is still reported as the full 1.
            CameraTransitionEffect.GetSaveValues(out float threshold, out _);
            Assert.Equal(1f, threshold);
        }

        [Fact]
        public void HealthDrainsWithTimeAndStoppingATravellerAddsInspirationToIt()
        {
            ForestScene scene = OneArea(out _);
            ForestArea area = scene.Areas[0];
            float hp = HP(scene);
            // Read before and after time runs, to show that game time is pushed to the global
            // shader vector.
            Vector4 gameTime = Shader.GetGlobalVector("_GoshDarnGameTime");
            Host.Run(3f, Frame);
            // Three seconds drain 6 points, that is 2 a second, compared to 3 decimal places.
            Assert.Equal(hp - 6f, HP(scene), 3);
            Assert.NotEqual(gameTime, Shader.GetGlobalVector("_GoshDarnGameTime"));
            // The health view shows health rounded up, so 93.4 would read "94".
            Assert.Equal(Mathf.CeilToInt(HP(scene)).ToString(), scene.HpView.text);

            RunUntil(() => area.areaHasTraveler, 60);
            Assert.Equal("1", scene.TravelersView.text);
            float inspiration = area.currentInspiration;
            Assert.Equal(Mathf.CeilToInt(inspiration).ToString(), scene.InspiredView.text);
            hp = HP(scene);
            Press(ForestScene.ButtonInteract);
            // A stop adds at most 10 inspiration and never goes past 100: at 95, only 5 is added.
            // Health gains the same amount, less one frame of drain (2 × 1/30 ≈ 0.067).
            float added = Mathf.Min(10f, 100f - inspiration);
            Assert.Equal(inspiration + added, area.currentInspiration, 3);
            Assert.Equal(hp + added - 2f * Frame, HP(scene), 3);

            // A second stop of the same traveller adds nothing; while it talks at the tree, its
            // inspiration grows and health gains twice the growth against the drain.
            hp = HP(scene);
            Press(ForestScene.ButtonInteract);
            // The second stop only costs the frame's drain.
            Assert.Equal(hp - 2f * Frame, HP(scene), 3);
            RunUntil(() => area.isInspiring, 5);
            hp = HP(scene);
            inspiration = area.currentInspiration;
            Host.Run(1f, Frame);
            float gained = area.currentInspiration - inspiration;
            Assert.True(gained > 0);
            // Over one second the drain is 2 and the gain is twice the inspiration growth: growth
            // of 3 gives −2 + 6, or 4 points up.
            Assert.Equal(hp - 2f + 2f * gained, HP(scene), 2);
        }

        [Fact]
        public void ATravellerSpawnsWalksIsStoppedTalksAtTheTreeThroughTheNodesAndLeaves()
        {
            ForestScene scene = OneArea(out List<int> nodes);
            ForestArea area = scene.Areas[0];

            RunUntil(() => area.areaHasTraveler, 60);
            // The one traveller of area 0 that is active is the one walking.
            GameActor traveller = scene.Travellers[0].Single(t => t.isActorActive);
            Vector3 start = traveller.position;
            Host.Run(0.5f, Frame);
            // After 0.5 s it has moved about 0.5 units to the right, facing right and playing
            // walk.
            Assert.Equal(start.x + 0.5f, traveller.position.x, 1);
            Assert.Equal(ObvoLin.Animation.FacingDirection.Right, traveller.facingDirection);
            Assert.True(Plays(traveller, "walk"));

            Press(ForestScene.ButtonInteract);
            // Stopping pauses the traveller on idle and starts the conversation at node 37.
            Assert.Equal(ForestArea.TravelerState.Paused, State(area));
            Assert.True(Plays(traveller, "idle"));
            Assert.Equal(new[] { 37 }, nodes);
            // The conversation holds the screen.
            Press(ForestScene.ButtonNext);
            // Next is ignored while the conversation runs, so after a full switch time the area is
            // unchanged and the first line has been subtitled.
            Host.Run(1.1f, Frame);
            Assert.Same(area, scene.currentArea);
            Assert.Equal(new[] { "Traveller: Oh! A tree that talks?" }, scene.subtitlesShown);

            RunUntil(() => State(area) == ForestArea.TravelerState.TalkingToTree, 10);
            // It stands at 45% of the path from −8 to 8: −8 + 7.2 = −0.8, facing left towards the
            // tree.
            Assert.Equal(-8f + 16f * 0.45f, traveller.position.x, 1);
            Assert.True(Plays(traveller, "idle"));
            Assert.Equal(ObvoLin.Animation.FacingDirection.Left, traveller.facingDirection);
            // It then leaves: node 38 is entered and the traveller is disabled.
            RunUntil(() => !area.areaHasTraveler, 30);
            Assert.Equal(new[] { 37, 38 }, nodes);
            Assert.False(traveller.isActorActive);
        }

        [Fact]
        public void ATravellerWhoseStepsDoNotDivideThePathStillReachesItsEnd()
        {
            ForestScene scene = OneArea(out _);
            ForestArea area = scene.Areas[0];
            // 1.1 a second at 30 frames a second: steps of 0.037, which end 0.013 short of the end
            // or 0.023 past it.
            Host.SetField(area, "_travelerSpeed", 1.1f);
            // Each wait fails on its time limit, so the second shows that the traveller still
            // leaves when its steps do not land on the path's end.
            RunUntil(() => area.areaHasTraveler, 60);
            RunUntil(() => !area.areaHasTraveler, 20);
        }

        [Fact]
        public void PastPointBATravellerOnlyAnswersWithTheUmbrellaAndAtTheTreeWithoutConversationInteractKnocksIt()
        {
            ForestScene scene = OneArea(out List<int> nodes);
            ForestArea area = scene.Areas[0];
            var convo = area.GetComponentInChildren<ConversationReference>();
            RunUntil(() => area.areaHasTraveler, 60);
            GameActor traveller = scene.Travellers[0].Single(t => t.isActorActive);
            // Waits until it is past 75% of the path, x > −8 + 12 = 4.
            RunUntil(() => traveller.position.x > -8f + 16f * 0.75f, 15);
            float inspiration = area.currentInspiration;
            // A stop this late enters only node 41; the traveller keeps walking past and
            // inspiration does not change.
            Press(ForestScene.ButtonInteract);
            Assert.Equal(new[] { 41 }, nodes);
            Assert.Equal(ForestArea.TravelerState.WalkingPast, State(area));
            Assert.Equal(inspiration, area.currentInspiration);
            RunUntil(() => !area.areaHasTraveler, 10);

            // The next traveller is stopped before that point, so it goes through the conversation
            // and walks to the tree.
            RunUntil(() => area.areaHasTraveler, 60);
            Press(ForestScene.ButtonInteract);
            // Its conversation is over before it reaches the tree; interacting while it walks there
            // plays the knock, and so does interacting once it stands at the tree.
            RunUntil(() => !convo.IsConversationActive(), 10);
            // Node 40 is the knock, entered here while it walks to the tree, after nodes 37 and 38
            // of its conversation.
            Press(ForestScene.ButtonInteract);
            Assert.Equal(ForestArea.TravelerState.WalkingToTree, State(area));
            Assert.Equal(new[] { 41, 37, 38, 40 }, nodes);
            RunUntil(() => State(area) == ForestArea.TravelerState.TalkingToTree && !convo.IsConversationActive(), 10);
            // At the tree with no conversation running, interact enters the knock node 40 again.
            Press(ForestScene.ButtonInteract);
            Assert.Equal(new[] { 41, 37, 38, 40, 40 }, nodes);
        }

        [Fact]
        public void CancelSendsAStoppedTravellerAwayWithTheCancelNode()
        {
            ForestScene scene = OneArea(out List<int> nodes);
            ForestArea area = scene.Areas[0];
            RunUntil(() => area.areaHasTraveler, 60);
            Press(ForestScene.ButtonInteract);

            // Cancel right after the stop sends the traveller away and enters node 39.
            Press(ForestScene.ButtonCancel);
            Assert.Equal(ForestArea.TravelerState.LeavingTree, State(area));
            Assert.Equal(new[] { 37, 39 }, nodes);
            // A cancelled conversation no longer holds the screen.
            Assert.True(area.CanChangeScreen());
            RunUntil(() => !area.areaHasTraveler, 30);
        }

        [Fact]
        public void StoppingAConversationBecauseItsAreaWasExitedRaisesTheAreaExitedEvent()
        {
            ForestScene scene = OneArea(out _);
            var convo = scene.Areas[0].GetComponentInChildren<ConversationReference>();
            int raised = 0;
            convo.OnConversationStoppedAreaExited.AddListener(() => raised++);
            convo.StartConversation(38);
            // Stopping with false raises nothing; stopping with true raises the area-exited event
            // once. A frame separates the two runs.
            convo.StopConversation(false);
            Assert.Equal(0, raised);
            Host.Step(Frame);
            convo.StartConversation(38);
            convo.StopConversation(true);
            Assert.Equal(1, raised);
            Host.Step(Frame);
            // One frame after the stop, the conversation is no longer active.
            Assert.False(convo.IsConversationActive());
        }

        [Fact]
        public void TheCameraCutsToTheVirtualCameraOfTheAreaOnScreen()
        {
            ForestScene scene = ForestScene.Build(2);
            scene.RunOpening(Frame);
            // The brain's default blend is a cut, so after a switch area 1's virtual camera is
            // live, area 0's is disabled and no blend runs.
            Assert.Same(scene.AreaCameras[0], scene.Brain.ActiveVirtualCamera);
            Assert.Equal(CinemachineBlendDefinition.Style.Cut, scene.Brain.m_DefaultBlend.m_Style);

            Switch(ForestScene.ButtonNext);
            Assert.Same(scene.AreaCameras[1], scene.Brain.ActiveVirtualCamera);
            Assert.False(scene.AreaCameras[0].enabled);
            Assert.False(scene.Brain.IsBlending);
        }

        [Fact]
        public void TheCameraTakesTheCameraOfTheCameraAreaItStandsIn()
        {
            ForestScene scene = ForestScene.Build(1);
            scene.RunOpening(Frame);
            var gameCamera = scene.Brain.GetComponent<GameCamera>();
            // The mask is layer 8 only, the layer given to the camera area below.
            Host.SetField(gameCamera, "_areaMask", (LayerMask)(1 << 8));
            var areaGo = new GameObject("Camera area");
            areaGo.layer = 8;
            areaGo.transform.position = new Vector3(20, 0, 0);
            // A 4 × 4 box centred at (20,0).
            areaGo.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
            var cameraArea = areaGo.AddComponent<CameraArea>();
            cameraArea.Camera = new GameObject("Area camera").AddComponent<CinemachineVirtualCamera>();
            cameraArea.Camera.transform.position = new Vector3(20, 0, -10);

            // The area's camera moves to the camera area, and the main camera with it.
            scene.AreaCameras[0].transform.position = new Vector3(20, 0, -10);
            // After 0.1 s of steps, the game camera's gameplay camera is the camera area's own
            // camera.
            Host.Run(0.1f, Frame);
            Assert.Same(cameraArea.Camera, gameCamera.currentGameplayCamera);
        }

        /// <summary>
        /// Logs each focus callback with the recorder's name and the level's sceneFocused flag at
        /// that moment, so both the order and the flag can be checked.
        /// </summary>
        class FocusRecorder : MonoBehaviour, IRequireFocus
        {
            public List<string> Log;
            public ILevel Level;

            void IRequireFocus.AreaPreFocused(in AreaFocusData d) => Log.Add(name + " pre " + Level.sceneFocused);
            void IRequireFocus.AreaFocused(in AreaFocusData d) => Log.Add(name + " focus " + Level.sceneFocused);
            void IRequireFocus.AreaPostFocused(in AreaFocusData d) => Log.Add(name + " post " + Level.sceneFocused);
            void IRequireFocus.AreaUnfocused(in AreaFocusData d) => Log.Add(name + " unfocus " + Level.sceneFocused);
        }

        [Fact]
        public void TheAreaCallsEveryFocusListenerInPreFocusFocusAndPostFocusOrder()
        {
            ForestScene scene = ForestScene.Build(1, activate: false);
            var log = new List<string>();
            FocusRecorder Recorder(string name)
            {
                var recorder = new GameObject(name).AddComponent<FocusRecorder>();
                recorder.Log = log;
                recorder.Level = scene.Area;
                return recorder;
            }
            // One recorder is placed before the scene's own listeners and one after them.
            scene.FocusListeners.Insert(0, Recorder("first"));
            scene.FocusListeners.Add(Recorder("last"));
            scene.Activate();
            Host.Step(Frame);

            // All pre-focus calls come before any focus call; sceneFocused is false during
            // pre-focus and true from focus onward.
            Assert.Equal(new[] { "first pre False", "last pre False", "first focus True", "last focus True", "first post True", "last post True" }, log);
            // The forest conversation's reference was focused with the rest, so it follows its conversation.
            var convo = scene.Areas[0].GetComponentInChildren<ConversationReference>();
            // The conversation can start because its reference was focused along with the other
            // listeners.
            convo.StartConversation(38);
            Assert.True(convo.IsConversationActive());
        }

        /// <summary>
        /// Records the newCycle flag of each entry, in order.
        /// </summary>
        class EnterRecorder : MonoBehaviour, IRequireAreaEntered
        {
            public List<bool> Entered = new List<bool>();

            void IRequireAreaEntered.AreaEntered(AreaLoadInfo info, bool newCycle) => Entered.Add(newCycle);
        }

        [Fact]
        public void EnteringTheAreaTellsItsAreaEnteredListeners()
        {
            ForestScene scene = ForestScene.Build(1, activate: false);
            var recorder = new GameObject("listener").AddComponent<EnterRecorder>();
            // The private listener list is set before activation, so the area has it when it is
            // switched on.
            Host.SetField(scene.Area, "m_areaEnteredListenersObjs", new List<Component> { recorder });
            scene.Activate();
            // Two entries, with newCycle true and then false, reach the listener in that order.
            scene.Area.EnterArea(new AreaLoadInfo(AreaLoadFinishAction.Enter_Area_Give_Control), true);
            scene.Area.EnterArea(new AreaLoadInfo(AreaLoadFinishAction.Enter_Area_Give_Control), false);
            Assert.Equal(new[] { true, false }, recorder.Entered);
        }

        [Fact]
        public void AnEntryWithoutLookAtOrUIPositionLooksAtItself()
        {
            // An entry given neither a look-at target nor a UI position reports its own position,
            // (3,1,0), as its look position.
            var entry = new GameObject("Sign").AddComponent<InteractionEntry>();
            entry.transform.position = new Vector3(3, 1, 0);
            Assert.Equal(new Vector3(3, 1, 0), ((IInteractionEntry)entry).lookPosition);
        }
    }
}
