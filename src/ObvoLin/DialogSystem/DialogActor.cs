using System;
using System.Collections.Generic;
using ObvoLin.Animation;
using ObvoLin.Audio;
using ObvoLin.Lipsync;
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// An actor that conversations name: its ID, whether it is the player, its subtitle settings,
    /// inventory, animation tree and face data. Scene actors (IDialogSpeaker) register on it; the
    /// one that can take focus with the highest priority speaks for it. ActorLookup initializes
    /// it.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/DialogActor")]
    public class DialogActor : ScriptableObject
    {
        [SerializeField]
        private int _actorID;
        [SerializeField]
        private bool _isPlayer;
        [SerializeField]
        [Tooltip("Show this actor's subtitles even where no scene binding says the actor is audible.")]
        private bool _alwaysDisplaySubtitle;
        [SerializeField]
        private int _subtitlePriority;
        /// <summary>
        /// Colours of this actor's subtitles; null uses the view's default.
        /// </summary>
        public SubtitleColorScheme SubtitleColorScheme;
        [SerializeField]
        private Inventory _inventory;
        [SerializeField]
        private AnimationTree _animationTree;
        [SerializeField]
        private LipsyncActorData _lipsyncActorData;

        [NonSerialized]
        private List<IDialogSpeaker> _speakers = new List<IDialogSpeaker>();
        [NonSerialized]
        private IDialogSpeaker _registeredActor;
        [NonSerialized]
        private DialogSpeakerPoint _speakerPoint;
        [NonSerialized]
        private bool _lipsyncActorSet;
        [NonSerialized]
        private AudioManagerInternal.DialogAudioReference _currentDialog;
        [NonSerialized]
        private LipsyncedAudio _currentDialogLipsync;

        private static readonly SubtitlePosition _noSubtitlePosition = new SubtitlePosition();

        public int actorID => _actorID;
        public bool isPlayer => _isPlayer;
        public bool alwaysDisplaySubtitle => _alwaysDisplaySubtitle;
        public int subtitlePriority => _subtitlePriority;
        public Inventory inventory => _inventory;
        public AnimationTree animationTree => _animationTree;
        public LipsyncActorData lipsyncActorData => _lipsyncActorData;

        /// <summary>
        /// The speaker in focus; null while no registered speaker can take focus.
        /// </summary>
        public IDialogSpeaker registeredActor => _registeredActor;

        /// <summary>
        /// True while one of its lines plays or lipsync drives its face.
        /// </summary>
        public bool isSpeaking => (_currentDialog != null && !_currentDialog.isFinished) || (_lipsyncActorData && _lipsyncActorData.lipsyncActive);

        public void Init()
        {
            if (_inventory)
                _inventory.Init();
            if (_animationTree)
                _animationTree.Initialize();
        }

        /// <summary>
        /// Back to the start: inventory (watched items stay), animation tree initial states, face
        /// at its initial mood with no look targets.
        /// </summary>
        public void ResetActor()
        {
            if (_inventory)
                _inventory.ResetInventory();
            if (_animationTree)
                _animationTree.ResetTree();
            if (_lipsyncActorData)
                _lipsyncActorData.ResetData();
        }

        public void Save(ref ActorSaveData d)
        {
            d.I = _actorID;
            if (_animationTree)
                _animationTree.Save(ref d);
            if (_inventory)
                d.V = _inventory.Save();
            if (_lipsyncActorData)
                d.L = _lipsyncActorData.Save();
        }

        /// <summary>
        /// Look targets that name other actors are restored in LoadPost, once every actor is
        /// loaded.
        /// </summary>
        public void Load(ref ActorSaveData d)
        {
            if (_inventory)
                _inventory.Load(ref d.V);
            if (_animationTree)
                _animationTree.Load(ref d);
            if (_lipsyncActorData)
                _lipsyncActorData.Load(ref d.L);
        }

        public void LoadPost(ref ActorSaveData d)
        {
            if (_lipsyncActorData)
                _lipsyncActorData.LoadPost(ref d.L);
        }

        #region Speakers
        public void Register(IDialogSpeaker s)
        {
            _speakers.Remove(s);
            _speakers.Add(s);
            RefreshSpeaker();
        }

        public void Unregister(IDialogSpeaker s)
        {
            _speakers.Remove(s);
            RefreshSpeaker();
        }

        /// <summary>
        /// A speaker's focus or activity changed, so the speaker in focus is chosen again.
        /// </summary>
        public void ActorActiveChanged(IDialogSpeaker s)
        {
            RefreshSpeaker();
        }

        /// <summary>
        /// Drops the face from the face data when it is the current one.
        /// </summary>
        public void UnregisterLipsyncActor(LipsyncBehaviour l)
        {
            if (_lipsyncActorData && _lipsyncActorData.currentActor == l)
                _lipsyncActorData.SetCurrentActor(null, false);
        }

        /// <summary>
        /// Of the speakers that can take focus, the first with the highest priority takes it. The
        /// new speaker's face becomes the face of the lipsync data; the first face set is told it
        /// is the initial one.
        /// </summary>
        private void RefreshSpeaker()
        {
            IDialogSpeaker best = null;
            for (int i = 0; i < _speakers.Count; i++)
            {
                if (_speakers[i].actorCanTakeFocus && (best == null || _speakers[i].focusPriority > best.focusPriority))
                    best = _speakers[i];
            }
            if (best == _registeredActor)
                return;

            if (_registeredActor != null)
                _registeredActor.OnLoseFocus();
            _registeredActor = best;
            _speakerPoint = null;
            if (best == null)
                return;

            _speakerPoint = best.gameObject.GetComponentInChildren<DialogSpeakerPoint>();
            best.OnTakeFocus();
            if (_lipsyncActorData)
            {
                _lipsyncActorData.SetCurrentActor(best.GetLipsyncActor(), !_lipsyncActorSet);
                _lipsyncActorSet = true;
            }
        }
        #endregion

        #region Conversations
        public void ConversationStarted(ConversationController c)
        {
            if (_registeredActor != null)
                _registeredActor.ConversationStarted(c);
        }

        public void ConversationFinished(ConversationController c)
        {
            if (_registeredActor != null)
                _registeredActor.ConversationFinished(c);
        }
        #endregion

        #region Dialog and lipsync
        /// <summary>
        /// Plays the line at the speaker's speaker point and, when the line has lipsync, drives the
        /// face with it from DoUpdate. Without a speaker point there is nowhere to place the sound,
        /// so the line plays 2D. Null when nothing was played.
        /// </summary>
        public AudioManagerInternal.DialogAudioReference PlayDialog(AudioManagerInternal.DialogPlayData data)
        {
            if (_speakerPoint == null)
                data.is2d = true;
            var reference = new AudioManagerInternal.DialogAudioReference();
            if (!AudioManagerInternal.PlayDialog(data, _speakerPoint, reference))
                return null;

            _currentDialog = reference;
            _currentDialogLipsync = _lipsyncActorData ? reference.playingReference.Lipsync : null;
            if (_currentDialogLipsync)
                StartLipsync(_currentDialogLipsync);
            return reference;
        }

        public void StartLipsync(LipsyncedAudio a)
        {
            _lipsyncActorData.OnStartLipsync(a);
        }

        public void SampleLipsync(LipsyncedAudio a, float t)
        {
            _lipsyncActorData.SampleLipsync(a, t, false);
        }

        public void SampleLastFrame(LipsyncedAudio a)
        {
            _lipsyncActorData.SampleLastFrame(a);
        }

        /// <summary>
        /// Called each frame by the speaker. Samples the lipsync of the playing line at its
        /// playback time, and its last frame once the line has finished; with no line, lets the
        /// face return to its timeout expression.
        /// </summary>
        public void DoUpdate()
        {
            if (_currentDialogLipsync)
            {
                if (_currentDialog.isFinished)
                {
                    SampleLastFrame(_currentDialogLipsync);
                    _currentDialogLipsync = null;
                }
                else
                {
                    SampleLipsync(_currentDialogLipsync, _currentDialog.GetPlaybackTime());
                }
            }
            else if (_lipsyncActorData)
            {
                _lipsyncActorData.SampleTimeout();
            }
        }
        #endregion

        #region Subtitles
        public bool ShouldDisplaySubtitle()
        {
            return _alwaysDisplaySubtitle || _registeredActor != null;
        }

        /// <summary>
        /// An invalid position (no anchor) while no speaker is in focus.
        /// </summary>
        public SubtitlePosition GetSubtitlePosition()
        {
            return _registeredActor != null ? _registeredActor.subtitlePosition : _noSubtitlePosition;
        }
        #endregion

        #region Look
        /// <summary>
        /// The world point others look at when they look at this actor.
        /// </summary>
        public Vector3 GetLookTargetPos()
        {
            return _lipsyncActorData.GetLookTarget();
        }

        public void LookPrimary(Vector3 p)
        {
            _lipsyncActorData.LookPrimary(p);
        }

        public void ResetLookPrimary()
        {
            _lipsyncActorData.ResetLookPrimary();
        }
        #endregion
    }
}
