/*
 * Lays out a set of response bubbles in an arc beside the current speaker's subtitle and keeps
 * them following it. BuildResponses reuses bubbles whose choice is still offered, takes the others
 * from a pool or clones a template, orders them by choice index, links up/down navigation in a
 * loop and picks a selection. Each late frame, driven by ResponseMenu, CachePosition converts the
 * subtitle's world position to screen values, and PositionContainer eases the container and each
 * bubble toward their targets, switching sides at a screen bound. Container size is rebuilt in
 * _cachedSize through StartRebuild, AddContainerYSize and ResizeContainer, which have to be called
 * in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace ObvoLin.DialogSystem
{
        /// <summary>
        /// Acts as the select handler of every bubble it clones, so selection events for those
        /// bubbles arrive here.
        /// </summary>
        public class ResponseMenuBubbles : MonoBehaviour, IMySelectHandler
        {
                #region INSPECTOR_VAR
                [SerializeField] private UISelectionGroup _selectionGroup = null;

                [SerializeField] private ResponseMenu _parent;
                [SerializeField] private ResponseBubble _responseItemTemplate = null;

                [SerializeField] private RectTransform _responseContainer = null;
                [SerializeField] private CanvasGroup _group;

                /// <summary>
                /// Easing rate per second; PositionContainer multiplies it by frame time and caps
                /// the result at 1.
                /// </summary>
                [SerializeField] private float _followSpeed = 10f;

                /// <summary>
                /// Radius and per-index angle step of the arc used by PositionBubble.
                /// </summary>
                [SerializeField] private float _choicePositionRadius = 500f;
                [SerializeField] private float _degreesPerChoice = 5f;

                /// <summary>
                /// Vertical gap added between consecutive bubbles, never after the last one.
                /// </summary>
                [SerializeField] private float _spacing = 45f;
                [SerializeField] private float _selectedSpacing = 75f;

                /// <summary>
                /// Running layout size: AddContainerYSize accumulates the height, PositionBubble
                /// raises the width to the widest arc extent, and StartRebuild resets both.
                /// </summary>
                private Vector2 _cachedSize;

                /// <summary>
                /// Seconds for the fade from alpha 0 to 1 after the container becomes visible.
                /// </summary>
                [SerializeField] private float FadeDuration;
                private float _currentFadeTime;

                [SerializeField] private Vector2 _positionOffset;

                [SerializeField]
                private DialogActor _actor;
                #endregion
                public ResponseColorScheme disabledScheme => _disabledScheme;

                /// <summary>
                /// Bubbles currently shown, in choice-index order once BuildResponses finishes; the
                /// pool holds inactive bubbles waiting for reuse.
                /// </summary>
                private List<ResponseBubble> _responseItemInstances = new List<ResponseBubble>();
                private List<ResponseBubble> _responseItemPool = new List<ResponseBubble>();

                private bool _isVisible = false;
                /// <summary>
                /// Set when BuildResponses ran while hidden, so that the first late update also
                /// snaps instead of easing.
                /// </summary>
                private bool _positionInstantFirstFrame = false;

                #region ColorScheme

                [SerializeField]
                private ResponseColorScheme _disabledScheme;

                [SerializeField] private ResponseColorScheme _saidPreviouslyScheme;

                [SerializeField]
                private ResponseColorScheme[] _colorSchemes;

                private int _currentColorScheme = -1;

                #endregion

                private SubtitlePositionData _subtitlePositionData;
                private ChoiceDisplayData _displayData;

                public SubtitlePositionData subtitlePositionData => _subtitlePositionData;

                private Lipsync.SubtitlePosition GetSubtitlePosition()
                {
                        // The display data's position override wins when it is present and valid;
                        // otherwise the actor's subtitle position is used.
                        return _displayData.PositionOverride != null && _displayData.PositionOverride.isValid ? _displayData.PositionOverride.subtitlePosition : _actor.GetSubtitlePosition();
                }

                private ResponseColorScheme GetColorScheme(bool displayed)
                {
                        if (displayed) return _saidPreviouslyScheme;
                        else
                        {
                                _currentColorScheme++;
                                if (_currentColorScheme >= _colorSchemes.Length) _currentColorScheme = 0;
                                return _colorSchemes[_currentColorScheme];
                        }
                }

                void Start()
                {
                        // The template stays inactive; clones made from it are activated in
                        // AddResponse.
                        _responseItemTemplate.gameObject.SetActive(false);
                }

                #region IMySelectHandler
                void IMySelectHandler.OnMySelected(MySelectable selected, bool discrete, bool navigated)
                {
                        if (selected != null)
                        {
                                // Moving the selected bubble to the last sibling draws it over its
                                // neighbours; the next BuildResponses restores sibling order by
                                // choice index.
                                selected.rectTransform.SetAsLastSibling();
                        }
                }

                void IMySelectHandler.OnMySelected(MySelectableSprite selected, bool discrete, bool navigated)
                {
                }
                #endregion

                /// <summary>
                /// Raycast blocking follows visibility at once. Going from hidden to shown restarts
                /// the fade timer; any other call, shown to shown included, zeroes alpha, which
                /// Update then raises again from the timer on the next frame.
                /// </summary>
                public void SetVisible(bool v)
                {
                        _group.blocksRaycasts = v;

                        var wasVisible = _isVisible;
                        _isVisible = v;

                        if (v && !wasVisible)
                        {
                                _currentFadeTime = 0f;
                        }
                        else
                        {
                                _group.alpha = 0f;
                        }
                }

                void Update()
                {
                        if (_isVisible)
                        {
                                // Alpha is elapsed time over FadeDuration, clamped to 0..1: with a
                                // FadeDuration of 0.25, a bubble 0.1 s after showing has alpha
                                // 0.4.
                                float normalizedFade = Mathf.Clamp01(_currentFadeTime / FadeDuration);
                                _group.alpha = normalizedFade;
                                _currentFadeTime += Time.deltaTime;

                                for (int i = 0; i < _responseItemInstances.Count; i++)
                                {
                                        // Each bubble re-checks CanDisplay every visible frame, so
                                        // its lock state follows the conversation without a
                                        // rebuild.
                                        _responseItemInstances[i].UpdateChoice();
                                }
                        }
                }

                /// <summary>
                /// Called from ResponseMenu.LateUpdate; subtitle data is refreshed before
                /// positioning, so the container follows the speaker within the same frame.
                /// </summary>
                public void DoLateLateUpdate()
                {
                        if (!_isVisible) return;

                        CachePosition();

                        PositionContainer(_positionInstantFirstFrame);

                        // Instant placement lasts for one frame only.
                        _positionInstantFirstFrame = false;
                }

                public void ResetScroll()
                {

                }

                public void UpdateScroll()
                {
                }

                /// <summary>
                /// Deactivates and pools every bubble; pooled bubbles keep their parent and their
                /// select handler for reuse.
                /// </summary>
                public void CleanUpAll()
                {
                        for (int i = 0; i < _responseItemInstances.Count; i++)
                        {
                                _responseItemInstances[i].gameObject.SetActive(false);
                        }

                        _responseItemPool.AddRange(_responseItemInstances);
                        _responseItemInstances.Clear();
                }

                /// <summary>
                /// Keeps each bubble whose choice equals one in the new list, giving it the new
                /// index and marking it persisted; all others are deactivated and pooled. Example:
                /// with A, B and C shown and a new list of C and D, C keeps its bubble with index
                /// 0, while A and B are pooled.
                /// </summary>
                private void CleanUp(List<RuntimeDialogChoice> choices)
                {

                        List<ResponseBubble> _cleanBubbles = new List<ResponseBubble>();

                        int i = 0;

                        while (i < _responseItemInstances.Count)
                        {
                                int _matchingIndex = -1;

                                for (int j = 0; j < choices.Count; j++)
                                {
                                        if (choices[j].Choice.IsChoiceEqual(_responseItemInstances[i].choice.Choice))
                                        {
                                                _matchingIndex = j;
                                                break;
                                        }
                                }

                                if (_matchingIndex >= 0)
                                {
                                        _responseItemInstances[i].choiceIndex = _matchingIndex;
                                        _responseItemInstances[i].persisted = true;
                                }
                                else
                                {
                                        _responseItemInstances[i].gameObject.SetActive(false);

                                        _cleanBubbles.Add(_responseItemInstances[i]);
                                }

                                i++;
                        }

                        _responseItemPool.AddRange(_cleanBubbles);

                        // Removal happens after the scan, so the index walk over
                        // _responseItemInstances is not disturbed.
                        for (int j = 0; j < _cleanBubbles.Count; j++)
                        {
                                _responseItemInstances.Remove(_cleanBubbles[j]);
                        }
                }

                private bool ChoiceAllreadyDisplaying(RuntimeDialogChoice c)
                {
                        // True when a shown bubble already holds an equal choice, so
                        // BuildResponses adds only the new ones.
                        return _responseItemInstances.Find(item => item.choice.Choice.IsChoiceEqual(c.Choice));
                }

                /// <summary>
                /// wasVisible says whether the menu was already on screen; when it is false, the
                /// container is snapped into place at the end.
                /// </summary>
                public void BuildResponses(List<RuntimeDialogChoice> choices, bool wasVisible, ChoiceDisplayData data)
                {
                        _displayData = data;

                        // The selection is read before CleanUp, so a persisted bubble that was
                        // selected can stay selected.
                        var _currentSelected = (ResponseBubble)_selectionGroup.currentSelected;

                        CleanUp(choices);

                        // Resets _cachedSize before the layout pass below accumulates into it.
                        StartRebuild();

                        for (int i = 0; i < choices.Count; i++)
                        {
                                // A new bubble gets its position i in the new list as its
                                // choiceIndex; persisted bubbles received theirs in CleanUp.
                                if (!ChoiceAllreadyDisplaying(choices[i])) AddResponse(choices[i], i);
                        }

                        // Sorting by choiceIndex makes the list order match the order of the
                        // choices.
                        _responseItemInstances.Sort(new SortBubbles());

                        // force correct sibling hierarchy indices for selection groups
                        for (int i = 0; i < _responseItemInstances.Count; i++)
                        {
                                _responseItemInstances[i].transform.SetSiblingIndex(_responseItemInstances[i].choiceIndex);
                        }

                        EntriesRebuild();

                        // Navigation wraps: the last bubble's down target is the first bubble, and
                        // the first bubble's up target is the last.
                        if (_responseItemInstances.Count > 1)
                        {
                                for (int i = 0; i < _responseItemInstances.Count; i++)
                                {
                                        ResponseBubble _next = i < _responseItemInstances.Count - 1 ? _responseItemInstances[i + 1] : _responseItemInstances[0],
                                                       _thisBubble = _responseItemInstances[i];

                                        _thisBubble.SetSelectableDown(_next);
                                        _next.SetSelectableUp(_thisBubble);

                                        // Fixed at 1, so initial placement uses the right-side
                                        // arc; PositionContainer applies whichever side it picks
                                        // on later frames.
                                        float _dir = 1f;

                                        if (i == 0)
                                        {
                                                AddContainerYSize(_responseItemInstances[i].size.y / 2f, 0f, i < _responseItemInstances.Count - 1);
                                                // y is set just below the height gathered so far;
                                                // the x snap inside only happens for bubbles that
                                                // were not persisted.
                                                SetBubbleInitialPosition(_responseItemInstances[i], i, _responseItemInstances.Count, _dir, -(_cachedSize.y + _responseItemInstances[i].size.y / 2f));
                                                AddContainerYSize(_responseItemInstances[i].size.y, _spacing, i < _responseItemInstances.Count - 1);
                                        }
                                        else
                                        {
                                                SetBubbleInitialPosition(_responseItemInstances[i], i, _responseItemInstances.Count, _dir, -(_cachedSize.y + _responseItemInstances[i].size.y / 2f));
                                                AddContainerYSize(_responseItemInstances[i].size.y, _spacing, i < _responseItemInstances.Count - 1);
                                        }
                                }
                        }
                        else if (_responseItemInstances.Count == 1)
                        {
                                float _dir = 1f;

                                SetBubbleInitialPosition(_responseItemInstances[0], 0, _responseItemInstances.Count, _dir, -(_cachedSize.y + _responseItemInstances[0].size.y / 2f));
                                // With a single bubble, the container width is just that bubble's
                                // outer width.
                                _cachedSize.x = _responseItemInstances[0].bubbleSize.x;
                        }

                        ResizeContainer();

                        // select the first item
                        if (_responseItemInstances.Count > 0)
                        {
                                // The previous selection is kept if its bubble is still shown;
                                // otherwise the first bubble is selected.
                                if (!_responseItemInstances.Contains(_currentSelected))
                                {
                                        _selectionGroup.SetCurrentSelected(_responseItemInstances[0], true);
                                }
                        }


                        if (!wasVisible)
                        {
                                // A menu that was hidden is placed at once, rather than eased in
                                // from an old position.
                                PositionContainer(true);
                                _positionInstantFirstFrame = true;
                        }
                }

                /// <summary>
                /// _mult picks the side: 1 puts the container to the right of the subtitle centre
                /// by ResponseRadius plus _positionOffset.x, and -1 mirrors it to the left. Targets
                /// are eased at _normalizedSpeed; for example, _followSpeed 10 at 0.016 s per frame
                /// moves 16% of the remaining distance, while instant moves all of it.
                /// </summary>
                private void PositionContainer(bool instant)
                {
                        float _mult = 1f;
                        float _normalizedSpeed = Mathf.Min(_followSpeed * Time.deltaTime, 1f);

                        // The y offset adds half of the container's current height.
                        Vector2 _offset = new Vector2((_subtitlePositionData.ResponseRadius + _positionOffset.x) * _mult, _positionOffset.y + (_responseContainer.sizeDelta.y / 2));
                        Vector2 _targetPos = _subtitlePositionData.Center + _offset;

                        // override direction to other side
                        if (_parent.IsCrossingBounds(_targetPos, new Vector2(_subtitlePositionData.ResponseRadius + _positionOffset.x, _positionOffset.y + (_responseContainer.sizeDelta.y / 2)), _mult > 0 ? UIBase.ClampDirection.Right : UIBase.ClampDirection.Left))
                        {
                                // A single flip is made; the resulting position is then passed
                                // through ClampToScreen.
                                _mult *= -1;
                                _offset = new Vector2((_subtitlePositionData.ResponseRadius + _positionOffset.x) * _mult, _positionOffset.y + (_responseContainer.sizeDelta.y / 2));
                                _targetPos = _subtitlePositionData.Center + _offset;
                        }

                        Vector2 _pos = _responseContainer.anchoredPosition + (_targetPos - _responseContainer.anchoredPosition) * (instant ? 1f : _normalizedSpeed);

                        _responseContainer.anchoredPosition = _parent.ClampToScreen(_pos, _responseContainer.sizeDelta);

                        // Height is rebuilt every frame because a selected bubble counts at 1.5
                        // times its height. Example: heights 40, 60 and 40 with the middle one
                        // selected and spacing 45 add 40+45, 90+45 and 40, for a total of 260, and
                        // give y targets of -20, -130 and -240.
                        StartRebuild();

                        for (int i = 0; i < _responseItemInstances.Count; i++)
                        {
                                ResponseBubble _thisBubble = _responseItemInstances[i];

                                float _halfHeight = (_thisBubble.size.y * (_thisBubble.hasSelection ? 1.5f : 1f)) / 2f;
                                float _fullHeightWithMargin = (_thisBubble.size.y * (_thisBubble.hasSelection ? 1.5f : 1f));
                                float _yOffset = -(_cachedSize.y + _halfHeight);

                                if (i == 0)
                                {
                                        AddContainerYSize(_fullHeightWithMargin, 0f, i < _responseItemInstances.Count - 1);
                                        AddContainerYSize(0f, _spacing, i < _responseItemInstances.Count - 1);
                                }
                                else
                                {
                                        AddContainerYSize(_fullHeightWithMargin, _spacing, i < _responseItemInstances.Count - 1);
                                }

                                PositionBubble(_responseItemInstances[i], _normalizedSpeed, i, _responseItemInstances.Count, _mult, true, _yOffset);
                                // The arrow is re-aimed after each move, using the container's
                                // newly set position.
                                _responseItemInstances[i].AdjustArrow(_subtitlePositionData, _responseContainer.anchoredPosition);
                        }

                        ResizeContainer();
                }

                /// <summary>
                /// x snaps to the arc only for new bubbles, so persisted bubbles keep easing from
                /// where they are; y is always set to yPos.
                /// </summary>
                private void SetBubbleInitialPosition(ResponseBubble bubble, int index, int numBubbles, float dir, float yPos)
                {
                        if (!bubble.persisted) PositionBubble(bubble, 1f, index, numBubbles, dir, false, 0f);

                        Vector2 _anchored = bubble.rectTransform.anchoredPosition;

                        _anchored.y = yPos;

                        bubble.rectTransform.anchoredPosition = _anchored;
                }

                /// <summary>
                /// Target x lies on an arc. With dir 1, the default 500 radius and 5 degrees, and 3
                /// bubbles, indices 0, 1 and 2 give _rightIndex 1, 0 and -1; cos(-5°)*500-500 ≈
                /// -1.9 for the outer two and 0 for the middle, each plus half the bubble width. A
                /// dir below 0 adds 180 degrees and flips the signs, which mirrors the arc to the
                /// left.
                /// </summary>
                private void PositionBubble(ResponseBubble bubble, float easeSpeedNormalized, int index, int numBubbles, float dir, bool moveY, float targetY)
                {
                        float _dirOffsetPos = dir < 0 ? 180 : 0;
                        float _degreesPerChoice = dir < 0 ? this._degreesPerChoice : -this._degreesPerChoice;
                        float _radiusPerChoice = dir < 0 ? _choicePositionRadius : -_choicePositionRadius;

                        // Integer division: with 4 bubbles, _rightIndex runs 2, 1, 0, -1, so the
                        // outermost point falls on index 2.
                        int _rightIndex = (numBubbles / 2) - index;

                        float _choiceOffsetX = dir < 0 ? -bubble.bubbleSize.x / 2f : bubble.bubbleSize.x / 2f;
                        float _targetX = _choiceOffsetX + Mathf.Cos((_dirOffsetPos + (_rightIndex * _degreesPerChoice)) / 180f * Mathf.PI) * _choicePositionRadius + _radiusPerChoice;

                        // Width grows to twice the largest absolute x plus the bubble width, so
                        // _cachedSize.x covers the bubble on either side of the centre.
                        float _totWidth = (Mathf.Abs(_targetX) * 2) + bubble.bubbleSize.x;
                        if (_totWidth > _cachedSize.x) _cachedSize.x = _totWidth;

                        Vector2 anchor = bubble.rectTransform.anchoredPosition;
                        // Eased by the given fraction; a fraction of 1 snaps.
                        anchor.x = anchor.x + (_targetX - anchor.x) * easeSpeedNormalized;

                        if (moveY)
                        {
                                anchor.y = anchor.y + (targetY - anchor.y) * easeSpeedNormalized;
                        }

                        bubble.rectTransform.anchoredPosition = anchor;
                }

                private void CachePosition()
                {
                        _subtitlePositionData.WorldPosition = GetSubtitlePosition();

                        // Returns after storing an invalid world position, leaving the previous
                        // screen values in use.
                        if (!_subtitlePositionData.WorldPosition.isValid()) return;

                        _subtitlePositionData.Center = _parent.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position, true);
                        _subtitlePositionData.ScreenRadiusPosition = _parent.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position + _subtitlePositionData.WorldPosition.RadiusOffset, true);
                        // Radii are the screen x distance from Center to the point lying the world
                        // radius away along x.
                        _subtitlePositionData.Radius = (_parent.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position + new Vector3(_subtitlePositionData.WorldPosition.SubtitleRadius, 0), true) - _subtitlePositionData.Center).x;
                        _subtitlePositionData.ResponseRadius = (_parent.WorldToScreenPosition(_subtitlePositionData.WorldPosition.position + new Vector3(_subtitlePositionData.WorldPosition.ResponseRadius, 0), true) - _subtitlePositionData.Center).x;
                }

                /// <summary>
                /// Reuses the oldest pooled bubble when one exists; only a fresh clone gets its
                /// select handler set, and pooled bubbles keep the handler set when they were
                /// cloned.
                /// </summary>
                private void AddResponse(RuntimeDialogChoice choice, int responseNum)
                {
                        ResponseBubble _instance = null;

                        if (_responseItemPool.Count > 0)
                        {
                                _instance = _responseItemPool[0];
                                _responseItemPool.RemoveAt(0);
                        }
                        else
                        {
                                _instance = Instantiate(_responseItemTemplate, Vector3.zero, Quaternion.identity);
                                _instance.selectHandler = this;
                        }

                        AddEntry(_instance);

                        _instance.choiceIndex = responseNum;
                        // persisted false lets SetBubbleInitialPosition snap this bubble's x.
                        _instance.persisted = false;

                        _instance.gameObject.SetActive(true);

                        _instance.Init(
                                choice,
                                _parent
                                );

                        _responseItemInstances.Add(_instance);
                }

                public void StartRebuild()
                {
                        _cachedSize.Set(0f, 0f);
                }

                /// <summary>
                /// Adds s, and adds the spacing only when addSpacing is true; callers pass false
                /// for the last bubble.
                /// </summary>
                public void AddContainerYSize(float s, float spacing, bool addSpacing)
                {
                        _cachedSize.y += s;

                        if (addSpacing)
                        {
                                _cachedSize.y += spacing;
                        }
                }

                /// <summary>
                /// Applies the accumulated size; call it only after the StartRebuild and
                /// AddContainerYSize pass.
                /// </summary>
                public void ResizeContainer()
                {
                        _responseContainer.sizeDelta = _cachedSize;
                }

                public void AddEntry(ResponseBubble item)
                {
                        item.transform.SetParent(_responseContainer, false);
                }

                public void EntriesRebuild()
                {
                        _responseContainer.ForceUpdateRectTransforms();
                }

                private class SortBubbles : IComparer<ResponseBubble>
                {
                        public int Compare(ResponseBubble x, ResponseBubble y)
                        {
                                // Orders bubbles by ascending choiceIndex.
                                return x.choiceIndex.CompareTo(y.choiceIndex);
                        }
                }

                /// <summary>
                /// Colour set with plain and selected colours for background and text; inside this
                /// class the name ResponseColorScheme refers to this nested struct, so the scheme
                /// fields above are of this type.
                /// </summary>
                [Serializable]
                public struct ResponseColorScheme
                {
                        public Color NormalBackground, SelectedBackground;
                        public Color NormalText, SelectedText;
                }
        }
}
