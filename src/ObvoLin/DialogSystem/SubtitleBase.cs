/*
 * Holds the shared logic for showing one subtitle line: colours, splitting its text into timed
 * TextPart chunks, sizing and visibility. Show stores the subtitle and its id, picks a colour
 * scheme, runs PrepareText, resets the clock and indices, lets a subclass react in OnShow, and
 * only then makes the subtitle visible. PrepareText recycles the previous parts into a pool, cuts
 * the text into parts that each fit, and gives every part a start time and a share of the duration
 * in proportion to its characters. It also derives the per-character reveal time. Visibility
 * combines the requested flag with conditions from the subtitle's actor and controller.
 */
using System.Collections.Generic;
using System.Linq;
using ObvoLin.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace ObvoLin.DialogSystem
{
    public class SubtitleBase : MonoBehaviour
    {
        [SerializeField] private SubtitleView _view;

        [SerializeField] protected MelvaTor.GameCameraReference   _camera;
        [SerializeField] protected Camera       _uiCam;
        [SerializeField] private   RectTransform      _textContainer;
        [SerializeField] private   TMP_Text           _textTemplate;
        [SerializeField] private   CanvasGroup        _group;

        [SerializeField] protected RectTransform      _container;
        [SerializeField] protected RectTransform      _bounds;

        /// <summary>
        /// MinSize clamps computed box sizes, GetSize adds Margin on top, and GetMinSize returns
        /// StartSize as a box's starting size.
        /// </summary>
        public Vector2 MaxSize     = new Vector2(550, 400);
        public Vector2 MinSize     = new Vector2(450, 315);
        public Vector2 Margin      = new Vector2(115, 115);
        public Vector2 StartSize   = new Vector2(350, 215);

        /// <summary>
        /// Upper bound for the per-character reveal time computed in PrepareText.
        /// </summary>
        public float MAX_TIME_PER_CHARACTER = 0.03f;

        private Subtitle _subtitle;
        [SerializeField] private SubtitleColorScheme _defaultColorScheme;
        private SubtitleColorScheme _colorScheme;

        /// <summary>
        /// Largest part size of the current subtitle, clamped up to MinSize.
        /// </summary>
        protected Vector2 _currentMaxSize;

        private FormattedText _currentFormattedText;

        /// <summary>
        /// Pooled parts waiting for reuse; GetTextInstance takes from the front.
        /// </summary>
        private List<TextPart> _availableTextIntances = new List<TextPart>();
        protected List<TextPart> _activeTextIntances    = new List<TextPart>();
        
        public virtual SubtitleType subtitleType => SubtitleType.Default;

        public RectTransform textContainer => _textContainer;
        public RectTransform container => _container;

        protected float _currentTime;
        /// <summary>
        /// Index of the part and character last shown; Show sets both to -1 to mean that nothing
        /// has been shown yet.
        /// </summary>
        protected int _lastIndex = 0;
        protected int _lastCharacterIndex = 0;

        public int subtitleID { get; private set; }
        
        public Subtitle currentSubtitle => _subtitle;
        public SubtitleColorScheme colorScheme => _colorScheme;

        public float MAX_WIDTH => MaxSize.x;
        public float MAX_HEIGHT => MaxSize.y;
        public float MIN_WIDTH => MinSize.x;
        public float MIN_HEIGHT => MinSize.y;

        public int totalTextCharacters { get; private set; }
        public float timePerCharacter { get; private set; }

        public bool isVisible { get; private set; }
        public bool actuallyVisible { get; private set; }
        public bool justInstantiated { get; protected set; }

        public void Init()
        {
            // The box starts hidden and the text template inactive before the subclass hook runs.
            SetVisible(false);

            _textTemplate.gameObject.SetActive(false);

            OnInit();
        }

        protected virtual void OnInit()
        {
            
        }

        public void SetVisible(bool v, bool skipped = false)
        {
            isVisible = v;
            // Forced, so alpha is rewritten even when the combined result has not changed.
            RefreshVisibility(true);
            
            OnVisibleChanged(skipped);
        }

        protected void RefreshVisibility(bool force)
        {
            // The local shadows the property. The requested flag is narrowed by the actor's
            // choice, and, when the view clamps to the side and a controller exists, by whether
            // the player is in that conversation.
            bool actuallyVisible = isVisible;

            if (_subtitle.Actor)
                actuallyVisible &= _subtitle.Actor.ShouldDisplaySubtitle();
            
            if (_view.clampToSide && _subtitle.Controller != null)
                actuallyVisible &= _subtitle.Controller.playerInConversation;

            // Without force, alpha is written only when the combined result changes.
            if (this.actuallyVisible != actuallyVisible || force)
            {
                this.actuallyVisible = actuallyVisible;
                _group.alpha = actuallyVisible ? 1 : 0;
            }
        }

        protected virtual void OnVisibleChanged(bool skipped)
        {
            
        }

        public virtual void ClampToSideChanged(SubtitleView view)
        {
            // Not forced, so alpha changes only if the combined result differs.
            RefreshVisibility(false);
        }

        public void Show(in Subtitle t, int id, bool showArrow)
        {
            subtitleID = id;

            _subtitle  = t;

            // Records on the stored subtitle whether a controller was given.
            _subtitle.validController = _subtitle.Controller != null;
            
            // Colour precedence is the subtitle's override first, then the actor's scheme, then
            // the default.
            if (t.OverrideColors != null)
            {
                _colorScheme = t.OverrideColors;
            }
            else if (t.Actor && t.Actor.SubtitleColorScheme != null)
            {
                _colorScheme = t.Actor.SubtitleColorScheme; 
            }
            else
                _colorScheme = _defaultColorScheme;
            
            // PrepareText reads currentSubtitle.totalDuration, so _subtitle must be set before
            // this call.
            PrepareText(currentSubtitle);
            _currentTime        = 0;
            _lastIndex          = -1;
            // -1 makes the subclass treat the first part as a new one.
            _lastCharacterIndex = -1;

            justInstantiated = true;
            // OnShow runs before SetVisible(true), so a subclass can size its box before it
            // becomes visible.
            OnShow(showArrow);

            SetVisible(true);
        }

        protected virtual void OnShow(bool showArrow)
        {
        }

        public virtual void DoLateUpdate(SubtitleView view, bool instant = false)
        {
            
        }

        protected void SetColor(Color sub, Color subFail, Color bg)
        {
            // Text colours go to every active part; the background colour is left to the subclass
            // hook.
            for (int i = 0; i < _activeTextIntances.Count; i++)
            {
                _activeTextIntances[i].SetColors(sub, subFail);
            }

            OnSetColor(sub, subFail, bg);
        }

        protected virtual void OnSetColor(Color sub, Color subFail, Color bg)
        {
            
        }

        protected void RefreshText(in Subtitle t)
        {
            // A localized subtitle treats Text as a key to look up; other subtitles use Text as it
            // is.
            if (t.Localized)
            {
                _currentFormattedText = new FormattedText(Localization.Localization.GetLocalizedText(t.Text), true);
            }
            else
            {
                _currentFormattedText = new FormattedText(t.Text, true);
            }
        }

        protected void PrepareText(in Subtitle t)
        {
            RefreshText(t);

            for (int i = 0; i < _activeTextIntances.Count; i++)
            {
                _activeTextIntances[i].SetVisible(false);
            }

            // The previous parts are hidden and moved to the pool before new ones are taken.
            _availableTextIntances.AddRange(_activeTextIntances);
            _activeTextIntances.Clear();

            totalTextCharacters = _currentFormattedText.totalTextCharacters;
            // Reset so the maximum below covers this subtitle's parts only.
            _currentMaxSize.Set(0, 0);

            if (_currentFormattedText.hasFormattedTimeStamps)
            {
                for (int i = 0; i < _currentFormattedText.formattedTimestamps.Length; i++)
                {
                    string     currentText = _currentFormattedText.formattedTimestamps[i].FormattedText;
                    float      startTime   = _currentFormattedText.formattedTimestamps[i].Time;
                    // Each timestamp segment lasts until the next timestamp; the last segment runs
                    // to the subtitle's total duration.
                    float      duration    = i < _currentFormattedText.formattedTimestamps.Length - 1 ? _currentFormattedText.formattedTimestamps[i + 1].Time - startTime : (currentSubtitle.totalDuration - startTime);

                    bool finished = false;
                    while (!finished)
                    {
                        TextPart part = GetTextInstance();
                        // When SetText returns true, the part took numCharacters and text remains;
                        // when it returns false, the rest fit and the loop ends.
                        if (part.SetText(this, currentText, out int numCharacters))
                        {
                            currentText = currentText.Substring(numCharacters);
                            // The part's share of the segment is set by its characters: 60 of 100
                            // characters in a 4 s segment get 2.4 s, and the next part starts 2.4
                            // s later.
                            float partDur = (float)numCharacters / _currentFormattedText.formattedTimestamps[i].FormattedText.Length * duration;

                            part.StartTime = startTime;
                            part.DisplayDuration = partDur;
                            startTime += partDur;
                        }
                        else
                        {
                            finished = true;
                            part.StartTime = startTime;
                            // The last part of a segment gets the share of the remaining
                            // characters, e.g. 40 of 100 characters give 1.6 s.
                            part.DisplayDuration = (float)currentText.Length / _currentFormattedText.formattedTimestamps[i].FormattedText.Length * duration;
                        }

                        // Tracks the widest and the tallest part for the box size.
                        if (part.Size.x > _currentMaxSize.x)
                            _currentMaxSize.x = part.Size.x;

                        if (part.Size.y > _currentMaxSize.y)
                            _currentMaxSize.y = part.Size.y;
                    }
                }
            }
            else
            {
                string currentText = _currentFormattedText.formattedText;

                bool   finished = false;
                float  startTime = 0;
                float  duration = currentSubtitle.totalDuration;
                while (!finished)
                {
                    TextPart part = GetTextInstance();
                    if (part.SetText(this, currentText, out int numCharacters))
                    {
                        currentText = currentText.Substring(numCharacters);
                        // Without timestamps the split covers the whole subtitle: 120 of 200
                        // characters in 5 s get 3 s.
                        float partDur = (float)numCharacters / totalTextCharacters * duration;

                        part.StartTime = startTime;
                        part.DisplayDuration = partDur;
                        startTime += partDur;
                    }
                    else
                    {
                        finished = true;
                        part.StartTime = startTime;
                        part.DisplayDuration = (float)currentText.Length / totalTextCharacters * duration;
                    }

                    if (part.Size.x > _currentMaxSize.x)
                        _currentMaxSize.x = part.Size.x;

                    if (part.Size.y > _currentMaxSize.y)
                        _currentMaxSize.y = part.Size.y;
                }
            }

            float ALPHA_TIME              = 0.5f;
            // Half a second is kept free at the end, leaving at least 0.1 s for the reveal.
            float currentMaxFadeTime      = Mathf.Max(currentSubtitle.totalDuration - ALPHA_TIME, 0.1f);
            
            // Reveal time per character, capped: 3 s and 100 characters give 2.5 / 100 = 0.025,
            // while 10 s gives 0.095, which is capped to 0.03. With zero characters the float
            // division gives infinity, so the cap applies.
            timePerCharacter = Mathf.Min(currentMaxFadeTime / (totalTextCharacters), MAX_TIME_PER_CHARACTER);
            _currentMaxSize = GetSizeNoMargin(_currentMaxSize);
        }

        private TextPart GetTextInstance()
        {
            TextPart part;
            if (_availableTextIntances.Count > 0)
            {
                // A reused part keeps its text object and is only moved from the pool to the
                // active list.
                var item = _availableTextIntances[0];
                _availableTextIntances.RemoveAt(0);
                _activeTextIntances.Add(item);
                return item;
            }
            else
            {
                part = new TextPart();
                // A new part wraps a fresh clone of the template placed under the text container.
                part.Init(Instantiate(_textTemplate));
                part.TextInstance.rectTransform.SetParent(_textContainer, false);
                _activeTextIntances.Add(part);
                return part;
            }
        }

        protected Vector2 GetSize(Vector2 s)
        {
            // Clamps up to the minimum, then adds the margin: (300, 500) becomes (450, 500), then
            // (565, 615).
            s.x = Mathf.Max(s.x, MIN_WIDTH);
            s.y = Mathf.Max(s.y, MIN_HEIGHT);

            s.x += Margin.x;
            s.y += Margin.y;

            return s;
        }

        protected Vector2 GetSizeNoMargin(Vector2 s)
        {
            // Same clamp as GetSize, without the margin.
            s.x = Mathf.Max(s.x, MIN_WIDTH);
            s.y = Mathf.Max(s.y, MIN_HEIGHT);

            return s;
        }

        protected Vector2 GetMinSize()
        {
            // Returns StartSize, not MinSize.
            return StartSize;
        }
    }
}
