/*
 * Tests the animation tree on a small hand-built tree. The constructor writes the private fields
 * of states and transitions through Host. Frames drives time the way the game does. Bind attaches
 * the tree to a Spine skeleton through a GameActorAnimator, so tests can read which clip each
 * track plays. The tests cover transition check types, side-by-side layers, saving and loading
 * states with their local time, clip sequences and transition clips, the looping sound,
 * mix-and-match skins and refocusing an area.
 */
using System.Collections.Generic;
using MelvaTor;
using ObvoLin.Animation;
using ObvoLin.DialogSystem;
using ObvoLin.TimeManagement;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;
using AnimationState = ObvoLin.Animation.AnimationState;
using Check = ObvoLin.Animation.AnimationTransition.ConditionCheckType;

namespace Game.Tests
{
    public class AnimationTests : HostTest
    {
        // Tree: base layer idle(0) -> wave(1) -> idle, face layer(1) blank(2) <-> blink(3).
        const int Idle = 0, Wave = 1, Blank = 2, Blink = 3;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh tree; _animator is
        /// set only by Bind.
        /// </summary>
        readonly AnimationTree _tree;
        readonly BoolVariable _greet;
        GameActorAnimator _animator;

        public AnimationTests()
        {
            _tree = ScriptableObject.CreateInstance<AnimationTree>();
            _greet = ScriptableObject.CreateInstance<BoolVariable>();
            TimeManager.currentUpdateMode = UpdateMode.MainLoop;
            // Only the face layer is given here; the tests expect the base layer to start in Idle.
            var face = new AnimationTree.AnimationLayer("Face", 1);
            Host.SetField(face, "_initState", Blank);
            Host.SetField(_tree, "_animationLayers", new[] { face });
            // Animation refs 0 to 3 are what Bind maps to the idle, wave, blank and blink clips;
            // only wave finishes on its clip rather than its duration.
            var idle = State(Idle, FinishType.Duration, 1f, 0, new[] { 0 }, loop: true);
            var wave = State(Wave, FinishType.Animation, 0.5f, 0, new[] { 1 });
            State(Blank, FinishType.Duration, 2f, 1, new[] { 2 });
            State(Blink, FinishType.Duration, 0.2f, 1, new[] { 3 });
            // Idle leaves for wave only while _greet is true; the other three states leave when
            // they finish.
            Transition(idle, Wave, Check.Always, _greet);
            Transition(wave, Idle, Check.OnFinished);
            Transition(_tree.GetState(Blank), Blink, Check.OnFinished);
            Transition(_tree.GetState(Blink), Blank, Check.OnFinished);
        }

        /// <summary>
        /// Writes the state's private fields and adds it to the tree; the face states are not kept,
        /// so later code fetches them with GetState.
        /// </summary>
        AnimationState State(int id, FinishType finish, float duration, int layer, int[] anims, bool loop = false)
        {
            var s = new AnimationState(id, Vector2.zero, _tree, layer);
            Host.SetField(s, "_finishType", finish);
            Host.SetField(s, "_duration", duration);
            Host.SetField(s, "_animations", anims);
            Host.SetField(s, "_loop", loop);
            _tree.States.Add(s);
            return s;
        }

        /// <summary>
        /// Adds the transition, then fetches it by target to set its check type. A variable gives
        /// it one CheckBoolVariable node with ID 0 that wants true, and m_initNode 0 starts there.
        /// when is tested by Unity object truth, so null skips this.
        /// </summary>
        static AnimationTransition Transition(AnimationState from, int to, Check check, BoolVariable when = null)
        {
            from.AddTransition(to);
            var t = from.GetTransitionByTarget(to);
            Host.SetField(t, "_conditionCheckType", check);
            if (when)
            {
                Host.SetField(t.Conditions, "m_conditions", new List<Condition> { new CheckBoolVariable { ID = 0, Variable = when, IsTrue = true } });
                Host.SetField(t.Conditions, "m_initNode", 0);
            }
            return t;
        }

