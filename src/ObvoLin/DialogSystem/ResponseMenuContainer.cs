/*
 * Builds and lays out a vertical list of dialog response items from a list of choices, and reuses
 * deactivated items from a pool. BuildResponses clears the old list, places one item per choice in
 * order, links up and down navigation in a loop, adds up the item heights into the container size
 * and selects the first item. While shown, Update fades the canvas group in over FadeDuration.
 * UpdateScroll, when called, slides the container so the selected item stays in the middle band of
 * the mask. Scrolling works only when both the mask and the layout group are assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObvoLin.DialogSystem
{
    public class ResponseMenuContainer : MonoBehaviour
    {
        [SerializeField] private UISelectionGroup       _selectionGroup = null;
        [SerializeField] private ResponseMenuItem       _responseItemTemplate = null;
        [SerializeField] private RectTransform          _responseContainer = null;
        [SerializeField] private VerticalLayoutGroup    _responseContainerLayout = null;

        [SerializeField] private RectTransform          _maskContainer = null;
        /// <summary>
        /// Target anchored y of the container; UpdateScroll eases toward it and ResetScroll jumps
        /// straight to it.
        /// </summary>
        private float       _scrollTarget       = 0;
        [SerializeField] private float              _scrollSpeed        = 10;

        [SerializeField] private ResponseMenu       _parent = null;
        /// <summary>
        /// Items currently shown, in choice order, so list indices match the choice indices passed
        /// to AddResponse.
        /// </summary>
        private List<ResponseMenuItem> _responseItemInstances = new List<ResponseMenuItem>();
        /// <summary>
        /// Deactivated items kept for reuse; items are moved here instead of being destroyed.
        /// </summary>
        private List<ResponseMenuItem> _responseItemPool      = new List<ResponseMenuItem>();

        [SerializeField] private CanvasGroup        _group = null;
        private bool                                _scrollEnabled = false;
        /// <summary>
        /// Running height total built by StartRebuild and AddContainerSize, then applied by
        /// ResizeContainer.
        /// </summary>
        private float                               _cachedSize    = 0;

        [SerializeField] private float      FadeDuration        = 0;
        private float                       _currentFadeTime    = 0;

        private bool _isVisible = false;

        private void Start()
        {
            // The template stays inactive so only its clones appear in the list.
            _responseItemTemplate.gameObject.SetActive(false);

            _scrollEnabled = _maskContainer != null && _responseContainerLayout != null;
        }

        public void SetVisible(bool v)
        {
            _group.blocksRaycasts = v;
            _isVisible            = v;
            
            if (v)
            {
                // Restarting the fade clock makes Update ramp alpha from 0 up to 1 over
                // FadeDuration.
                _currentFadeTime = 0;
            }
            else
            {
              // Hiding is instant, and Update stops writing alpha while not visible, so this 0
              // stays.
              _group.alpha = 0;  
            }
        }

        private void Update()
        {
            if (_isVisible)
            {
                // Alpha is the elapsed fraction of the fade, clamped to 0..1; 0.15 s into a 0.3 s
                // fade gives 0.5.
                float a = Mathf.Clamp01(_currentFadeTime / FadeDuration);
                _group.alpha = a;

                _currentFadeTime += Time.deltaTime;
            }
        }

        public void ResetScroll()
        {
            if (!_scrollEnabled)
                return;

            _scrollTarget = 0;

            Vector2 position = _responseContainer.anchoredPosition;
            position.y = _scrollTarget;
            _responseContainer.anchoredPosition = position;
        }

        public void UpdateScroll()
        {
            if (!_scrollEnabled)
                return;

            // No scrolling is needed when the whole list fits inside the mask.
            if (_responseContainer.sizeDelta.y <= _maskContainer.sizeDelta.y)
            {
                return;
            }

            if (!_selectionGroup.currentSelected)
                return;

            float cSize    = _maskContainer.sizeDelta.y;
            float cAnchor  = Mathf.Abs(_selectionGroup.currentSelected.rectTransform.anchoredPosition.y);
            float cItemSize = _selectionGroup.currentSelected.rectTransform.sizeDelta.y;
            
            // Centre of the selected item measured from the top of the visible area, since a
            // positive container y has moved the list up; an item at y -500 with height 50 and
            // container y 0 gives 525.
            float cActualPos = Mathf.Max(0, cAnchor + cItemSize / 2 - _responseContainer.anchoredPosition.y);

            // Retarget only when the item centre leaves the band from 30% to 70% of the mask
            // height; for a 400 mask that band is 120 to 280, so 525 retargets.
            if (cActualPos > _maskContainer.sizeDelta.y * 0.7f || cActualPos < _maskContainer.sizeDelta.y * 0.3f)
            {
                // Scrolls so the item bottom plus half an item meets the mask bottom, never below
                // zero: 500 + 75 - 400 = 175 in the example.
                _scrollTarget = Mathf.Max(0, cAnchor + cItemSize * 1.5f - _maskContainer.sizeDelta.y);
            }
            
            var pos = _responseContainer.anchoredPosition;
            // Frame-rate-scaled easing: each frame covers scrollSpeed times deltaTime of the
            // remaining distance, e.g. 10 * 0.016 = 16%, clamped to 1 so it never overshoots.
            pos.y = Mathf.Lerp(pos.y, _scrollTarget, Mathf.Clamp01(_scrollSpeed * Time.deltaTime));

            _responseContainer.anchoredPosition = pos;
        }

        public void CleanUp()
        {
            for (int i = 0; i < _responseItemInstances.Count; i++)
            {
                _responseItemInstances[i].gameObject.SetActive(false);
            }

            // Hidden items go to the pool before the instance list is cleared, so AddResponse can
            // reuse them.
            _responseItemPool.AddRange(_responseItemInstances);
            _responseItemInstances.Clear();
        }

        public void BuildResponses(List<DialogChoice> choices)
        {
            CleanUp();

            // The size total starts from the layout padding, and items then add their heights.
            StartRebuild();

            for (int i = 0; i < choices.Count; i++)
            {
                AddResponse(choices[i], i);
            }

            // The container's rect transforms are forced to update before item heights are read
            // below.
            EntriesRebuild();

            // A single item gets no navigation links; only its size is added.
            if (_responseItemInstances.Count == 1)
            {
                AddContainerSize(_responseItemInstances[0].rectTransform.sizeDelta.y, false);
            }
            else if (_responseItemInstances.Count > 1)
            {
                for (int i = 0; i < _responseItemInstances.Count; i++)
                {
                    // Navigation wraps: on the final pass the last item's down leads to the first
                    // item, and the first item's up leads to the last.
                    ResponseMenuItem next = i < _responseItemInstances.Count - 1 ? _responseItemInstances[i + 1] : _responseItemInstances[0];
                    _responseItemInstances[i].SetSelectableDown(next);
                    next.SetSelectableUp(_responseItemInstances[i]);

                    // Spacing is added after every item except the last. With padding 10 + 10,
                    // three items of 40 and spacing 5, the total is 20 + 40 + 5 + 40 + 5 + 40 =
                    // 150.
                    AddContainerSize(
                        _responseItemInstances[i].rectTransform.sizeDelta.y,
                        i < _responseItemInstances.Count - 1);
                }
            }

            ResizeContainer();

            if (_responseItemInstances.Count > 0)
            {
                _selectionGroup.SetCurrentSelected(_responseItemInstances[0], true);
            }
        }

        private void AddResponse(DialogChoice choice, int responseNum)
        {
            ResponseMenuItem item;
            // Takes from the front of the pool and creates a new clone only when the pool is
            // empty.
            if (_responseItemPool.Count > 0)
            {
                item = _responseItemPool[0];
                _responseItemPool.RemoveAt(0);
            }
            else
            {
                item = Instantiate(_responseItemTemplate, Vector3.zero, Quaternion.identity);
            }

            AddEntry(item);
            // Sibling index follows the choice index, so the layout order matches the choices
            // list.
            item.transform.SetSiblingIndex(responseNum);
            item.gameObject.SetActive(true);
            // Init runs after activation and gives the item its choice text and the menu it
            // reports to.
            item.Init(choice, _parent);
            _responseItemInstances.Add(item);
        }

        public void StartRebuild()
        {
            if (_responseContainerLayout)
            {
                _cachedSize = _responseContainerLayout.padding.top;
                _cachedSize += _responseContainerLayout.padding.bottom;  
            }
        }

        public void AddContainerSize(float s, bool addSpacing)
        {
            _cachedSize += s;

            if (addSpacing && _responseContainerLayout)
            {
                _cachedSize += _responseContainerLayout.spacing;
            }
        }

        public void ResizeContainer()
        {
            // Only the height changes; the width keeps its current value.
            Vector2 size = _responseContainer.sizeDelta;
            size.y = _cachedSize;

            _responseContainer.sizeDelta = size;
        }

        public void AddEntry(ResponseMenuItem item)
        {
            // Passing false for worldPositionStays keeps the item's local layout values instead of
            // its world position.
            item.transform.SetParent(_responseContainer, false);
        }

        public void EntriesRebuild()
        {
            _responseContainer.ForceUpdateRectTransforms();
        }
    }
}
