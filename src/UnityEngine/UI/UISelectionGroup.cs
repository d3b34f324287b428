/*
 * Keeps one current selection and one cursor hover among registered UI items, and drives both from
 * Rewired input for player 0. With AlwaysUpdate set, Update runs three steps each frame:
 * navigation, submit and cancel; then cursor hit testing; then highlight motion. Without it, the
 * owner must call those steps itself. A SelectionMask on the group filters which cursor entries
 * can be hovered. Every selection or hover change notifies the old item, then the new one, then
 * raises SelectionChanged or HoverChanged with (new, previous). An optional RectTransform
 * highlight snaps or slides to the selected item's anchored position.
 */
using System;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
	/// <summary>
	///     Selection group for UI selectables; shows selected button outline.
	/// </summary>
	public class UISelectionGroup : MonoBehaviour
	{
		/// <summary>
		/// When false, Update does nothing and the owner must call DoUpdate, UpdateCursor and
		/// UpdateHighlightPosition itself.
		/// </summary>
		public bool AlwaysUpdate = false;
		public bool StopWhenPaused = false;
		/// <summary>
		/// The top hovered entry is also selected, cast to MySelectable; an entry that is not one
		/// casts to null, which clears the selection.
		/// </summary>
		public bool AutoSelectHovered;
		/// <summary>
		/// Only takes effect together with AutoSelectHovered: the selection is cleared when nothing
		/// is under the cursor.
		/// </summary>
		public bool AutoDeselectHovered;
		private MySelectable m_currentSelectable;
		private ICursorSelectable m_currentHovered;
		
		public MonoBehaviour CursorObj;
		private ICursor m_cursor;
		
		public RectTransform SelectionHighlight;
		public bool UpdateHighlight;
		/// <summary>
		/// Cached once in Awake, so a highlight assigned later is not seen by the highlight
		/// methods.
		/// </summary>
		private bool _hasHighlight;

		/*Keyboard Control*/
		private bool m_wasMoving = false;
		/// <summary>
		/// Latches after an accepted move, so a held direction moves only once until every
		/// navigation input is released.
		/// </summary>
		private bool m_moveUsed = false;
		/*End keyboard control*/
		
		[SerializeField]
		private SelectionMask _selectionMask = SelectionMask.Mask_1;
		
		public SelectionMask selectionMask => _selectionMask;

		private List<MySelectable> m_selectables = new List<MySelectable>();
		private List<ICursorSelectable> m_cursorSelectables = new List<ICursorSelectable>();
		/// <summary>
		/// Scratch list filled and cleared within each UpdateCursor call.
		/// </summary>
		private List<ICursorSelectable> m_sortedGraphics = new List<ICursorSelectable>();

		public MySelectable currentSelected => m_currentSelectable;

		public List<MySelectable> selectables => m_selectables;

		public ICursorSelectable currentHovered => m_currentHovered;

		public float HighlightMoveTime = 0.1f;
		private float _currentMoveTime;
		private Vector2 _highlightFromPos = Vector2.zero;

		/*Input*/
		public string NavigateHorizontal;
		public string NavigateVertical;
		public string SumbitAction;
		public string CancelAction;
		
		public bool gamePaused
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Default Rewired action ids, kept unless Start resolves a non-empty name to an id.
		/// </summary>
		private int navigateHorizontal = 2;
		private int navigateVertical = 3;
		private int submitBtn = 4;
		private int cancelBtn = 5;
		
		public UnityEvent<MySelectable, MySelectable> SelectionChanged;
		public UnityEvent<ICursorSelectable, ICursorSelectable> HoverChanged;

		private void Awake()
		{
			// If CursorObj does not implement ICursor, m_cursor stays null and UpdateCursor
			// returns at once.
			if (CursorObj && CursorObj is ICursor)
			{
				m_cursor = CursorObj as ICursor;
			}
			_hasHighlight = SelectionHighlight != null;
			// The highlight stays hidden until the first non-null selection.
			HideHighlight();
		}

		private void Start()
		{
			if (!string.IsNullOrEmpty(NavigateHorizontal))
			{
				navigateHorizontal = ReInput.mapping.GetActionId(NavigateHorizontal);
			}

			if (!string.IsNullOrEmpty(NavigateVertical))
			{
				navigateVertical = ReInput.mapping.GetActionId(NavigateVertical);
			}
			
			if (!string.IsNullOrEmpty(SumbitAction))
			{
				submitBtn = ReInput.mapping.GetActionId(SumbitAction);
			}
			
			if (!string.IsNullOrEmpty(CancelAction))
			{
				cancelBtn = ReInput.mapping.GetActionId(CancelAction);
			}
		}

		public void AddSelectionMask(SelectionMask m)
		{
			_selectionMask |= m;
		}

		public void RemoveSelectionMask(SelectionMask m)
		{
			_selectionMask &= ~m;
		}

		public void SetSelectionMask(SelectionMask m)
		{
			_selectionMask = m;
		}
		
		public void AddSelectable(MySelectable s)
		{
			// Removing first keeps one entry per item and moves a re-added item to the end.
			m_selectables.Remove(s);
			m_selectables.Add(s);
		}

		public void RemoveSelectable(MySelectable s)
		{
			m_selectables.Remove(s);
		}
		
		public void AddCursorSelectable(ICursorSelectable s)
		{
			m_cursorSelectables.Remove(s);
			m_cursorSelectables.Add(s);
		}

		public void RemoveCursorSelectable(ICursorSelectable s)
		{
			m_cursorSelectables.Remove(s);
		}

		private void Update()
		{
			if (!AlwaysUpdate) return;
			DoUpdate();
			UpdateCursor();
			UpdateHighlightPosition();
		}

		public void UpdateCursor()
		{
			if (m_cursor == null) return;
			// Collects the flags of every blocker hit so far in this call.
			SelectionMask masksToIgnore = default(SelectionMask);

			for (int i = 0; i < m_cursorSelectables.Count; i++)
			{
				// Entries with no selectable skip the interactable check.
				if (m_cursorSelectables[i].selectable != null)
				{
					if (!m_cursorSelectables[i].selectable.interactable)
						continue;
				}
				// Flags claimed by an earlier blocker are removed here. A blocker still passes if
				// its remaining flags meet the group mask; other entries sharing a claimed flag
				// are not collected below.
				SelectionMask mask = m_cursorSelectables[i].selectionMask & ~masksToIgnore;
				if (!mask.ContainsAnyFlags(selectionMask))
					continue;

				Graphic g = m_cursorSelectables[i].targetSelectionGraphic;
				// Skips graphics that are not drawn (depth -1), not raycast targets, or culled.
				if (g.depth == -1 || !g.raycastTarget || g.canvasRenderer.cull)
					continue;

				// A cheap rectangle test runs before the full Graphic.Raycast.
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, m_cursor.screenPosition, m_cursor.eventCamera))
					continue;

				if (g.Raycast(m_cursor.screenPosition, m_cursor.eventCamera))
				{
					// A blocker hit removes candidates already collected that share any of its
					// mask flags. Adding its flags to masksToIgnore keeps later entries that share
					// one from being collected, so a blocker shadows matching entries whatever their
					// order.
					if (m_cursorSelectables[i] is CursorBlocker)
					{
						//There can be multiple blockers
						m_sortedGraphics.RemoveAll(item => item.selectionMask.ContainsAnyFlags(m_cursorSelectables[i].selectionMask)); // Remove the entire mask
						masksToIgnore |= m_cursorSelectables[i].selectionMask;
					}
					else if (!m_cursorSelectables[i].selectionMask.ContainsAnyFlags(masksToIgnore))
					{
						m_sortedGraphics.Add(m_cursorSelectables[i]);
					}

					
				}
			}
			
			// alwaysOnTop entries sort first. Among entries alike in that, the one whose pivot is
			// nearest the cursor wins. Squared distance keeps the same order without a square
			// root: distances 3 and 4 compare as 9 and 16.
			m_sortedGraphics.Sort(
				(g1, g2) =>
				{
					if (g1.alwaysOnTop && !g2.alwaysOnTop)
					{
						return -1;
					}else if (g2.alwaysOnTop && !g1.alwaysOnTop)
						return 1;
					
					// Distances use world positions of the cursor and the graphic's pivot, not
					// screen points.
					float g1D = (m_cursor.position - g1.targetSelectionGraphic.rectTransform.position).sqrMagnitude;
					float g2D = (m_cursor.position - g2.targetSelectionGraphic.rectTransform.position).sqrMagnitude;
					return g1D.CompareTo(g2D);
				});
			
			// After the sort, index 0 is the entry that wins the hover.
			if (m_sortedGraphics.Count > 0)
			{
				SetCurrentHovered(m_sortedGraphics[0]);
				if (AutoSelectHovered)
				{
					SetCurrentSelected(m_sortedGraphics[0] as MySelectable, false, false);
				}
			}
			else
			{
				SetCurrentHovered(null);
				if (AutoSelectHovered && AutoDeselectHovered)
				{
					SetCurrentSelected(null, false, false);
				}
			}
			m_sortedGraphics.Clear();
		}

		public void DoNavigation()
		{
			
			Player player = ReInput.players.GetPlayer(0);
			
			// True while any navigation button is held in either direction.
			bool moving = player.GetButton(navigateVertical)
				|| player.GetButton(navigateHorizontal)
				|| player.GetNegativeButton(navigateVertical)
				|| player.GetNegativeButton(navigateHorizontal);

			if (moving && !m_moveUsed)
			{
				AxisEventData axisData = new AxisEventData(EventSystem.current);
				axisData.moveVector = new Vector2(player.GetAxis(navigateHorizontal), player.GetAxis(navigateVertical));
				// The larger axis picks the direction, and a tie goes to vertical: (0.5, 0.5)
				// gives Up and (0, 0) gives Down.
				if (Mathf.Abs(axisData.moveVector.x) > Mathf.Abs(axisData.moveVector.y))
				{
					//Horizontal
					if (axisData.moveVector.x > 0)
						axisData.moveDir = MoveDirection.Right;
					else
						axisData.moveDir = MoveDirection.Left;
				}
				else
				{
					if (axisData.moveVector.y > 0)
						axisData.moveDir = MoveDirection.Up;
					else
						axisData.moveDir = MoveDirection.Down;
				}

				// Stays false when OnMove rejects the move, so a held input retries on later
				// frames.
				m_moveUsed = DoNavigation(axisData);
			}
			else if (!moving)
			{
				m_moveUsed = false;
			}

			m_wasMoving = moving;
		}

		public bool DoSubmit()
		{
			Player player = ReInput.players.GetPlayer(0);
			// True only on the frame the button goes down.
			if (player.GetButtonDown(submitBtn))
			{
				Submit();
				return true;
			}

			return false;
		}

		public void Submit()
		{
			if (m_currentSelectable != null)
			{
				m_currentSelectable.OnSubmit(null);
			}
		}

		public bool DoCancel()
		{
			Player player = ReInput.players.GetPlayer(0);
			if (player.GetButtonDown(cancelBtn))
			{
				// Returns whatever the selected item's OnCancel reports, or false when nothing is
				// selected.
				return Cancel();
			}

			return false;
		}

		public bool Cancel()
		{
			if (m_currentSelectable != null)
			{
				return m_currentSelectable.OnCancel(null);
			}

			return false;
		}

		public void DoUpdate()
		{
			if (StopWhenPaused && gamePaused)
				return;

			DoNavigation();
			// Cancel is checked only when submit did not fire this frame.
			if (!DoSubmit())
			{
				DoCancel();
			}
		}
		
		private bool DoNavigation(AxisEventData ax)
		{
			if (!m_currentSelectable) return false;
			// The item decides the target itself, given the whole registered list.
			return m_currentSelectable.OnMove(ax, m_selectables);
		}

		public void SetCurrentSelected(MySelectable s, bool discrete, bool navigated=false)
		{
			// Selecting the current item again raises no callbacks and no event.
			if (s == m_currentSelectable) return;

			MySelectable prev = m_currentSelectable;
			// Without a previous item the highlight snaps rather than slides.
			bool hasPrev = false;

			if (m_currentSelectable != null)
			{
				m_currentSelectable.OnDeselect(null);
				hasPrev = true;
			}

			m_currentSelectable = s;
			
			if(m_currentSelectable != null)
			{
				m_currentSelectable.OnSelect(null, discrete, navigated);
				// The new item is selected before the highlight moves, and the event is raised
				// only after both.
				SetHighlightPosition(discrete, hasPrev);
			}
			else
			{
				HideHighlight();
			}
			
			
			SelectionChanged.Invoke(m_currentSelectable, prev);
		}
		
		private void SetCurrentHovered(ICursorSelectable s)
		{
			// A repeated hover target raises no callbacks and no event.
			if (s == m_currentHovered) return;

			
			ICursorSelectable prev = m_currentHovered;
			if (m_currentHovered != null)
			{
				m_currentHovered.CursorOut();
			}

			m_currentHovered = s;
			if (m_currentHovered != null)
			{
				m_currentHovered.CursorOver();
			}

			HoverChanged.Invoke(m_currentHovered, prev);
		}

		private void HideHighlight()
		{
			if (!_hasHighlight)
				return;
			SelectionHighlight.gameObject.SetActive(false);
		}

		private void SetHighlightPosition(bool discrete, bool hasPrev)
		{
			if (!_hasHighlight)
				return;
			// Setting the timer to HighlightMoveTime makes t equal 1, so UpdateHighlightPosition
			// keeps the highlight pinned to the target.
			if (discrete || !UpdateHighlight || !hasPrev)
			{
				SelectionHighlight.anchoredPosition = m_currentSelectable.rectTransform.anchoredPosition;
				_currentMoveTime = HighlightMoveTime;
			}
			else
			{
				// The slide starts from wherever the highlight is now, so retargeting mid-slide
				// continues smoothly.
				_highlightFromPos = SelectionHighlight.anchoredPosition;
				_currentMoveTime = 0;
			}

			if (!SelectionHighlight.gameObject.activeSelf)
			{
				SelectionHighlight.gameObject.SetActive(true);
			}
		}

		public void UpdateHighlightPosition()
		{
			if (!_hasHighlight || !UpdateHighlight) return;
			if (m_currentSelectable == null)
				return;
			_currentMoveTime += Time.deltaTime;
			// With HighlightMoveTime 0.1, after 0.05 s t is 0.5 and the highlight sits halfway.
			float t = Mathf.Clamp01(_currentMoveTime / HighlightMoveTime);
			if (t < 1)
			{
				// The target position is read every frame, so a moving item is followed.
				SelectionHighlight.anchoredPosition =
					_highlightFromPos + (m_currentSelectable.rectTransform.anchoredPosition - _highlightFromPos) * t;
			}
			else
			{
				SelectionHighlight.anchoredPosition = m_currentSelectable.rectTransform.anchoredPosition;
			}
		}
	}

	public static class SelectionMaskUtils
	{
		/// <summary>
		/// True when the two masks share at least one flag; an empty mask on either side gives
		/// false.
		/// </summary>
		public static bool ContainsAnyFlags(this SelectionMask layer, SelectionMask flags)
		{
			return (layer & flags) != 0;
		}
	}
}