        /// <summary>Frames as the game runs them: the host's frame, the level clock, then the tree.</summary>
        void Frames(float seconds, float dt = 0.05f)
        {
            // RoundToInt keeps float division from losing a frame: 0.65 / 0.05 gives 13 frames,
            // and a dt of 0.65 gives one.
            for (int i = 0; i < Mathf.RoundToInt(seconds / dt); i++)
            {
                Host.Step(dt);
                TimeManager.UpdateShaderTime();
                _tree.UpdateTree();
            }
        }

        /// <summary>A traveller's animator: a Spine skeleton with idle, wave, blank and blink, bound to the tree when its area is focused.</summary>
        SkeletonAnimationPP Bind(out SkeletonData data)
        {
            data = new SkeletonData();
            data.AddBone("root", null, 0, 0);
            data.AddSlot("body", "root", null);
            data.AddSkin("default");
            string[] names = { "idle", "wave", "blank", "blink" };
            float[] lengths = { 1f, 0.6f, 2f, 0.2f };
            var mapped = new List<AnimationTreeMapping.MappedAnimation>();
            for (int i = 0; i < names.Length; i++)
            {
                data.AddAnimation(names[i], lengths[i]);
                mapped.Add(new AnimationTreeMapping.MappedAnimation { AnimationRef = i, SpineAnimation = names[i] });
            }
            var asset = SkeletonDataAsset.CreateRuntimeInstance(data);
            var mapping = ScriptableObject.CreateInstance<AnimationTreeMapping>();
            Host.SetField(mapping, "_skeletonData", asset);
            Host.SetField(mapping, "_animations", mapped);
            // Audio ref 0 is a looping event registered with the Studio host; tree layer 1 plays
            // on Spine track 1.
            var hum = new FMODUnity.EventReference { Guid = FMOD.Studio.StudioHost.RegisterEvent("event:/Traveller/Hum", 1000, loop: true) };
            Host.SetField(mapping, "_audio", new List<AnimationTreeMapping.MappedAudio> { new AnimationTreeMapping.MappedAudio { AudioRef = 0, Event = hum } });
            Host.SetField(mapping, "_layers", new List<AnimationTreeMapping.LayerMapping> { new AnimationTreeMapping.LayerMapping { Layer = 1, Track = 1 } });
            // The animator gets this copy, not the asset built above.
            mapping = Object.Instantiate(mapping);

            var go = new GameObject("traveller");
            // The object is inactive while components are added, so the private fields are in
            // place before it is enabled.
            go.SetActive(false);
            var skeleton = go.AddComponent<SkeletonAnimationPP>();
            skeleton.skeletonDataAsset = asset;
            var animator = _animator = go.AddComponent<GameActorAnimator>();
            Host.SetField(animator, "_skeleton", skeleton);
            Host.SetField(animator, "_animationTree", _tree);
            Host.SetField(animator, "_animationMapping", mapping);
            go.SetActive(true);
            // The tree is reset and one host frame run before the area is focused, which binds the
            // animator to the tree.
            _tree.ResetTree();
            Host.Step(0.05f);
            animator.AreaFocused(new AreaFocusData());
            animator.AreaPostFocused(new AreaFocusData());
            return skeleton;
        }

        static Spine.Animation Playing(SkeletonAnimationPP skeleton, int track)
        {
            // Null when the track has no entry.
            return skeleton.state.GetCurrent(track)?.Animation;
        }

        [Fact]
        public void BoundTreePlaysItsStatesOnTheSkeletonAndMovesOnWhenTheClipEnds()
        {
            var skeleton = Bind(out SkeletonData data);
            Assert.Same(data.FindAnimation("idle"), Playing(skeleton, 0));
            Assert.Same(data.FindAnimation("blank"), Playing(skeleton, 1));

            // One 0.05 s frame with the condition true is enough for the Always transition.
            _greet.boolValue = true;
            Frames(0.05f);
            _greet.boolValue = false;
            Assert.True(_tree.IsInState(Wave));
            Assert.Same(data.FindAnimation("wave"), Playing(skeleton, 0));

            // The state's own 0.5 s does not end it while bound: the 0.6 s clip does.
            Frames(0.5f);
            Assert.True(_tree.IsInState(Wave));
            // These frames take the clip past its 0.6 s; the face track still plays blank, since
            // its 2 s have not passed.
            Frames(0.15f);
            Assert.True(_tree.IsInState(Idle));
            Assert.Same(data.FindAnimation("idle"), Playing(skeleton, 0));
            Assert.Same(data.FindAnimation("blank"), Playing(skeleton, 1));
        }

