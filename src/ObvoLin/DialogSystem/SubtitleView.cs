/*
 * Manages the on-screen subtitles. DisplaySubtitle hands out an increasing id, takes a pooled or
 * new display of the right type, shows the subtitle and orders the displays by priority, and
 * HideSubtitle hides displays by id. LateUpdate caches blockers and drives every visible display;
 * like HideSubtitle, it moves hidden displays back into the pool. The view shows only when it is
 * set visible and has at least one active subtitle. Changes to the clamp-to-side and minigame
 * flags are pushed to every active display.
 */
using System.Collections.Generic;
using System.Linq;
using MelvaTor;
using ObvoLin.Lipsync;
using UnityEngine.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Placement data for one subtitle that pairs its world position with screen-space values.
    /// </summary>
    public struct SubtitlePositionData
    {
        public SubtitlePosition WorldPosition;
        public Vector2 ScreenPosition;
        public Vector2 ScreenRadiusPosition;
        public Vector2 Center;
        public Vector2 PrevCenter;

        public Vector2 Offset;
        public float Radius;
        public float ResponseRadius;

        public Vector2 offsetCenter => Center + Offset;

        /// <summary>
        /// Valid only when a world position exists and reports itself as valid.
        /// </summary>
        public bool IsValid()
        {
            return WorldPosition != null && WorldPosition.isValid();
        }
    }

    public class SubtitleView : UIBase
    {
        [SerializeField] private TalkingBubble _speechBubbleTemplate;
        [SerializeField] private StaticSubtitle _staticSubTemplate;
        
        private bool _hasActiveSubtitles;
        private bool _isVisible;

        private List<SubtitleBase> _availableSubtitleInstances = new List<SubtitleBase>();
        private List<SubtitleBase> _activeSubtitleInstances = new List<SubtitleBase>();

        private TalkingBubbleSorter _bubbleSorter = new TalkingBubbleSorter();

        /// <summary>
        /// True when any visible active subtitle carries valid skip data.
        /// </summary>
        public bool isSkipVisible
        {
            get
            {
                for (int i = 0; i < _activeSubtitleInstances.Count; i++)
                {
                    if (!_activeSubtitleInstances[i].isVisible)
                        continue;

                    if (_activeSubtitleInstances[i].currentSubtitle.SkipData.IsValid)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Incremented before use, so the first id handed out is 1.
        /// </summary>
        private int m_currentSubtitleID = 0;
        private Dictionary<int, Subtitle> _queuedSubtitles = new Dictionary<int, Subtitle>();

        private bool _clampToSide = false;
        private bool _minigameActive = false;

        /// <summary>
        /// Clamping applies when either flag is set, and arrows show only when neither flag is set.
        /// </summary>
        public bool clampToSide => _clampToSide || _minigameActive;
        public bool displaySubtitleArrows => !_clampToSide && !_minigameActive;

        public void SetClampToSide(bool v)
        {
            _clampToSide = v;

            // Each active display rechecks its visibility against the new clamp state.
            for (int i = 0; i < _activeSubtitleInstances.Count; i++)
            {
                _activeSubtitleInstances[i].ClampToSideChanged(this);
            }
        }

        public void SetMinigameActive(bool a)
        {
            _minigameActive = a;

            for (int i = 0; i < _activeSubtitleInstances.Count; i++)
            {
                _activeSubtitleInstances[i].ClampToSideChanged(this);
            }
        }

        public void OnResetGame()
        {
            TalkingBubble.ShowSkipTutorial = false;
        }

        private void Start()
        {
            // The view starts hidden until a subtitle is active, even though its visible flag is
            // on.
            SetHasActiveSubs(false);
            SetVisible(true);

            // Both templates hide themselves and their text templates before any clone is made
            // from them.
            _speechBubbleTemplate.Init();
            _staticSubTemplate.Init();

            DialogSystemInternal.RegisterSubtitleView(this);
        }

        private void SetHasActiveSubs(bool v)
        {
            _hasActiveSubtitles = v;
            RefreshVisibility();
        }

        public void SetVisible(bool v)
        {
            _isVisible = v;
            RefreshVisibility();
        }

        private void RefreshVisibility()
        {
            // Alpha is 1 only when both flags are true.
            _group.alpha = _isVisible && _hasActiveSubtitles ? 1 : 0;
        }

        private SubtitleBase GetSubtitleText(SubtitleType t)
        {
            // Default is treated as Static.
            if (t == SubtitleType.Default)
                t = SubtitleType.Static;

            // Reuses the first pooled display of the same type.
            SubtitleBase subtitle = _availableSubtitleInstances.Find(item => item.subtitleType == t);
            if (subtitle == null)
            {
                switch (t)
                {
                    case SubtitleType.Static:
                        subtitle = Instantiate(_staticSubTemplate);
                        subtitle.transform.SetParent(_staticSubTemplate.container, false);
                        break;
                    default:
                        // Any type other than Static clones the speech bubble.
                        subtitle = Instantiate(_speechBubbleTemplate);
                        subtitle.transform.SetParent(_speechBubbleTemplate.container, false);
                        break;
                }
            }
            else
            {
                _availableSubtitleInstances.Remove(subtitle);
            }

            _activeSubtitleInstances.Add(subtitle);
            return subtitle;
        }

        public int DisplaySubtitle(Subtitle s)
        {
            m_currentSubtitleID++;

            int id = m_currentSubtitleID;

            // An empty text still uses up an id but shows nothing, so hiding that id later matches
            // no display.
            if (string.IsNullOrEmpty(s.Text))
                return id;

            GetSubtitleText(s.SubtitleType).Show(s, id, displaySubtitleArrows);
            SetHasActiveSubs(true);

            if (_activeSubtitleInstances.Count > 1)
            {
                // Sorted by ascending priority, so higher-priority displays get later sibling
                // indices and draw over lower ones.
                _activeSubtitleInstances.Sort(_bubbleSorter);
                for (int i = 0; i < _activeSubtitleInstances.Count; i++)
                {
                    _activeSubtitleInstances[i].transform.SetSiblingIndex(i);
                }
            }

            return id;
        }

        public void HideSubtitle(int id, bool skipped = false)
        {
            bool hasAny = false;
            for (int i = 0; i < _activeSubtitleInstances.Count; i++)
            {
                if (_activeSubtitleInstances[i].subtitleID == id)
                {
                    _activeSubtitleInstances[i].SetVisible(false, skipped);
                }
                // Checked after the hide, so hasAny ends true only if some display stays visible.
                hasAny |= _activeSubtitleInstances[i].isVisible;
            }

            // Every hidden display returns to the pool, not only the one with this id, and
            // Contains prevents duplicates.
            _activeSubtitleInstances.RemoveAll(item =>
            {
                if (!item.isVisible)
                {
                    if (!_availableSubtitleInstances.Contains(item))
                    {
                        _availableSubtitleInstances.Add(item);
                    }
                    return true;
                }

                return false;
            });

            SetHasActiveSubs(hasAny);
        }

        private void LateUpdate()
        {
            // Blockers are cached before any display updates.
            CacheBlockers();
            
            for (int i = 0; i < _activeSubtitleInstances.Count; i++)
            {
                if (!_activeSubtitleInstances[i].isVisible)
                    continue;

                _activeSubtitleInstances[i].DoLateUpdate(this);
            }

            // Displays that hid themselves this frame, such as a static subtitle whose time ran
            // out, go back to the pool.
            _activeSubtitleInstances.RemoveAll(item =>
            {
                if (!item.isVisible)
                {
                    if (!_availableSubtitleInstances.Contains(item))
                    {
                        _availableSubtitleInstances.Add(item);
                    }
                    return true;
                }

                return false;
            });
        }

        private class TalkingBubbleSorter : IComparer<SubtitleBase>
        {
            public int Compare(SubtitleBase x, SubtitleBase y)
            {
                var xS = x.currentSubtitle;
                // Compares by Priority only, in ascending order.
                return xS.Priority.CompareTo(y.currentSubtitle.Priority);
            }
        }
    }
}
