/*
 * Holds one actor's runtime lipsync state in a ScriptableObject and forwards each change to the
 * LipsyncBehaviour given to SetCurrentActor. Playback runs OnStartLipsync, then SampleLipsync for
 * each time t; each sampler asks the audio whether its track reached a new frame past the stored
 * index, then applies lips, expression, pupil, eye dart or gesture. SampleLastFrame applies the
 * final frames and arms a timeout that SampleTimeout fires after the hold time. Three LookData
 * slots hold gaze targets. Save, then Load followed by LoadPost, carry expression, lips, blink
 * blocking and gaze through LipsyncSaveData.
 */
using System;
using UnityEngine;
using ObvoLin.DialogSystem;

namespace ObvoLin.Lipsync
{
    [CreateAssetMenu(menuName ="ObvoLin/Lipsync/LipsyncActorData")]
    public class LipsyncActorData : ScriptableObject
    {
        /// <summary>
        /// NonSerialized keeps this runtime state out of the asset, so the slots start from these
        /// initializers rather than saved values; the dart slot is the only one built with true.
        /// </summary>
        [NonSerialized] LookData _primaryTarget = new LookData(false);
        [NonSerialized] LookData _secondaryTarget = new LookData(false);
        [NonSerialized] LookData _dartTarget = new LookData(true);

        public bool DebugLog;
        [NonSerialized] bool _lipsyncActive = false;
        public LookData primaryTarget {get {return _primaryTarget;}}
        public LookData secondaryTarget {get {return _secondaryTarget;}}
        public LookData dartTarget {get {return _dartTarget;}}

        public bool lipsyncActive { get{return _lipsyncActive;} set{ _lipsyncActive = value; } }
        [NonSerialized] float _lastLipsyncTimestamp = 0;
        public float lastLipsyncTimestamp { get{return _lastLipsyncTimestamp;} set{ _lastLipsyncTimestamp = value; } }
        [NonSerialized] TimeStampExpression _currentExpressionFrame;
        public TimeStampExpression currentExpressionFrame { get{return _currentExpressionFrame;} set{ _currentExpressionFrame = value; } }
        [NonSerialized] TimeStampEyeDart _currentEyeDartFrame;
        public TimeStampEyeDart currentEyeDartFrame { get{return _currentEyeDartFrame;} set{ _currentEyeDartFrame = value; } }
        [NonSerialized] float _pupilSize = 0.5f;
        [NonSerialized] float _cachedPupilSize;
        public float pupilSize {get {return _pupilSize;}}

        /// <summary>
        /// Index of the last applied frame in each track, or -1 before any; the samplers hand it to
        /// the audio's ShouldUpdate call, which writes back the new index through its out
        /// parameter.
        /// </summary>
        [NonSerialized] int _currentIndexLips = -1;
        [NonSerialized] int _currentIndexExpression = -1;
        [NonSerialized] int _currentIndexGestures = -1;
        [NonSerialized] int _currentIndexEyes = -1;

        /// <summary>
        /// Seconds after the lipsync end timestamp before SampleTimeout applies the timeout
        /// expression; set from the audio's Delay in SampleLastFrame.
        /// </summary>
        [NonSerialized] float _holdExpressionTime = -1;
        [NonSerialized] public float HoldDartTime = -1;
        /// <summary>
        /// True means no timeout is pending, so SampleTimeout does nothing; only SampleLastFrame
        /// clears it, and only when the audio's GoToExpression is set.
        /// </summary>
        [NonSerialized] private bool _expressionTimedOut = true;
        [NonSerialized] private int _timeoutExpression = 0;
        [NonSerialized] private bool _timeoutBlockBlinking = false;
        [NonSerialized] private int _timeoutMouth = 0;
        [NonSerialized] private float _timeoutExpressionMix = 0;

        /// <summary>
        /// Used as HoldDartTime when the finished audio gives a negative HoldDartTime.
        /// </summary>
        [SerializeField] float _defaultEyeDartTimeout = 1;

        [NonSerialized] byte _currentLipID = (byte)LipsyncLookupTable.Lips.M;
        public byte currentLipID {get {return _currentLipID;}}
        [NonSerialized] int _currentExpressionID = 0;
        public int currentExpressionID {get {return _currentExpressionID;}}

        [MoodDefinition]
        public int InitMood;

