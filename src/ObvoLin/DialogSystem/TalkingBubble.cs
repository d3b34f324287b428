/*
 * Drives one speech-bubble subtitle. Each frame, Update picks the current text part from the audio
 * playback time or from elapsed time, reveals that part's characters and tweens the bubble to its
 * size. DoLateUpdate projects the speaking actor's world anchor to screen space and moves the
 * bubble toward a spot that keeps clear of screen edges and blockers. CachePosition must run
 * before GetDesiredPosition and SetPosition, because both read the screen data it writes into
 * _subtitlePositionData. A skip indicator is shown and filled while the line has valid skip data
 * and the player is in the conversation.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvoLin.Localization;
using TMPro;

namespace ObvoLin.DialogSystem
{
    public class TalkingBubble : SubtitleBase
    {
        /// <summary>
        /// Read in OnShow to set the skip button glow; because it is static, one value applies to
        /// every bubble.
        /// </summary>
        public static bool ShowSkipTutorial = false;
        //Reference to the container that is used as the origin for the talking bubble
        [SerializeField] private RectTransform _pivot = default;
        //Reference to the container that is used as the tip of the talking bubble arrow
        [SerializeField] private RectTransform _arrowTip = default;
        [SerializeField] private RectTransform _visualSize = default;
        [SerializeField] private Image _background = default;
        [SerializeField] private float _rotationAdd = 0f;
        [SerializeField] private TalkingBubbleArrow _arrow = default;
        [SerializeField] private Image _skipContainer = default;
        [SerializeField] private Image _skipIcon = default;
        [SerializeField] private Image _skipProgress = default;
        [SerializeField] private ButtonGlow _skipGlow = default;

        /// <summary>
        /// Screen-space placement data, refilled by CachePosition on every late update and read by
        /// placement and by the arrow tip.
        /// </summary>
        private SubtitlePositionData _subtitlePositionData = default;
        /// <summary>
        /// Size of the current text part without margins; GetCurrentSize adds _extraSize to it for
        /// side clamping.
        /// </summary>
        private Vector2 _textSize = default;
        [SerializeField] private Vector2 _extraSize = default;
        /// <summary>
        /// Mirrors whether the skip container is active, so Update toggles it only when the valid
        /// state changes.
        /// </summary>
        bool _skipVisible = false;

        /// <summary>
        /// Rate used by SetPosition to ease the pivot toward its target; it is multiplied by frame
        /// time and capped at a full step.
        /// </summary>
        [SerializeField] float _easeSpeed = 10f;
        /// <summary>
        /// Extra vertical gap between the actor's radius and the lower half of the bubble in
        /// GetDesiredPosition.
        /// </summary>
        [SerializeField] float _extraDistance = 65f;

        /// <summary>
        /// Id of the running size tween, or -1 before the first one; it is kept so that ScaleTo can
        /// cancel the tween.
        /// </summary>
        int _scaleID = -1;
        static int _materialComprehensive = default;
        static int _sizeID = default;

        [SerializeField] FMODUnity.EventReference _skipHoldSfx = default;
        [SerializeField] FMODUnity.EventReference _skippedSfx = default;
        static FMOD.Studio.EventInstance _skipAudio = default;
        static bool _skipPlaying = false;
        static bool _initialized = false;

        #region default subtitle overrides
        //Returns the type of subtitle
        public override SubtitleType subtitleType { get { return SubtitleType.SpeechBubble; } }

        public SubtitlePositionData subtitlePositionData => _subtitlePositionData;
        /// <summary>
        /// The skipped sound plays only when the visibility change is flagged as a skip.
        /// </summary>
        protected override void OnVisibleChanged(bool skipped)
        {
            if (skipped)
            {
                FMODUnity.RuntimeManager.PlayOneShot(_skippedSfx);
            }
        }

        protected override void OnInit()
        {
            // These ids are static, so every bubble's init writes the same shared values.
            _materialComprehensive = Shader.PropertyToID("_ComprehensiveBubble");
            _sizeID = Shader.PropertyToID("_Size");
            InitSkipLoop(_skipHoldSfx);
        }
        public void InitInstance()
        {
        }

        protected override void OnShow(bool showArrow)
        {
            _arrow.enabled = showArrow;

            // The skip UI appears only when the line has valid skip data and the player is in the
            // conversation; Update checks this again every frame.
            if(currentSubtitle.SkipData.IsValid && currentSubtitle.Controller.playerInConversation)
                SetSkipVisible(currentSubtitle.SkipData.IsValid && currentSubtitle.Controller.playerInConversation);
            else
                SetSkipVisible(false);


            if(_activeTextIntances.Count > 0)
            {
                _textSize = GetSizeNoMargin(_activeTextIntances[0].Size);
                // The container snaps to the minimum size and then tweens up to the first part's
                // full size, so the bubble grows in as it appears.
                textContainer.sizeDelta = GetMinSize();
                ScaleTo(GetSize(_activeTextIntances[0].Size));
            }

            if(currentSubtitle.Actor.isPlayer && colorScheme.ShowFailure)
            {
                SetColor(colorScheme.GetText(false), colorScheme.GetText(true), colorScheme.GetBackground(false));
                _arrow.color = colorScheme.GetBackground(false);
            }
            else SetColor(colorScheme.GetText(false), colorScheme.GetText(true), colorScheme.GetBackground(false));

            // This is a global shader value, so it reaches every material that reads the property,
            // not only this bubble.
            Shader.SetGlobalFloat(_materialComprehensive, 1f);
            _skipGlow.SetGlow(ShowSkipTutorial);
        }
        private void SetSkipVisible(bool v)
        {
            _skipContainer.gameObject.SetActive(v);
            _skipVisible = v;
            SetSkipAudio(currentSubtitle.Controller != null ? currentSubtitle.Controller.skipPercent : 0f);
        }
        protected override void OnSetColor(Color sub, Color subFail, Color bg)
        {
            // Both take the same color, so the arrow always matches the bubble body.
            _arrow.color = _background.color = bg;
        }
        public override void ClampToSideChanged(SubtitleView view)
        {
            base.ClampToSideChanged(view);
            // Arrow visibility is reset from the view whenever the clamp side changes, which
            // overrides the flag passed to OnShow.
            _arrow.enabled = view.displaySubtitleArrows;
        }
        private void ScaleTo(Vector2 target)
        {
            // Cancelling first stops two tweens from fighting over textContainer's size when parts
            // change quickly.
            if (LeanTween.isTweening(_scaleID))
                LeanTween.cancel(_scaleID);

            // The tween lasts 0.2 s and uses easeOutBack, which overshoots the target a little
            // before it settles.
            _scaleID = LeanTween.size(textContainer, target, 0.2f).setEase(LeanTweenType.easeOutBack).setOnUpdate((float e) => { 
            }).id;
        }
        private void Update()
        {
            // Nothing runs while the bubble is hidden, so this method does not advance its time.
            if(!isVisible) return;

            // Skip availability can change in the middle of a line, so it is evaluated again every
            // frame.
            bool skipValid = (currentSubtitle.SkipData.IsValid && currentSubtitle.Controller.playerInConversation);
            if(skipValid != _skipVisible)
                SetSkipVisible(skipValid);

            if(_skipVisible)
            {
                _skipProgress.fillAmount = currentSubtitle.Controller.skipPercent;
                SetSkipAudio(currentSubtitle.Controller.skipPercent);
            }

            // Handle the text
            if(currentSubtitle.AudioReference != null)  _currentTime = currentSubtitle.AudioReference.GetPlaybackTime();
            else _currentTime += Time.deltaTime;


            // Walks the parts and sums DisplayDuration until it finds the first part whose end is
            // at or after _currentTime; lastTime ends up as that part's start. Example: with
            // durations 2 and 3 and a time of 4, index is 1 and the part's local time is 4 - 2 = 2
            // s.
            int index = -1;
            float tmpTime = 0;
            float lastTime = 0;
            for(int i=0; i<_activeTextIntances.Count; i++)
            {
                lastTime = tmpTime;
                tmpTime += _activeTextIntances[i].DisplayDuration;
                if (_currentTime <= tmpTime)
                {
                    index = i;
                    break;
                }
            }
            // A time past the end of the last part, or an empty part list, hides the bubble.
            if (index < 0)
            {
                SetVisible(false, false);
            }
            else
            {
                if(index != _lastIndex)
                {
                    // Resetting to -1 makes RefreshText show the new part and reveal it from its
                    // first character; the previous part is hidden and the bubble tweens to the
                    // new part's size.
                    _lastCharacterIndex = -1;
                    if(_lastIndex >= 0) _activeTextIntances[_lastIndex].SetVisible(false);
                    
                    _textSize = GetSizeNoMargin(_activeTextIntances[index].Size);
                    ScaleTo(GetSize(_activeTextIntances[index].Size));
                }
                
                // Passes time measured from the part's start; the returned character count is fed
                // back next frame, so the text changes only when the count does.
                _lastCharacterIndex = _activeTextIntances[index].RefreshText(_currentTime - lastTime, timePerCharacter, _lastCharacterIndex);
                _lastIndex = index;
            }
        }

        #endregion




        private static void InitSkipLoop(FMODUnity.EventReference evt)
        {
            if(_initialized)
                return;

            _initialized = true;
        }

        private void SetSkipAudio(float p)
        {
        }

        /// <summary>
        /// Side clamping uses the current size, while GetDesiredPosition uses the maximum size.
        /// </summary>
        public Vector2 GetCurrentSize() { return _textSize + _extraSize; }
        public Vector2 GetMaximumSize() { return _currentMaxSize + _extraSize; }

        public override void DoLateUpdate(SubtitleView view, bool instant = false)
        {
            // Screen data is cached before either placement path reads it, and the arrow is
            // refreshed only after SetPosition has run.
            RefreshVisibility(false);
            CachePosition(view, instant);
            Vector2 pos = Vector2.zero;

            // When the view clamps to a side during a player conversation, the bubble is pinned at
            // x 0 and at the container's height, kept inside the bounds by half its current size;
            // otherwise it follows the actor.
            if(view.clampToSide && currentSubtitle.validController && currentSubtitle.Controller.playerInConversation)
            {
                pos = view.ClampToBoundsExtents(new Vector2(0, _container.sizeDelta.y), GetCurrentSize() / 2f);
            }
            else
            {
                pos = GetDesiredPosition(view, new Rect(_bounds.anchoredPosition, _bounds.sizeDelta));
            }
            
            SetPosition(pos, instant, view);

            _arrow.DoUpdate();
        }

        private void CachePosition(SubtitleView view, bool instant)
        {
            // If the actor's anchor is invalid, the screen values from the last valid frame are
            // kept.
            _subtitlePositionData.WorldPosition = currentSubtitle.Actor.GetSubtitlePosition();
            if(!_subtitlePositionData.IsValid()) return;
            
            bool invertY = false;

            _subtitlePositionData.ScreenPosition = view.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position, invertY);
            // Center is the anchor shifted by RadiusOffset; Offset is stored as a screen-space
            // difference from Center.
            _subtitlePositionData.Center = view.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position + _subtitlePositionData.WorldPosition.RadiusOffset, invertY);
            _subtitlePositionData.Offset = view.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position + (Vector3)_subtitlePositionData.WorldPosition.Offset, invertY) - _subtitlePositionData.Center;
            // Each radius becomes screen pixels by projecting a point shifted along world x and
            // taking the horizontal difference, so the radius follows the current projection.
            _subtitlePositionData.Radius = (view.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position + new Vector3(_subtitlePositionData.WorldPosition.SubtitleRadius, 0f), invertY) - _subtitlePositionData.ScreenPosition).x;
            _subtitlePositionData.ResponseRadius = (view.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position + new Vector3(_subtitlePositionData.WorldPosition.ResponseRadius, 0f), invertY) - _subtitlePositionData.ScreenPosition).x;
            // During normal easing only PrevCenter.y follows Center; on an instant update or the
            // first frame, both components snap.
            if(!instant && !justInstantiated) _subtitlePositionData.PrevCenter.y = _subtitlePositionData.Center.y;
            else _subtitlePositionData.PrevCenter = _subtitlePositionData.Center;
        }

        //Gets the desired position based on the position data of the subtitle
        public Vector2 GetDesiredPosition(SubtitleView view, Rect screenSize)
        {
            // An actor facing right gives dir -1, which puts the bubble on the negative x side;
            // with no registered actor, dir is 1. Example: Center (100, 200), Offset (10, 5),
            // Radius 30, maximum height 80, _extraDistance 65 and dir -1 give offsetCenter (90,
            // 205) and a target of (60, 340).
            if(currentSubtitle.Actor)
            {
                //Fetch direction
                float dir = currentSubtitle.Actor.registeredActor != null ? currentSubtitle.Actor.registeredActor.facingRight ? -1 : 1 : 1;

                //Get the maximum size without any animation offsets.
                Vector2 maxSize = GetMaximumSize();

                //Offset the position center according to the direction
                Vector2 offsetCenter = _subtitlePositionData.Center + new Vector2(_subtitlePositionData.Offset.x * dir, _subtitlePositionData.Offset.y);

                //Generate a base offset
                Vector2 dirOffset = offsetCenter + new Vector2(dir * _subtitlePositionData.Radius, _subtitlePositionData.Radius + maxSize.y / 2f + _extraDistance);
                //If the canvas clamps to side the subtitle is not allowed to leave the canvas side
                //If clamping is needed flip the direction
                if (currentSubtitle.ClampToScreen)
                {
                    //Check if the bounds extents are crossing the screen side and flip where needed
                    if(view.IsCrossingBounds(dirOffset, maxSize / 2f, screenSize, dir > 0f ? UIBase.ClampDirection.Right : UIBase.ClampDirection.Left))
                    {
                        // The side flips only once and is not checked again; the clamp below
                        // covers any overlap that remains.
                        dir *= -1f;

                        offsetCenter = _subtitlePositionData.Center + new Vector2(_subtitlePositionData.Offset.x * dir, _subtitlePositionData.Offset.y);

                        dirOffset = offsetCenter + new Vector2(dir * _subtitlePositionData.Radius, _subtitlePositionData.Radius + maxSize.y / 2f + _extraDistance);
                    }

                    // The final clamp keeps the bubble's half extents inside the view, even after
                    // a flip.
                    dirOffset = view.ClampToBoundsExtents(dirOffset, maxSize / 2f);
                }

                // The bool result is ignored; dirOffset is replaced by the position written to the
                // out parameter.
                IntersectsBlocker(view, dirOffset, maxSize, dir, out dirOffset, currentSubtitle.ClampToScreen);

                return dirOffset;
            }
            else
            {
                // Without an actor, the bubble targets the origin.
                return Vector2.zero;
            }


        }

        /// <summary>
        /// Tries to move away from blockers upward first, then toward the facing side, then the
        /// opposite side, then downward; the first direction the view accepts wins. Each attempt
        /// starts from pos, not from the previous attempt's output.
        /// </summary>
        private bool IntersectsBlocker(SubtitleView view, Vector2 pos, Vector2 size, float dir, out Vector2 newPos, bool clampToScreen)
        {
            Vector2 halfSize = size / 2f;

            newPos = pos;
            if(view.TryGettingPositionInDirection(pos, halfSize, Vector2.up, UIBase.ClampDirection.Up, out newPos, clampToScreen))
                return true;


            Vector2 prevPos = newPos;
            if(view.TryGettingPositionInDirection(pos, halfSize, dir > 0f ? Vector2.right : Vector2.left, dir > 0f ? UIBase.ClampDirection.Right : UIBase.ClampDirection.Left, out newPos, clampToScreen))
                return true;

            if(view.TryGettingPositionInDirection(pos, halfSize, dir > 0f ? Vector2.left : Vector2.right, dir > 0f ? UIBase.ClampDirection.Left : UIBase.ClampDirection.Right, out newPos, clampToScreen))
                return true;

            if(view.TryGettingPositionInDirection(pos, halfSize, Vector2.down, UIBase.ClampDirection.Down, out newPos, clampToScreen))
                return true;

            // When no direction works, it falls back to whatever the upward attempt wrote to
            // newPos, not to pos.
            newPos = prevPos;
            return false;
        }

        public void SetPosition(Vector2 pos, bool instant, SubtitleView view)
        {
            // Get coords
            if(instant || justInstantiated)
            {
                // Snapping clears justInstantiated, so later frames ease instead.
                _pivot.anchoredPosition = pos;
                justInstantiated = false;
            }
            else
            {
                Vector2 cPos = _pivot.anchoredPosition;
                // Frame-rate aware ease: with _easeSpeed 10 and a 0.016 s frame, the pivot covers
                // 16% of the remaining gap; a frame of 0.1 s or longer closes the gap in one step.
                cPos += (pos - cPos) * Mathf.Clamp01(_easeSpeed * Time.deltaTime);
                _pivot.anchoredPosition = cPos;
            }

            // Takes the actor's screen point relative to the pivot, adds the arrow's position in
            // pivot space, and converts the result back to world space for the arrow tip.
            Vector2 tipPos = _subtitlePositionData.ScreenPosition - _pivot.anchoredPosition + (Vector2)_pivot.InverseTransformPoint(_arrow.rectTransform.position);
            _arrowTip.position = _pivot.TransformPoint(tipPos);

            // The arrow uses this screen radius to stop short of its target.
            _arrow.SetRadius(_subtitlePositionData.Radius);
        }
    }
}