        [Fact]
        public void TransitionsFollowTheirCheckTypeAndConditions()
        {
            _tree.ResetTree();
            Frames(1.5f);
            Assert.True(_tree.IsInState(Idle)); // the Always transition waits for its condition
            _greet.boolValue = true;
            Frames(0.05f);
            Assert.True(_tree.IsInState(Wave));
            _greet.boolValue = false;

            // Unbound, the wave state ends after its own duration; the OnFinished transition then
            // fires and the leftover time is spent in the next state.
            Frames(0.65f, dt: 0.65f);
            Assert.True(_tree.IsInState(Idle));
            // 0.2 is the 0.05 s frame that entered wave plus 0.65 s, less wave's 0.5 s.
            Assert.Equal(0.2f, _tree.baseLayer.currentState.currentLocalTime, 3);

            // An OnFinished transition is not taken while its state runs; Never is never taken.
            Host.SetField(_tree.GetState(Idle).GetTransitionByTarget(Wave), "_conditionCheckType", Check.OnFinished);
            _greet.boolValue = true;
            // Idle's 0.2 s plus 0.5 s stays under its 1 s even though _greet is true; the next 0.5
            // s finishes idle.
            Frames(0.5f);
            Assert.True(_tree.IsInState(Idle));
            Frames(0.5f);
            Assert.True(_tree.IsInState(Wave));
            // Wave can no longer leave, so a full second keeps it there past its 0.5 s.
            Host.SetField(_tree.GetState(Wave).GetTransitionByTarget(Idle), "_conditionCheckType", Check.Never);
            Frames(1f);
            Assert.True(_tree.IsInState(Wave));

            // A state that transitions to itself restarts when it finishes.
            var wave = _tree.GetState(Wave);
            Host.SetField(wave, "_transitionToSelf", true);
            Host.SetField(wave.selfTransition, "_conditionCheckType", Check.OnFinished);
            // A local time of 0.1 after 0.1 s of frames shows that wave started again.
            Frames(0.1f);
            Assert.True(_tree.IsInState(Wave));
            Assert.Equal(0.1f, wave.currentLocalTime, 3);
        }

        [Fact]
        public void LayersRunSideBySideAndSelectingTheCurrentStateDoesNotRestartIt()
        {
            _tree.ResetTree();
            // ResetTree puts each layer in its initial state.
            Assert.Equal(Idle, _tree.baseLayer.currentStateID);
            Assert.Equal(Blank, _tree.animationLayers[0].currentStateID);

            // 42 frames pass Blank's 2 s, so the face layer moves to Blink while idle keeps
            // looping; IsInState looks at every layer.
            Frames(2.1f);
            Assert.Equal(Blink, _tree.animationLayers[0].currentStateID);
            Assert.Equal(Idle, _tree.baseLayer.currentStateID);
            Assert.True(_tree.IsInState(Blink) && _tree.IsInState(Idle) && !_tree.IsInState(Wave));

            // Wave belongs to the base layer, so only that layer changes.
            _tree.SetState(Wave);
            Assert.Equal(Wave, _tree.baseLayer.currentStateID);
            Assert.Equal(Blink, _tree.animationLayers[0].currentStateID);

            Frames(0.2f);
            float t = _tree.baseLayer.currentState.currentLocalTime;
            // The unknown ID 99 changes nothing either.
            _tree.SetState(Wave);
            _tree.SetState(99);
            Assert.Equal(t, _tree.baseLayer.currentState.currentLocalTime);
            Assert.Equal(Wave, _tree.baseLayer.currentStateID);
        }