        [NonSerialized] bool _blinkBlocked = false;
        public bool blinkBlocked {get {return _blinkBlocked;}}

        [NonSerialized] int _currentLipSet = 0;
        public int currentLipSet {get {return _currentLipSet;}}

        [NonSerialized] LipsyncBehaviour _currentActor;
        public LipsyncBehaviour currentActor {get {return _currentActor;}}

        /// <summary>
        /// Switches which behaviour receives updates; a null actor is stored without a callback,
        /// and the setters that check _currentActor then only update stored state.
        /// </summary>
        public void SetCurrentActor(LipsyncBehaviour b, bool isInit)
        {
            if(DebugLog)
                Debug.Log(b ? b.name : "none", b);
            _currentActor = b;
            if(_currentActor)
                _currentActor.OnActorSet(isInit);
        }

        /// <summary>
        /// Resets all four track indices to -1 so the first SampleLipsync searches each track with
        /// no previous frame, drops cached frames, and sets _expressionTimedOut so a timeout left
        /// armed by a previous clip cannot fire during this one.
        /// </summary>
        public void OnStartLipsync(LipsyncedAudio a)
        {
            if(DebugLog)
                Debug.Log("Start lipsync: " + a.name);
            a.OnStartLipsync(-1);

            _currentIndexLips = -1;
            _currentIndexExpression = -1;
            _currentIndexGestures = -1;
            _currentIndexEyes = -1;

            _currentExpressionFrame = null;
            _currentEyeDartFrame = null;

            _expressionTimedOut = true;
            _lipsyncActive = true;
        }

        public void ResetLookTargets()
        {
            // Chained assignments clear validity and direction on all three slots; only the dart
            // slot's IsForced flag is reset.
            dartTarget.IsValid = secondaryTarget.IsValid = primaryTarget.IsValid = false;
            dartTarget.Direction = secondaryTarget.Direction = primaryTarget.Direction = Vector2.zero;
            dartTarget.IsForced = false;
        }

        /// <summary>
        /// Same index and frame reset as OnStartLipsync plus the stored lip set, lip ID, expression
        /// ID and blink block, without calling the actor or touching _lipsyncActive.
        /// </summary>
        public void ResetPreview(bool resetRig)
        {
            _currentIndexLips = -1;
            _currentIndexExpression = -1;
            _currentIndexGestures = -1;
            _currentIndexEyes = -1;

            _currentExpressionFrame = null;
            _currentEyeDartFrame = null;

            _expressionTimedOut = true;

            _currentLipSet = 0;
            _currentLipID = 0;
            _currentExpressionID = 0;
            _blinkBlocked = false;

            ResetLookTargets();
        }

        /// <summary>
        /// Lips are sampled before the expression because a new expression frame with a different
        /// mouth set re-applies _currentLipID, which must already hold this time's lip. With
        /// instant true each sampler passes -1 instead of its stored index, so the frame is looked
        /// up without relying on the previous sample.
        /// </summary>
        public void SampleLipsync(LipsyncedAudio a, float t, bool instant)
        {
            SampleLips(a,t, instant);
            SampleExpression(a,t,instant);
            SampleEyeDart(a,t, instant);
            SampleGestures(a,t,instant);
        }

