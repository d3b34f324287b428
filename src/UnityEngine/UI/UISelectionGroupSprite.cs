/*
 * Keeps one current selection among registered sprite-based items and drives it from Rewired input
 * for player 0, the same way the RectTransform group does. It does no cursor hit testing. Its
 * highlight follows world-space Transform positions rather than anchored positions. Submit and
 * cancel read fixed action ids instead of mapped names. With AlwaysUpdate set, Update runs
 * navigation, submit and cancel, then highlight motion. A selection change deselects the old item,
 * selects the new one and raises SelectionChanged with (new, previous).
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class UISelectionGroupSprite : MonoBehaviour
	{
		/// <summary>
		/// When false, the owner must call DoUpdate and UpdateHighlightPosition itself.
		/// </summary>
		public bool AlwaysUpdate = false;
		public bool StopWhenPaused = false;
		
		public bool AutoSelectHovered;
		public bool AutoDeselectHovered;
		private MySelectableSprite m_currentSelectable;
		
		public MonoBehaviour CursorObj;
		private ICursor m_cursor;
		
		public Transform SelectionHighlight;
		public bool UpdateHighlight;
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

		private List<MySelectableSprite> m_selectables = new List<MySelectableSprite>();

		public MySelectableSprite currentSelected => m_currentSelectable;

		public List<MySelectableSprite> selectables => m_selectables;

		public float HighlightMoveTime = 0.1f;
		private float _currentMoveTime;
		/// <summary>
		/// Vector3 because the highlight slides in world space.
		/// </summary>
		private Vector3 _highlightFromPos = Vector3.zero;

		/*Input*/
		public string NavigateHorizontal;
		public string NavigateVertical;
		
		public bool gamePaused
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Default action ids, replaced in Start only when a non-empty name is given.
		/// </summary>
		private int navigateHorizontal = 2;
		private int navigateVertical = 3;

		public UnityEvent<MySelectableSprite, MySelectableSprite> SelectionChanged;
		public UnityEvent<ICursorSelectable, ICursorSelectable> HoverChanged;

		private void Awake()
		{
			if (CursorObj && CursorObj is ICursor)
			{
				m_cursor = CursorObj as ICursor;
			}
			// Cached once, so a highlight assigned after Awake is ignored.
			_hasHighlight = SelectionHighlight != null;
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
		
		public void AddSelectable(MySelectableSprite s)
		{
			// Removing first keeps one entry per item and moves a re-added item to the end.
			m_selectables.Remove(s);
			m_selectables.Add(s);
		}

		public void RemoveSelectable(MySelectableSprite s)
		{
			m_selectables.Remove(s);
		}

		private void Update()
		{
			if (!AlwaysUpdate) return;
			DoUpdate();
			UpdateHighlightPosition();
		}

		public void DoNavigation()
		{
			
			Player player = ReInput.players.GetPlayer(0);
			
			bool moving = player.GetButton(navigateVertical)
			              || player.GetButton(navigateHorizontal)
			              || player.GetNegativeButton(navigateVertical)
			              || player.GetNegativeButton(navigateHorizontal);

			if (moving && !m_moveUsed)
			{
				AxisEventData axisData = new AxisEventData(EventSystem.current);
				axisData.moveVector = new Vector2(player.GetAxis(navigateHorizontal), player.GetAxis(navigateVertical));
				// The larger axis wins and a tie goes to vertical: (0.5, 0.5) gives Up.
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

				// Stays false when the move is rejected, so a held input retries on later frames.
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
			// Uses fixed action id 4; this class has no mapped submit name.
			if (player.GetButtonDown(4))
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
			// Uses fixed action id 5 for cancel.
			if (player.GetButtonDown(5))
			{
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
			// Cancel is checked only when submit did not fire.
			if (!DoSubmit())
			{
				DoCancel();
			}
		}
		
		private bool DoNavigation(AxisEventData ax)
		{
			if (!m_currentSelectable) return false;
			return m_currentSelectable.OnMove(ax, m_selectables);
		}

		public void SetCurrentSelected(MySelectableSprite s, bool discrete, bool navigated=false)
		{
			// Selecting the current item again does nothing.
			if (s == m_currentSelectable) return;

			MySelectableSprite prev = m_currentSelectable;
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
				SetHighlightPosition(discrete, hasPrev);
			}
			else
			{
				HideHighlight();
			}
			
			
			SelectionChanged.Invoke(m_currentSelectable, prev);
		}

		/// <summary>
		/// Re-runs OnSelect on the current item as discrete and not navigated, with no deselect, no
		/// event and no highlight move.
		/// </summary>
		public void RefreshSelected()
		{
			if (m_currentSelectable != null)
			{
				m_currentSelectable.OnSelect(null, true, false);
			}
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
			// The highlight snaps when the change is discrete, sliding is off, or nothing was
			// selected before.
			if (discrete || !UpdateHighlight || !hasPrev)
			{
				SelectionHighlight.position = m_currentSelectable.transform.position;
				_currentMoveTime = HighlightMoveTime;
			}
			else
			{
				// The slide starts from the highlight's current world position.
				_highlightFromPos = SelectionHighlight.position;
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
			// With HighlightMoveTime 0.1, after 0.025 s t is 0.25, a quarter of the way.
			float t = Mathf.Clamp01(_currentMoveTime / HighlightMoveTime);
			if (t < 1)
			{
				SelectionHighlight.position =
					_highlightFromPos + (m_currentSelectable.transform.position - _highlightFromPos) * t;
			}
			else
			{
				SelectionHighlight.position = m_currentSelectable.transform.position;
			}
		}
	}
}