        [Fact]
        public void ActorSavesAndLoadsItsTreeStatesWithTheirTime()
        {
            var actor = ScriptableObject.CreateInstance<DialogActor>();
            Host.SetField(actor, "_animationTree", _tree);
            actor.Init();
            actor.ResetActor();
            _tree.SetState(Wave);
            // Six frames leave wave at 0.3 s, before its 0.5 s end, and blank before its 2 s.
            Frames(0.3f);
            var saved = new ActorSaveData();
            actor.Save(ref saved);

            // Resetting returns to Idle, so the load below is what restores wave.
            actor.ResetActor();
            Assert.True(_tree.IsInState(Idle));
            actor.Load(ref saved);
            Assert.Equal(Wave, _tree.baseLayer.currentStateID);
            Assert.Equal(0.3f, _tree.baseLayer.currentState.currentLocalTime, 3);
            Assert.Equal(Blank, _tree.animationLayers[0].currentStateID);
        }

        [Fact]
        public void TreeThatSavesItselfWritesOnlyChangedStatesAndLoadsThemBack()
        {
            Host.SetField(_tree, "_saveSelf", true);
            _tree.ResetTree();
            _tree.LoadSelf();
            Assert.Equal(Idle, _tree.baseLayer.currentStateID); // nothing written yet: initial states

            // Wave and blink are selected on their layers, then the reset clears them and LoadSelf
            // brings both back.
            Frames(1f);
            _tree.SetState(Wave);
            _tree.SetState(Blink);
            _tree.ResetTree();
            _tree.LoadSelf();
            Assert.Equal(Wave, _tree.baseLayer.currentStateID);
            Assert.Equal(Blink, _tree.animationLayers[0].currentStateID);

            // The next update advances the loaded states by one frame, not by the level's whole time.
            Frames(0.05f);
            Assert.True(_tree.IsInState(Wave));
            // 0.05 means the loaded wave started at 0, as it was selected just before the reset.
            Assert.Equal(0.05f, _tree.baseLayer.currentState.currentLocalTime, 3);
        }

        [Fact]
        public void BindingQueuesClipsOfASequenceAndJumpsToTheEndOnInstantChanges()
        {
            var skeleton = Bind(out SkeletonData data);
            var wave = _tree.GetState(Wave);
            // Wave now plays the wave clip and then the idle clip.
            Host.SetField(wave, "_animations", new[] { 1, 0 });
            Assert.Equal(1, wave.GetAnimation()); // a sequence starts with its first clip
            _tree.SetState(Wave);
            Assert.Same(data.FindAnimation("wave"), Playing(skeleton, 0));
            // 13 frames end the 0.6 s wave clip, so the idle clip is playing.
            Frames(0.65f);
            Assert.Same(data.FindAnimation("idle"), Playing(skeleton, 0));

            // The state ends when its last clip ends, not the first one.
            Assert.True(_tree.IsInState(Wave));
            // 0.65 s plus 1 s passes the 0.6 s plus 1 s of clips, so the state finishes.
            Frames(1f);
            Assert.True(_tree.IsInState(Idle));

            // A transition with its own clip plays it before the state's clips.
            Host.SetField(_tree.GetState(Idle).GetTransitionByTarget(Wave), "_animation", 3);
            _tree.SetState(Wave);
            Assert.Same(data.FindAnimation("blink"), Playing(skeleton, 0));
            // 0.25 s passes the 0.2 s blink clip.
            Frames(0.25f);
            Assert.Same(data.FindAnimation("wave"), Playing(skeleton, 0));

            // The track time equals idle's 1 s length, so the clip shows at its end.
            _tree.SetState(Idle, instant: true);
            Assert.Equal(1f, skeleton.state.GetCurrent(0).TrackTime);
        }

