/*
 * Exercises the game's audio and lipsync layers against a simulated FMOD Studio host and Spine
 * rig, with every test getting a freshly built audio manager from the constructor. StartAudio,
 * Line, Music, Area and Emitter build scene objects and assets whose fields Host.SetField writes
 * by name, then tests drive time with Host.Step and Host.Run and assert on playback state. The
 * lipsync half shares _face, _actor, _skeleton, _rig and _lipsync, which Traveller fills; those
 * tests must call Traveller before reading them. Track 10 of the skeleton carries the expression,
 * 11 the mouth and 12 the blink.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using MelvaTor;
using MelvaTor.Save;
using ObvoLin.Animation;
using ObvoLin.Audio;
using ObvoLin.DialogSystem;
using ObvoLin.Lipsync;
using ObvoLin.TimeManagement;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;
using AudioSettings = ObvoLin.Audio.AudioSettings;
using Lips = ObvoLin.Lipsync.LipsyncLookupTable.Lips;
using PlayData = ObvoLin.Audio.AudioManagerInternal.DialogPlayData;

namespace Game.Tests
{
    public class AudioTests : HostTest
    {
        /// <summary>
        /// Mood indexes: they match the order of the moods given to the preferences and of the
        /// expression definitions, so 0 plays "neutral" and 1 plays "happy".
        /// </summary>
        const int Neutral = 0, Happy = 1;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own audio
        /// manager and speaker type.
        /// </summary>
        readonly SpeakerType _speaker;

        public AudioTests()
        {
            _speaker = StartAudio();
        }

        /// <summary>
        /// The scene's audio manager: one spoken language, a 2D voice event that plays a programmer sound;
        /// returns the one speaker type, whose voice that is.
        /// </summary>
        internal static SpeakerType StartAudio()
        {
            // The voice event plays a programmer sound, so the recorded line named by a
            // DialogReference is what plays through it.
            var voice = new EventReference { Guid = StudioHost.RegisterEvent("event:/Dialog/Voice", 0, programmerSound: true) };
            var speaker = ScriptableObject.CreateInstance<SpeakerType>();
            Host.SetField(speaker, "_2dEventName", voice);
            var settings = ScriptableObject.CreateInstance<AudioSettings>();
            Host.SetField(settings, "_dialogLookup", ScriptableObject.CreateInstance<DialogLookup>());
            Host.SetField(settings, "_spokenLanguages", new List<SpokenLanguageSetting>
            {
                new SpokenLanguageSetting { LanguageName = "English", LanguageKey = "default", Bank = new AudioManagerInternal.BankData { BankName = "Dialog_EN" } }
            });
            var lookup = ScriptableObject.CreateInstance<SpeakerTypeLookup>();
            // The lookup holds only this speaker type, so it is the one that PlayData must name.
            Host.SetField(lookup, "m_lookup", new[] { speaker });
            var go = new GameObject("audio");
            // The object stays inactive while its fields are filled, because Unity holds back
            // Awake and OnEnable of an added component until activation; activating afterwards
            // lets the manager start with settings, lookup and music already set.
            go.SetActive(false);
            var manager = go.AddComponent<AudioManager>();
            manager.Settings = settings;
            manager.SpeakerTypeLookup = lookup;
            manager.Music = ScriptableObject.CreateInstance<MusicLookup>();
            go.SetActive(true);
            return speaker;
        }

        /// <summary>A recorded line: its sound in the language bank and its reference with the line's length.</summary>
        static DialogReference Line(string key, int lengthMs, LipsyncedAudio lipsync = null)
        {
            // The sound is registered under the same key the reference names in FMODName, so the
            // language bank can resolve it.
            StudioHost.RegisterSound(key, lengthMs);
            var line = ScriptableObject.CreateInstance<DialogReference>();
            line.FMODName = key;
            line.Lipsync = lipsync;
            // The length is stored in seconds: 1500 ms becomes 1.5f.
            Host.SetField(line, "DialogLength", lengthMs / 1000f);
            line.SetLanguage("English");
            return line;
        }

        static MusicReference Music(string path)
        {
            var music = ScriptableObject.CreateInstance<MusicReference>();
            // Music events are registered as 60-second loops, so they keep playing for the whole
            // of any test.
            Host.SetField(music, "_audioEvent", new EventReference { Guid = StudioHost.RegisterEvent(path, 60000, loop: true) });
            return music;
        }

        static AudioArea Area(string name, Vector2 at, MusicReference music)
        {
            // Like the manager, the area is configured while inactive and only then activated.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = at;
            var shape = go.AddComponent<PolygonCollider2D>();
            // A 2 by 2 square centred on the area's position; a point at (-10, 0) or (10, 0) lies
            // outside, and the origin inside, an area placed at zero.
            shape.points = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
            var area = go.AddComponent<AudioArea>();
            Host.SetField(area, "m_collider", shape);
            // Entering sets this area's music and leaving stops the same music.
            area.Actions = new[] { new AudioArea.ActionObj { Action = AudioArea.AudioAction.SetMusic, Music = music } };
            area.ActionsExit = new[] { new AudioArea.ActionObj { Action = AudioArea.AudioAction.StopMusic, Music = music } };
            go.SetActive(true);
            return area;
        }

        static AudioEmitter Emitter(Transform parent, EventReference sound, AudioEmitter.MyEmitterGameEvent play, AudioEmitter.MyEmitterGameEvent stop)
        {
            var go = new GameObject("emitter");
            // Activation happens after the play and stop masks are set, so ObjectEnable and
            // ObjectStart already see them.
            go.SetActive(false);
            go.transform.SetParent(parent);
            var emitter = go.AddComponent<AudioEmitter>();
            Host.SetField(emitter, "_event", sound);
            emitter.PlayEvent = play;
            emitter.StopEvent = stop;
            go.SetActive(true);
            return emitter;
        }

        [Fact]
        public void VoiceLinePlaysThroughItsActorAndEndsAfterItsSound()
        {
            var actor = ScriptableObject.CreateInstance<DialogActor>();
            // A 1.5-second line spoken by a fresh actor with no lipsync data.
            var playing = actor.PlayDialog(new PlayData { Reference = Line("greeting", 1500), SpeakerType = _speaker, Volume = 1 });

            Host.Run(1f, 0.05f);
            Assert.True(actor.isSpeaking);
            // After 1 s of 0.05 s steps the playback time must lie between 0.9 and 1 s, allowing
            // for one step of lag.
            Assert.InRange(playing.GetPlaybackTime(), 0.9f, 1f);
            // 1.0 + 0.7 = 1.7 s, past the 1.5 s length, so the line has ended and the actor is no
            // longer speaking.
            Host.Run(0.7f, 0.05f);
            Assert.True(playing.isFinished);
            Assert.False(actor.isSpeaking);
        }

        [Fact]
        public void VoiceLineStartsAtItsOffsetCanBeMutedAndStopped()
        {
            var actor = ScriptableObject.CreateInstance<DialogActor>();
            // Play data without a Reference yields no playing line and leaves the actor silent.
            Assert.Null(actor.PlayDialog(new PlayData { SpeakerType = _speaker, Volume = 1 }));
            Assert.False(actor.isSpeaking);

            var playing = actor.PlayDialog(new PlayData { Reference = Line("farewell", 3000), SpeakerType = _speaker, Volume = 0.8f, StartTime = 2f });
            Host.Run(0.5f, 0.05f);
            // Playback starts at the 2 s offset, so after 0.5 s it reads 2.4 to 2.5 s.
            Assert.InRange(playing.GetPlaybackTime(), 2.4f, 2.5f);

            playing.Mute(true);
            // Muting twice must not record the muted volume as the one to return to; unmuting
            // still restores 0.8.
            playing.Mute(true);
            playing.instance.getVolume(out float muted);
            playing.Mute(false);
            playing.instance.getVolume(out float restored);
            Assert.Equal(0f, muted);
            Assert.Equal(0.8f, restored);

            playing.StopDialog();
            // Stopping is only seen as finished once a step has run.
            Host.Run(0.1f, 0.05f);
            Assert.True(playing.isFinished);
            Assert.False(actor.isSpeaking);
        }

        [Fact]
        public void EnteringAnAudioAreaStartsItsMusicAndLeavingStopsIt()
        {
            var camera = new GameObject("camera").transform;
            // The camera starts outside the area; the finder only sees areas on layer 0, the layer
            // a new GameObject starts on.
            camera.position = new Vector3(-10, 0, 0);
            var go = new GameObject("finder");
            go.SetActive(false);
            var finder = go.AddComponent<AudioAreaFinder>();
            Host.SetField(finder, "_cameraTransform", camera);
            Host.SetField(finder, "_dataMask", (LayerMask)1);
            go.SetActive(true);
            var forest = Music("event:/Music/Forest");
            Area("forest", Vector2.zero, forest);

            Host.Step(0.05f);
            Assert.False(forest.IsPlaying());
            camera.position = Vector3.zero;
            Host.Step(0.05f);
            // Moving the camera to the origin puts it inside the forest square, and one step is
            // enough to start the music.
            Assert.True(forest.IsPlaying());
            camera.position = new Vector3(10, 0, 0);
            Host.Step(0.05f);
            // At x = 10 the camera has left the square, so the exit action stops the music.
            Assert.False(forest.IsPlaying());
        }

        [Fact]
        public void MusicManagerKeepsOneTrackAndAreasEnterOnce()
        {
            var forest = Music("event:/Music/Forest");
            var cave = Music("event:/Music/Cave");
            var area = Area("forest", Vector2.zero, forest);
            area.OnEnterZone();
            Host.Step(0.05f);
            // Reading the play position before a second enter lets the test tell a restart
            // (position back near zero) from continued play.
            int position = forest.GetPlayPosition();
            Host.Step(0.05f);
            area.OnEnterZone(); // already inside: the music is not restarted
            Host.Step(0.05f);
            Assert.True(forest.GetPlayPosition() > position);

            // The cave sits at x = 5, outside the forest square; entering it switches the one
            // playing track from forest to cave.
            Area("cave", new Vector2(5, 0), cave).OnEnterZone();
            Host.Step(0.05f);
            Assert.True(cave.IsPlaying());
            Assert.False(forest.IsPlaying());
        }

        [Fact]
        public void MusicMissingFromTheBanksIsNotPlayed()
        {
            var missing = ScriptableObject.CreateInstance<MusicReference>();
            // A GUID never registered with the host, so the banks hold no such event.
            Host.SetField(missing, "_audioEvent", new EventReference { Guid = new FMOD.GUID { Data1 = 7 } });

            Area("silent", Vector2.zero, missing).OnEnterZone();
            Host.Step(0.05f);

            Assert.False(missing.IsPlaying());
            // PlayMusic reports the failure by returning false.
            Assert.False(missing.PlayMusic());
        }

        [Fact]
        public void MusicKeepsItsLayerOverrideThroughARestartAndASave()
        {
            var music = Music("event:/Music/Forest");
            music.HasLayers = true;
            // The array index and LayerID differ on purpose: index 1 holds "tense" with LayerID 2
            // and a target of 5.
            Host.SetField(music, "_layers", new[]
            {
                new MusicReference.LayerData { LayerID = 1, Name = "calm", TargetValue = 0 },
                new MusicReference.LayerData { LayerID = 2, Name = "tense", TargetValue = 5 },
            });
            music.PlayMusic();
            music.OverrideLayer(true, 1);
            // The override is kept in the save data as LO.
            Assert.Equal(1, music.Save().LO);

            music.PlayMusic();
            Host.GetField<EventInstance>(music, "_musicInstance").getParameterByName("Music_Layer", out float layer);
            // After a replay the parameter is 5, the TargetValue at array index 1, not 0 from the
            // entry whose LayerID is 1, so the override is read as an index into the layers.
            Assert.Equal(5f, layer);
        }

        [Fact]
        public void ReplayedSoundsReleaseTheirOldInstance()
        {
            var music = Music("event:/Music/Forest");
            var wind = ScriptableObject.CreateInstance<AudioReference>();
            Host.SetField(wind, "_audioEvent", new EventReference { Guid = StudioHost.RegisterEvent("event:/Ambience/Wind", 60000, loop: true) });
            var cave = ScriptableObject.CreateInstance<SnapshotReference>();
            Host.SetField(cave, "_audioEvent", new EventReference { Guid = StudioHost.RegisterEvent("snapshot:/Cave", 0) });
            music.PlayMusic();
            wind.Play();
            cave.PlaySnapshot();
            // Handles of the first instances, read from each reference's private instance field.
            var old = new[] { Host.GetField<EventInstance>(music, "_musicInstance"), Host.GetField<EventInstance>(wind, "audioInstance"), Host.GetField<EventInstance>(cave, "snapshotInstance") };

            music.PlayMusic();
            wind.Play();
            cave.PlaySnapshot();
            Host.Step(0.05f);
            // One step after the second play, each of the three first instances has been released
            // and reports invalid.
            Assert.All(old, i => Assert.False(i.isValid()));
        }

        [Fact]
        public void EmitterPlaysAndStopsOnItsFlaggedEvents()
        {
            var sound = new EventReference { Guid = StudioHost.RegisterEvent("event:/Ambience/Birds", 10000, loop: true) };
            var area = Area("forest", Vector2.zero, Music("event:/Music/Forest"));
            var birds = Emitter(area.transform, sound, AudioEmitter.MyEmitterGameEvent.AudioAreaEntered, AudioEmitter.MyEmitterGameEvent.AudioAreaExited);
            // Plays only on ObjectDestroy and has an empty stop mask, so area events leave it
            // silent.
            var other = Emitter(area.transform, sound, AudioEmitter.MyEmitterGameEvent.ObjectDestroy, 0);
            Host.Step(0.05f);
            Assert.False(birds.IsPlaying());

            area.OnEnterZone();
            Host.Step(0.05f);
            Assert.True(birds.IsPlaying());
            Assert.False(other.IsPlaying());
            area.OnZoneExited();
            Host.Step(0.05f);
            // AudioAreaExited is in birds' stop mask, so leaving the area stops it.
            Assert.False(birds.IsPlaying());

            // TriggerOnce blocks a replay but not a stop; an event in both masks starts, then stops.
            var once = Emitter(null, sound, AudioEmitter.MyEmitterGameEvent.ObjectStart, AudioEmitter.MyEmitterGameEvent.ObjectDisable);
            once.TriggerOnce = true;
            Host.Step(0.05f);
            Assert.True(once.IsPlaying());
            once.gameObject.SetActive(false);
            once.gameObject.SetActive(true);
            // After the disable stopped it, neither the re-enable nor a direct Play starts it
            // again, since it has already played once.
            once.Play(0f);
            Host.Step(0.05f);
            Assert.False(once.IsPlaying());
            var both = Emitter(null, sound, AudioEmitter.MyEmitterGameEvent.ObjectEnable, AudioEmitter.MyEmitterGameEvent.ObjectEnable);
            Host.Step(0.05f);
            // ObjectEnable is in both masks; the event starts the sound and then stops it, so
            // nothing is playing.
            Assert.False(both.IsPlaying());

            // A collision tag lets only colliders with that tag play or stop the event.
            var gate = Emitter(null, sound, AudioEmitter.MyEmitterGameEvent.CollisionEnter2D, AudioEmitter.MyEmitterGameEvent.CollisionExit2D);
            gate.CollisionTag = "Player";
            var deer = new GameObject("deer").AddComponent<BoxCollider2D>();
            var player = new GameObject("player").AddComponent<BoxCollider2D>();
            player.gameObject.tag = "Player";
            gate.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(deer));
            Host.Step(0.05f);
            // The deer collider is untagged, so its collision does not play the sound.
            Assert.False(gate.IsPlaying());
            gate.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(player));
            Host.Step(0.05f);
            Assert.True(gate.IsPlaying());
            gate.gameObject.SendMessage("OnCollisionExit2D", new Collision2D(deer));
            Host.Step(0.05f);
            // An exit by the untagged deer does not stop the sound that the player started.
            Assert.True(gate.IsPlaying());
        }

        // ---- Lipsync ----

        LipsyncActorData _face;
        /// <summary>
        /// The actor whose lines the traveller's face speaks; Traveller ties it to _face and to the
        /// GameActor.
        /// </summary>
        DialogActor _actor;
        SkeletonAnimationPP _skeleton;
        SkeletonData _rig;
        /// <summary>
        /// Also read by tests that switch blinking on or detach the DialogActor after Traveller has
        /// run.
        /// </summary>
        LipsyncActor _lipsync;

        /// <summary>
        /// A traveller whose face (LipsyncActor on a Spine rig with mouths A, O, M, moods neutral
        /// and happy, and a pupil that the constraint "eyes" moves to its look bone) speaks for its
        /// DialogActor once its area is focused.
        /// </summary>
        void Traveller()
        {
            var prefs = ScriptableObject.CreateInstance<LipsyncPreferences>();
            Host.SetField(prefs, "_moods", new[] { new LipsyncPreferences.Mood { Name = "neutral" }, new LipsyncPreferences.Mood { Name = "happy" } });
            _rig = new SkeletonData();
            _rig.AddBone("root", null, 0, 0);
            // The eye and the look bone both sit 1.5 above the root, so a look target at y = 1.5
            // is level with the eye.
            _rig.AddBone("eye", "root", 0, 1.5f);
            _rig.AddBone("look", "root", 0, 1.5f);
            _rig.AddBone("pupil", "eye", 0, 0);
            int eyeCenter = _rig.AddSlot("eye_center", "eye", "eye_center");
            _rig.AddSkin("default").SetAttachment(eyeCenter, "eye_center", new PointAttachment());
            // The "eyes" constraint moves the pupil bone toward the look bone; the pupil
            // controller names it and the eye_center point.
            _rig.AddTransformConstraint("eyes", "look", 0, "pupil");
            foreach (string n in new[] { "mouth_A", "mouth_O", "mouth_M", "neutral", "happy", "blink" })
                _rig.AddAnimation(n, 1f);
            var asset = SkeletonDataAsset.CreateRuntimeInstance(_rig);
            var target = ScriptableObject.CreateInstance<LipsyncTarget>();
            Host.SetField(target, "_skeletonData", asset);
            target.PupilControllers = new[] { new LipsyncTarget.PupilController { Controller = "eyes", EyeCenter = "eye_center" } };
            var mouths = new LipsyncCollection();
            // Only A, O and M have mouth animations, matching the lips used in Timeline.
            foreach (var (lip, anim) in new[] { (Lips.A, "mouth_A"), (Lips.O, "mouth_O"), (Lips.M, "mouth_M") })
                mouths.Lips.Add(new LipsyncCollection.MouthAnimationDef { Lip = lip, AnimationName = anim });
            Host.SetField(target, "_mouths", new List<LipsyncCollection> { mouths });
            Host.SetField(target, "_expressions", new List<LipsyncTarget.ExpressionDefinition>
            {
                new LipsyncTarget.ExpressionDefinition { Mood = Neutral, AnimationName = "neutral", BlinkName = "blink" },
                new LipsyncTarget.ExpressionDefinition { Mood = Happy, AnimationName = "happy", BlinkName = "blink" },
            });
            _face = ScriptableObject.CreateInstance<LipsyncActorData>();
            _actor = ScriptableObject.CreateInstance<DialogActor>();
            Host.SetField(_actor, "_lipsyncActorData", _face);

            var go = new GameObject("traveller");
            go.SetActive(false);
            _skeleton = go.AddComponent<SkeletonAnimationPP>();
            _skeleton.skeletonDataAsset = asset;
            var lipsync = _lipsync = go.AddComponent<LipsyncActor>();
            Host.SetField(lipsync, "m_skeleton", _skeleton);
            Host.SetField(lipsync, "_target", target);
            Host.SetField(lipsync, "_actor", _face);
            Host.SetField(lipsync, "_dialogActor", _actor);
            // Starts true so the GameActor counts as enabled.
            var enabled = new ResettableBool();
            Host.SetField(enabled, "_initValue", true);
            var gameActor = go.AddComponent<GameActor>();
            Host.SetField(gameActor, "_enabled", enabled);
            Host.SetField(gameActor, "m_actorRef", _actor);
            Host.SetField(gameActor, "m_primaryLipsyncActor", lipsync);
            go.SetActive(true);
            // One step runs the components' first update before the area focus call that makes the
            // traveller speak for its DialogActor.
            Host.Step(0.05f);
            ((IRequireFocus)gameActor).AreaFocused(new AreaFocusData());
        }

        /// <summary>Lips A from frame 0, O from frame 15 and M from frame 30 (30 fps); happy from frame 0.</summary>
        static LipsyncedAudio Timeline()
        {
            var a = ScriptableObject.CreateInstance<LipsyncedAudio>();
            // At 30 fps, frame 15 is 0.5 s and frame 30 is 1.0 s into the line.
            Host.SetField(a, "LipList", new List<TimeStampLips>
            {
                new TimeStampLips { Frame = 0, LipID = (byte)Lips.A },
                new TimeStampLips { Frame = 15, LipID = (byte)Lips.O },
                new TimeStampLips { Frame = 30, LipID = (byte)Lips.M },
            });
            Host.SetField(a, "ExpressionList", new List<TimeStampExpression> { new TimeStampExpression { Frame = 0, ExpressionID = Happy } });
            return a;
        }

        Spine.Animation Track(int track)
        {
            // Null when nothing plays on that track.
            return _skeleton.state.GetCurrent(track)?.Animation;
        }

        [Fact]
        public void SpokenLineDrivesTheSpeakersLipsAndExpression()
        {
            Traveller();
            // Before any line the mouth rests on M.
            Assert.Same(_rig.FindAnimation("mouth_M"), Track(11));
            _actor.PlayDialog(new PlayData { Reference = Line("hello", 1200, Timeline()), SpeakerType = _speaker, Volume = 1 });

            Host.Run(0.3f, 0.05f);
            Assert.True(_face.lipsyncActive);
            Assert.Equal((byte)Lips.A, _face.currentLipID);
            // At 0.3 s (frame 9) only the A entry has been reached.
            Assert.Same(_rig.FindAnimation("mouth_A"), Track(11));
            Assert.Same(_rig.FindAnimation("happy"), Track(10));
            Host.Run(0.4f, 0.05f);
            // At 0.7 s (frame 21) the O entry from frame 15 is current.
            Assert.Same(_rig.FindAnimation("mouth_O"), Track(11));

            Host.Run(0.7f, 0.05f);
            Assert.False(_face.lipsyncActive);
            Assert.False(_actor.isSpeaking);
            // At 1.4 s the 1.2 s line has ended; the mouth is back on M, and the happy expression
            // set during the line is kept.
            Assert.Same(_rig.FindAnimation("mouth_M"), Track(11));
            Assert.Equal(Happy, _face.currentExpressionID);
        }

        [Fact]
        public void FaceReturnsToItsTimeoutExpressionAfterTheLinesDelay()
        {
            Traveller();
            var timeline = Timeline();
            timeline.GoToExpression = true;
            timeline.Expression = Neutral;
            timeline.Delay = 0.5f;
            _actor.PlayDialog(new PlayData { Reference = Line("hello", 1200, timeline), SpeakerType = _speaker, Volume = 1 });
            // At 1.4 s the 1.2 s line has ended but its 0.5 s delay has not, so the face still
            // shows happy.
            Host.Run(1.4f, 0.05f);
            Assert.Same(_rig.FindAnimation("happy"), Track(10));
            Host.Run(0.3f, 0.05f);
            // At 1.7 s the end plus the delay is only just reached; the expression is still happy.
            Assert.Equal(Happy, _face.currentExpressionID);
            Host.Run(0.3f, 0.05f);
            // By 2.0 s the delay has passed and the face turns to the timeout expression, neutral.
            Assert.Equal(Neutral, _face.currentExpressionID);
            Assert.Same(_rig.FindAnimation("neutral"), Track(10));
        }

        [Fact]
        public void TimelineSamplesSeekBlendPupilsAndBlinkOnMood255()
        {
            Traveller();
            var a = Timeline();
            Host.SetField(a, "ExpressionList", new List<TimeStampExpression>
            {
                new TimeStampExpression { Frame = 0, ExpressionID = Happy, PupilSize = 0.5f },
                new TimeStampExpression { Frame = 30, ExpressionID = Neutral, PupilSize = 1f, SetInstant = false, Length = 30 },
                new TimeStampExpression { Frame = 70, ExpressionID = 255 },
            });
            a.SetLanguage("English");
            Host.SetField(_lipsync, "_doBlink", true);
            _actor.StartLipsync(a);
            // 0.9 s is frame 27, between the O entry at 15 and the M entry at 30.
            _actor.SampleLipsync(a, 0.9f);
            Assert.Equal((byte)Lips.O, _face.currentLipID);
            // Seeking back to 0.1 s (frame 3) must give A again, so sampling does not only move
            // forward.
            _actor.SampleLipsync(a, 0.1f);
            Assert.Equal((byte)Lips.A, _face.currentLipID);

            _actor.SampleLipsync(a, 1f);
            _actor.SampleLipsync(a, 1.5f);
            // 1.5 s is frame 45, halfway through the 30-frame blend from frame 30: 0.5 + (1 − 0.5)
            // × 0.5 = 0.75.
            Assert.Equal(0.75f, _face.pupilSize, 3);
            Assert.Equal(Neutral, _face.currentExpressionID);

            // 2.4 s is frame 72, past the mood-255 entry at frame 70.
            _actor.SampleLipsync(a, 2.4f);
            Assert.Equal(Neutral, _face.currentExpressionID);
            Assert.Same(_rig.FindAnimation("blink"), Track(12));
        }

        [Fact]
        public void NoLipShapeIsSampledBeforeTheFirstLipEntry()
        {
            var face = ScriptableObject.CreateInstance<LipsyncActorData>();
            var a = ScriptableObject.CreateInstance<LipsyncedAudio>();
            Host.SetField(a, "LipList", new List<TimeStampLips> { new TimeStampLips { Frame = 15, LipID = (byte)Lips.O } });
            a.SetLanguage("English");
            // The lip a fresh face holds before any sampling.
            byte rest = face.currentLipID;

            // 0.2 s is frame 6, before the only entry at frame 15, so the lip stays as it was.
            face.SampleLips(a, 0.2f, true);
            Assert.Equal(rest, face.currentLipID);
            // 0.6 s is frame 18, past frame 15, so O is sampled.
            face.SampleLips(a, 0.6f, false);
            Assert.Equal((byte)Lips.O, face.currentLipID);
        }

        [Fact]
        public void LookingAtAnActorEndsASecondaryDartsLocalDirection()
        {
            var face = ScriptableObject.CreateInstance<LipsyncActorData>();
            face.LookDartSecondary(Vector2.left, false);
            face.LookSecondary(ScriptableObject.CreateInstance<DialogActor>());
            Assert.False(face.secondaryTarget.localPosition);
        }

        [Fact]
        public void AFaceWithoutDialogActorBlinksOnItsTimer()
        {
            Traveller();
            // Without a DialogActor the face blinks on its own timer.
            Host.SetField(_lipsync, "_dialogActor", null);
            Host.SetField(_lipsync, "_doBlink", true);
            TimeManager.currentUpdateMode = UpdateMode.MainLoop;
            // The first blink comes 2 to 4 seconds in, on the level clock that the game advances.
            for (float t = 0; Track(12) != _rig.FindAnimation("blink"); t += 0.05f)
            {
                Assert.True(t < 4.1f, "no blink");
                Host.Step(0.05f);
                TimeManager.UpdateShaderTime();
            }
        }

        [Fact]
        public void EyesFollowTheLookTargetOnARebuiltSkeleton()
        {
            Traveller();
            // The look point is level with the eye, at x = 5.
            _face.LookPrimary(new Vector3(5, 1.5f, 0));
            Host.Step(0.05f);
            // The look target sets the "eyes" constraint's X mix to 1.
            Assert.Equal(1f, _skeleton.skeleton.FindTransformConstraint("eyes").MixX);

            // A skin or data reload builds a new skeleton.
            _skeleton.Initialize(true);
            Host.Step(0.05f);
            // The mix is applied again on the new skeleton, not only on the one that existed when
            // the look target was set.
            Assert.Equal(1f, _skeleton.skeleton.FindTransformConstraint("eyes").MixX);
        }

        [Fact]
        public void AnInstantStopOfVomitingStopsTheParticleSystem()
        {
            Traveller();
            // The vomit behaviour shares the face data and is wired into the GameActor, reached
            // here through IDialogSpeaker.
            var vomit = _lipsync.gameObject.AddComponent<VomitBehaviour>();
            var particles = new GameObject("vomit").AddComponent<ParticleSystem>();
            Host.SetField(vomit, "_vomit", particles);
            Host.SetField(vomit, "_data", _face);
            var speaker = (IDialogSpeaker)_lipsync.GetComponent<GameActor>();
            Host.SetField(speaker, "_vomitBehaviour", vomit);
            speaker.StartVomit(false, true);
            // Starting sets the particle system emitting at once.
            Assert.True(particles.isEmitting);
            speaker.EndVomit(true, true);
            Assert.False(vomit.isVomiting);
            // The instant end clears the vomiting state and stops emission in the same call, with
            // no step in between.
            Assert.False(particles.isEmitting);
        }

        [Fact]
        public void FaceIsSavedAndRestoredWithItsActor()
        {
            Traveller();
            var a = Timeline();
            a.SetLanguage("English");
            _actor.StartLipsync(a);
            // 0.6 s is frame 18: lip O and the happy expression set at frame 0.
            _actor.SampleLipsync(a, 0.6f);
            var saved = new ActorSaveData();
            _actor.Save(ref saved);
            // Sampling 1.1 s (frame 33) moves the lip to M after the save, so the restored O can
            // only have come from the saved data.
            _actor.SampleLipsync(a, 1.1f);

            _actor.ResetActor();
            // Resetting returns the face to neutral.
            Assert.Equal(Neutral, _face.currentExpressionID);
            _actor.Load(ref saved);
            // Load and then LoadPost together restore the expression and lip and put their
            // animations back on tracks 10 and 11.
            _actor.LoadPost(ref saved);
            Assert.Equal(Happy, _face.currentExpressionID);
            Assert.Equal((byte)Lips.O, _face.currentLipID);
            Assert.Same(_rig.FindAnimation("happy"), Track(10));
            Assert.Same(_rig.FindAnimation("mouth_O"), Track(11));
        }
    }
}