        /// <summary>
        /// Called when the clip ends: records Time.time for SampleTimeout, applies the last lip,
        /// expression, pupil and eye dart frames from non-empty tracks, then prepares the timeout
        /// from the audio's settings.
        /// </summary>
        public void SampleLastFrame(LipsyncedAudio a)
        {
            _lipsyncActive = false;
            _lastLipsyncTimestamp = Time.time;
            if(a.lipList.Count>0)
            {
                SetLips(a.GetLastLipsByte());
            }
            if(a.expressionList.Count>0)
            {
                _currentExpressionFrame = a.GetLastExpression();
                SetExpression(_currentExpressionFrame.ExpressionID, _currentExpressionFrame.MixDuration, _currentExpressionFrame.BlockBlinking);
                SetPupil(_currentExpressionFrame.PupilSize);
            }
            if(a.eyeDartList.Count>0)
            {
                _currentEyeDartFrame = a.GetLastEyeDart();
                if(_currentEyeDartFrame.StopLook)
                {
                    // A stop-look frame has its own Direction zeroed and turns the dart off.
                    _currentEyeDartFrame.Direction = Vector2.zero;
                    dartTarget.IsValid = false;
                }
                else
                {
                    dartTarget.Direction = _currentEyeDartFrame.Direction;
                    dartTarget.IsValid = true;
                }
            }
            // Example: an audio HoldDartTime of -1 falls back to _defaultEyeDartTimeout, 1 by
            // default; a value of 0.5 is kept as is.
            HoldDartTime = a.HoldDartTime < 0 ? _defaultEyeDartTimeout : a.HoldDartTime;
            _holdExpressionTime = a.Delay;
            _expressionTimedOut = a.GoToExpression ? false : true;
            _timeoutExpression = a.Expression;
            // The timeout mix comes from the mood's DefaultMix, and the mouth comes from the audio
            // only when SeperateMouth is set, else from the mood's DefaultMouth.
            _timeoutExpressionMix = LipsyncPreferences.GetPreferences().GetMood(_timeoutExpression).DefaultMix;
            _timeoutBlockBlinking = a.BlockBlinking;
            _timeoutMouth = a.SeperateMouth ? a.Mouth : LipsyncPreferences.GetPreferences().GetMood(_timeoutExpression).DefaultMouth;
        }

        /// <summary>
        /// Fires the armed timeout once: with _lastLipsyncTimestamp 10 and _holdExpressionTime 2,
        /// the first call at Time.time 12 or later sets the timeout mouth set, applies the timeout
        /// expression, re-applies the current lip so it shows under the new set, and marks the
        /// timeout done.
        /// </summary>
        public void SampleTimeout()
        {
            if(!_expressionTimedOut)
            {
                if(Time.time - _lastLipsyncTimestamp >= _holdExpressionTime)
                {
                    _currentLipSet = _timeoutMouth;
                    SetExpression(_timeoutExpression, _timeoutExpressionMix, _timeoutBlockBlinking);
                    SetLips(_currentLipID, false);
                    _expressionTimedOut = true;
                }
            }
        }