        [Fact]
        public void AfterAnAnimatedTransitionTheStatesLoopStartsWithItsClip()
        {
            Bind(out _);
            var wave = _tree.GetState(Wave);
            Host.SetField(wave, "_audioLoop", 0);
            Host.SetField(_tree.GetState(Idle).GetTransitionByTarget(Wave), "_animation", 3);
            // Read once; the asserts below see this same object's EventID change, with -1 while
            // nothing loops.
            var loop = Host.GetField<AnimationTreeBindingBehaviour.AudioEvent>(_animator, "_audioLoop");
            _tree.SetState(Wave);
            // While the transition's blink clip plays, the loop waits; once its 0.2 s pass, ref 0
            // loops.
            Assert.Equal(-1, loop.EventID);
            Frames(0.25f);
            Assert.Equal(0, loop.EventID);

            // With its clip unmapped there is nothing to wait for: the sound and loop start at once.
            _tree.SetState(Idle);
            Assert.Equal(-1, loop.EventID);
            // Ref 9 has no mapped clip, so wave's sound ref 0 and its loop start with the state.
            Host.SetField(wave, "_animations", new[] { 9 });
            Host.SetField(wave, "_audio", 0);
            _tree.SetState(Wave);
            Assert.Equal(0, loop.EventID);
        }

        [Fact]
        public void MixMatchSkinCombinesItsPicksWithoutChangingThem()
        {
            var data = new SkeletonData();
            data.AddBone("root", null, 0, 0);
            // AddSlot returns the slot index that keys the cap skin's hat attachment.
            int hat = data.AddSlot("hat", "root", "hat");
            foreach (string n in new[] { "default", "plain", "coat", "satchel" })
                data.AddSkin(n);
            data.AddSkin("cap").SetAttachment(hat, "hat", new PointAttachment());
            var skin = ScriptableObject.CreateInstance<MixMatchSkin>();
            skin.Data = SkeletonDataAsset.CreateRuntimeInstance(data);
            // Each part gets a one-entry config list naming a skin.
            MixMatchSkin.SkinConfig[] Pick(string n) => new[] { new MixMatchSkin.SkinConfig { SkinName = n } };
            skin._Base = Pick("plain");
            skin._Body = Pick("coat");
            skin._Bag = Pick("satchel");
            skin._Hat = Pick("cap");
            skin.Init();

            var go = new GameObject("traveller");
            go.SetActive(false);
            var skeleton = go.AddComponent<SkeletonAnimationPP>();
            skeleton.skeletonDataAsset = skin.Data;
            go.SetActive(true);
            // The combined skin carries the cap's hat attachment.
            skeleton.Skeleton.SetSkin(skin.GetSkin(FacingDirection.None));
            Assert.NotNull(skeleton.Skeleton.GetAttachment("hat", "hat"));
            // Plain still has no hat, so combining did not add the cap's attachment to it.
            skeleton.Skeleton.SetSkin(data.FindSkin("plain"));
            Assert.Null(skeleton.Skeleton.GetAttachment("hat", "hat"));
        }

        [Fact]
        public void RefocusedAreaShowsEachLayersClipAtItsStatesTime()
        {
            var skeleton = Bind(out SkeletonData data);
            // Ten frames put both layers at 0.5 s.
            Frames(0.5f);
            _animator.AreaUnfocused(new AreaFocusData());
            _animator.AreaFocused(new AreaFocusData());
            _animator.AreaPostFocused(new AreaFocusData());
            // Blank does not loop, so after refocusing it resumes at its state's 0.5 s.
            Assert.Equal(0.5f, skeleton.state.GetCurrent(1).TrackTime, 3);
            Assert.Equal(0f, skeleton.state.GetCurrent(0).TrackTime); // a single looping clip restarts

            // With Random playback and one clip, post-focus alone still picks blank at the state's
            // time.
            Host.SetField(_tree.GetState(Blank), "_playback", AnimationPlaybackStyle.Random);
            _animator.AreaPostFocused(new AreaFocusData());
            Assert.Same(data.FindAnimation("blank"), skeleton.state.GetCurrent(1).Animation);
            Assert.Equal(0.5f, skeleton.state.GetCurrent(1).TrackTime, 3);
        }
    }
}