        /// <summary>
        /// On a new frame the expression and, when it differs, the mouth set are applied, with a
        /// negative MouthSet taking the mood's DefaultMouth. Pupil size either jumps (SetInstant)
        /// or blends over the frame's Length: live playback caches the current pupil as the blend
        /// start and lerps on later calls in the else branch; instant sampling blends from the
        /// previous frame's PupilSize, or 0.5 for the first frame, in the same call.
        /// </summary>
        public void SampleExpression(LipsyncedAudio a, float t, bool instant)
        {
            if(a.ShouldUpdateExpression(t, instant?-1:_currentIndexExpression, out _currentIndexExpression))
            {
                _currentExpressionFrame = a.GetExpression(_currentIndexExpression);
                SetExpression(_currentExpressionFrame.ExpressionID, _currentExpressionFrame.MixDuration, _currentExpressionFrame.BlockBlinking);
                if(_currentLipSet != _currentExpressionFrame.MouthSet)
                {
                    _currentLipSet = _currentExpressionFrame.MouthSet < 0 ? LipsyncPreferences.GetPreferences().GetMood( _currentExpressionFrame.ExpressionID ).DefaultMouth : _currentExpressionFrame.MouthSet;
                    SetLips(_currentLipID);
                }
                if(_currentExpressionFrame.SetInstant)
                {
                    SetPupil(_currentExpressionFrame.PupilSize);
                }
                else
                {
                    if(!instant)
                    {
                        _cachedPupilSize = _pupilSize;
                    }
                    else
                    {
                        float pupilsize = _currentIndexExpression > 0 ? a.GetExpression(_currentIndexExpression-1).PupilSize : 0.5f;
                        // Example: Frame 30, Length 15 at 30 frames per second gives st 1.0 and en
                        // 1.5; at t 1.25 mag is 0.5, halfway between start and target pupil.
                        float st = (float)(_currentExpressionFrame.Frame) / a.FramesPerSecond;
                        float en = st + (float)(_currentExpressionFrame.Length) / a.FramesPerSecond;
                        // Past en no pupil update is made here, so the last value set stands.
                        if(t <= en)
                        {
                            float mag = Mathf.Clamp01((t - st) / (en-st));
                            SetPupil(Mathf.Lerp(pupilsize, _currentExpressionFrame.PupilSize, mag));
                        }
                    }
                }
            }
            else
            {
                if(!instant)
                {
                    // Continues the blend started on the frame change, from _cachedPupilSize
                    // toward the frame's PupilSize.
                    if(_currentExpressionFrame != null && (!_currentExpressionFrame.SetInstant))
                    {
                        float st = (float)(_currentExpressionFrame.Frame) / a.FramesPerSecond;
                        float en = st + (float)(_currentExpressionFrame.Length) / a.FramesPerSecond;
                        if(t <= en)
                        {
                            float mag = Mathf.Clamp01((t - st) / (en-st));
                            SetPupil(Mathf.Lerp(_cachedPupilSize, _currentExpressionFrame.PupilSize, mag));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SampleExpression for gaze. A new frame with Length 0 sets the dart direction
        /// directly; an instant sample with Length above 0 lerps it from the previous frame's
        /// direction (zero for the first). A live frame with Length above 0 stores the current
        /// Direction as StartDirection, and the else branch lerps from there on later calls. A
        /// stop-look frame zeroes its own Direction and invalidates the dart target in both modes.
        /// </summary>
        public void SampleEyeDart(LipsyncedAudio a, float t, bool instant)
        {
            if(a.ShouldUpdateEyeDart(t, instant?-1:_currentIndexEyes, out _currentIndexEyes))
            {
                _currentEyeDartFrame = a.GetEyeDart(_currentIndexEyes);
                // An instant stop-look frame falls through to the else branch, which handles
                // stop-look for both modes.
                if(instant && !_currentEyeDartFrame.StopLook)
                {
                    if(_currentEyeDartFrame.Length == 0)
                    {
                        dartTarget.Direction = _currentEyeDartFrame.Direction;
                    }
                    else
                    {
                        Vector2 startdir = _currentIndexEyes > 0 ? a.GetEyeDart(_currentIndexEyes-1).Direction : Vector2.zero;
                        float st = (float)(_currentEyeDartFrame.Frame) / a.FramesPerSecond;
                        float en = st + (float)(_currentEyeDartFrame.Length) / a.FramesPerSecond;
                        if(t <= en)
                        {
                            float mag = Mathf.Clamp01((t - st) / (en-st));
                            dartTarget.Direction = Vector2.Lerp(startdir, _currentEyeDartFrame.Direction, mag);
                        }
                    }

                    dartTarget.IsValid = true;
                }
                else
                {
                    if(_currentEyeDartFrame.StopLook)
                    {
                        _currentEyeDartFrame.Direction = Vector2.zero;
                        dartTarget.IsValid = false;
                    }
                    else
                    {
                        if(_currentEyeDartFrame.Length == 0)
                        {
                           dartTarget.Direction = _currentEyeDartFrame.Direction;
                        }
                        else
                        {
                            // Direction is not moved yet; the lerp starts on the next call from
                            // this captured start.
                            dartTarget.StartDirection = dartTarget.Direction;
                        }
                        dartTarget.IsValid = true;
                    }
                }
            }
            else
            {
                if(!instant)
                {
                    if(_currentEyeDartFrame != null && !_currentEyeDartFrame.StopLook && _currentEyeDartFrame.Length > 0)
                    {
                        float st = (float)(_currentEyeDartFrame.Frame) / a.FramesPerSecond;
                        float en = st + (float)(_currentEyeDartFrame.Length) / a.FramesPerSecond;
                        if(t <= en)
                        {
                            float mag = Mathf.Clamp01((t - st) / (en-st));
                            dartTarget.Direction = Vector2.Lerp( dartTarget.StartDirection , _currentEyeDartFrame.Direction, mag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the frame change is forwarded; the gesture's MixDuration is passed to the actor's
        /// SetGesture.
        /// </summary>
        public void SampleGestures(LipsyncedAudio a, float t, bool instant)
        {
            if( a.ShouldUpdateGesture(t, instant?-1:_currentIndexGestures, out _currentIndexGestures) )
            {
                var gestureFrame = a.GetGesture(_currentIndexGestures);
                _currentActor.SetGesture(gestureFrame.GestureID, gestureFrame.MixDuration);
            }
        }

        public void SampleLips(LipsyncedAudio a, float t, bool instant)
        {
            if( a.ShouldUpdateLips(t, instant?-1:_currentIndexLips, out _currentIndexLips) )
            {
                SetLips(a.GetLipsByte(_currentIndexLips));
            }
        }

        public void SetLips(LipsyncLookupTable.Lips l)
        {
            SetLips( (byte)l );
        }

        /// <summary>
        /// The lip ID is stored even with no actor, so a later mouth-set change or timeout can
        /// re-apply it.
        /// </summary>
        public void SetLips(byte l)
        {
            if(_currentActor)
                _currentActor.SetLips( l );
            _currentLipID = l;
        }

        /// <summary>
        /// cancelTimeout true marks any armed timeout as done, so SampleTimeout will not later
        /// override this lip.
        /// </summary>
        public void SetLips(byte l, bool cancelTimeout)
        {
            _currentActor.SetLips( l );
            _currentLipID = l;
            if(cancelTimeout)
            {
                _expressionTimedOut = true;
            }
        }

        public void SetDefaultLips()
        {
            if(_currentActor != null)
                _currentActor.SetDefaultLips();
        }

        /// <summary>
        /// An expression ID of 255 only asks the actor to blink and leaves the stored expression ID
        /// and blink-block flag unchanged; any other ID updates both even when no actor is set.
        /// </summary>
        private void SetExpression(int expression, float mix, bool blockBlink)
        {
            if(expression == 255) {
                if(_currentActor)
                    _currentActor.DoBlink();
            }
            else {
                _blinkBlocked = blockBlink;
                if(_currentActor)
                    _currentActor.SetExpression( expression, mix );
                _currentExpressionID = expression;
            }
        }

        /// <summary>
        /// Example: m -1 with a mood whose DefaultMouth is 2 sets lip set 2 and re-applies the
        /// current lip under it; if m already equals the current lip set, the lips are left alone.
        /// </summary>
        public void SetMood(int exp, int m, float mix, bool cancelTimeout, bool blockBlink)
        {
            SetExpression(exp, mix, blockBlink);
            if(_currentLipSet != m)
            {
                _currentLipSet = m < 0 ? LipsyncPreferences.GetPreferences().GetMood( exp ).DefaultMouth : m;
                SetLips(_currentLipID);
            }
            if(cancelTimeout)
            {
                _expressionTimedOut = true;
            }
        }

        public void SetDefaultExpression()
        {
            _currentActor.SetDefaultExpression();
        }

        public void SetPupil(float size)
        {
            // The stored size is clamped to 0..1, so 1.3 is kept as 1.
            _pupilSize = Mathf.Clamp01(size);
            if(_currentActor)
                _currentActor.SetPupil( size );
        }

        public Vector3 GetLookTarget()
        {
            if(_currentActor)
            {
                return _currentActor.GetLookTarget();
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Each LookPrimary overload sets the target and marks the slot valid; the LookSecondary
        /// overloads below do the same and also leave local mode.
        /// </summary>
        public void LookPrimary( Transform p )
        {
            _primaryTarget.SetTarget(p);
            _primaryTarget.IsValid = true;
        }
        public void LookPrimary(Vector3 p)
        {
            _primaryTarget.SetTarget(p);
            _primaryTarget.IsValid = true;
        }
        public void LookPrimary(ILookTarget p)
        {
            _primaryTarget.SetTarget(p);
            _primaryTarget.IsValid = true;
        }
        public void LookPrimary(DialogActor p)
        {
            _primaryTarget.SetTarget(p);
            _primaryTarget.IsValid = true;
        }

        public void StopLookPrimary(ILookTarget p)
        {
            // Clears only when p is still the primary target, so stopping an old target leaves a
            // newer one in place.
            if(_primaryTarget.lookTargetI == p)
            {
                _primaryTarget.ClearTarget();
                _primaryTarget.IsValid = false;
            }
        }
        
        public void StopLookPrimary(DialogActor p)
        {
            if(_primaryTarget.ActorTarget == p)
            {
                _primaryTarget.ClearTarget();
                _primaryTarget.IsValid = false;
            }
        }

        public void ResetLookPrimary()
        {
            _primaryTarget.IsValid = false;
        }

        /// <summary>
        /// SetLocal(false) switches the slot back from the local direction mode that
        /// LookDartSecondary turns on.
        /// </summary>
        public void LookSecondary( Transform p )
        {
            _secondaryTarget.SetTarget(p);
            _secondaryTarget.IsValid = true;
            _secondaryTarget.SetLocal(false);
        }
        public void LookSecondary(Vector3 p)
        {
            _secondaryTarget.SetTarget(p);
            _secondaryTarget.IsValid = true;
            _secondaryTarget.SetLocal(false);
        }
        public void LookSecondary(ILookTarget p)
        {
            _secondaryTarget.SetTarget(p);
            _secondaryTarget.IsValid = true;
            _secondaryTarget.SetLocal(false);
        }
        public void LookSecondary(DialogActor p)
        {
            _secondaryTarget.SetTarget(p);
            _secondaryTarget.IsValid = true;
            _secondaryTarget.SetLocal(false);
        }
        public void ResetLookSecondary()
        {
            _secondaryTarget.IsValid = false;
            _secondaryTarget.SetLocal(false);
        }
        /// <summary>
        /// Uses a direction in local mode instead of a target, as LoadLookData does when restoring
        /// a saved secondary direction.
        /// </summary>
        public void LookDartSecondary(Vector2 dir, bool force)
        {
            _secondaryTarget.Direction = dir;
            _secondaryTarget.IsValid = true;
            _secondaryTarget.SetLocal(true);
        }

        public LipsyncSaveData Save()
        {
            // Starts from defaultData so fields not written here, such as the look fields of an
            // invalid slot, keep their default values.
            var d = LipsyncSaveData.defaultData;
            d.CL = _currentExpressionID;
            d.L = _currentLipID;
            d.BB = _blinkBlocked;
            SaveLookData(ref d.LP, ref _primaryTarget);
            SaveLookData(ref d.LS, ref _secondaryTarget);
            SaveLookData(ref d.LD, ref _dartTarget);
            return d;
        }

        void SaveLookData(ref LookSaveData d, ref LookData l)
        {
            // A valid slot saves its actor's ID when it has an actor target, or its Direction when
            // it has neither an actor nor an ILookTarget.
            d.V = l.isValidForSaving;
            if(d.V)
            {
                if(l.ActorTarget != null)
                {
                    d.A = l.ActorTarget.actorID;
                }
                else if(l.lookTargetI != null)
                {

                }
                else
                {
                    d.D = l.Direction;
                }
            }
        }

        public void Load(ref LipsyncSaveData d)
        {
            // Restores the saved expression with the mood's default mouth (-1), mix 0 and any
            // timeout cancelled; LoadPost, called after, restores gaze and then lips so they apply
            // under that mouth set.
            SetMood( d.CL, -1, 0, true, d.BB );
        }

        public void LoadPost(ref LipsyncSaveData d)
        {
            LoadLookData(in d.LP, ref _primaryTarget, LookType.Primary);
            LoadLookData(in d.LS, ref _secondaryTarget, LookType.Secondary);
            LoadLookData(in d.LD, ref _dartTarget, LookType.Dart);

            SetLips(d.L);
        }

        /// <summary>
        /// slot is the look slot: primary, secondary or dart. Actor IDs restore only primary and
        /// secondary. Directions restore secondary as a local dart, or the dart target.
        /// </summary>
        private void LoadLookData(in LookSaveData d, ref LookData l, LookType slot)
        {
            // An invalid saved slot resets primary and secondary through their reset methods and
            // clears the dart target.
            if(!d.V)
            {
                if(slot == LookType.Primary)
                    ResetLookPrimary();
                else if(slot == LookType.Secondary)
                    ResetLookSecondary();
                else
                    l.ClearTarget();
            }
            else if(d.A >= 0)
            {
                // A saved actor ID is looked up again through ActorLookup; on the dart slot it is
                // ignored.
                if(slot == LookType.Primary)
                    LookPrimary(ActorLookup.GetActor(d.A));
                else if(slot == LookType.Secondary)
                    LookSecondary(ActorLookup.GetActor(d.A));
            }
            else if(d.O >= 0)
            {

            }
            else
            {
                if(slot == LookType.Secondary)
                    LookDartSecondary(d.D, true);
                else if(slot == LookType.Dart)
                    l.SetTarget(d.D);
            }
        }

        /// <summary>
        /// Returns gaze to no target and applies InitMood with its default mouth, zero mix and any
        /// timeout cancelled.
        /// </summary>
        public void ResetData()
        {
            ResetLookPrimary();
            ResetLookSecondary();
            _dartTarget.ClearTarget();
            SetMood(InitMood, -1, 0, true, false);
        }
    }
}
