/*
 * Binds an actor's animation tree to its skeleton and keeps facing, visibility, draw order and
 * movement animation in step with the actor. Area focus loads the tree, from the actor's saved
 * copy when the tree is instantiated, binds it and turns on shadow ground collision; post-focus
 * applies the state's animation; unfocus unbinds and turns collision off. Each state entry saves
 * the tree back to the actor, so the next focus resumes from it.
 */
using ObvoLin.Animation;
using UnityEngine;
using UnityEngine.Events;

namespace MelvaTor
{
	public class GameActorAnimator : AnimationTreeBindingBehaviour, IRequireTravelNotification
	{
		[SerializeField]
		private GameActor m_actor;
		[SerializeField]
		private bool _rigFacingRight=true;
		[SerializeField]
		private ActorShadow _shadow;

		[SerializeField]
		private UnityEngine.Rendering.SortingGroup _sortingGroup;

		private FacingDirection m_currentDirection;

		public bool isVisible { get => skeleton.isVisible; }

		/// <summary>
		/// Audio plays only while the skeleton is visible.
		/// </summary>
		protected override bool playAudio => _playAudio && isVisible;

		protected override void Initialize()
		{
			currentDirection = FacingDirection.Right;
		}

		protected virtual AnimationTreeMovementCollection GetMovementMap()
		{
			return animationTree.defaultMovement;
		}

		public void SetVisible(bool v)
		{
			// Unchanged visibility returns early, so the audio loop is not restarted.
			if(isVisible == v) return;
			skeleton.SetVisible(v);

			if (_shadow) _shadow.SetVisible(v);

			// Checked after the change, so becoming visible starts the loop and hiding stops it.
			if (isVisible)
			{
				TryStartAudioLoop();
			}
			else
				StopAudioLoop();
		}

		FacingDirection currentDirection { 
			get 
			{
				return m_currentDirection;		
			} 
			set
			{
				m_currentDirection = value;
				
				// The skin is swapped per direction only when the mapping has a base skin.
				if(_animationMapping && _animationMapping.baseSkin)
					skeleton.skeleton.SetSkin(_animationMapping.baseSkin.GetSkin(m_currentDirection));
			}
		}

		protected override void ResolveSkin()
		{
			ResolveSkin(m_currentDirection);
		}

		public void AreaFocused(in AreaFocusData d)
		{
			if (animationTree)
			{
				if (instantiateTree && m_actor)
				{
					animationTree.LoadFromOther(m_actor);
				}
				else
					animationTree.LoadSelf();

				BindTree();
			}

			if(_shadow) _shadow.SetCollisionEnabled(true);
		}

		public void AreaPostFocused(in AreaFocusData d)
		{
			if(animationTree)
			{
				SetAnimationByState();
			}
		}

		public void AreaUnfocused(in AreaFocusData d)
		{
			UnbindTree();

			if (_shadow) _shadow.SetCollisionEnabled(false);
		}

		protected override void OnStateEntered(ObvoLin.Animation.AnimationState state, TransitionData transition, bool instant)
		{
			if (animationTree && instantiateTree && m_actor)
			{
				animationTree.SaveToOther(m_actor);
			}
		}

		public void SetDrawOrder(GameActorLayerData d)
		{
			_sortingGroup.sortingLayerName = d.SortingLayer;
			_sortingGroup.sortingOrder = d.SortingOrder;
		}

		public GameActorLayerData GetDrawOrder()
		{
			return new GameActorLayerData { SortingLayer = _sortingGroup.sortingLayerName, SortingOrder = _sortingGroup.sortingOrder };
		}

		public void SetToIdle()
		{

		}

		public void UpdateMovement(Vector2 moveDir)
		{
			// The actor's facing is copied before the tree updates, so the flip is in place when
			// the tree runs.
			if (!(currentDirection == m_actor.facingDirection))
			{
				SetCurrentDirection(m_actor.facingDirection, false, false, true);
			}

			UpdateTree(false);
		}

		void IRequireTravelNotification.OnWillTravelBackward()
		{
		}

		void IRequireTravelNotification.OnTraveledBackward()
		{
		}

		void IRequireTravelNotification.OnTraveledForward()
		{
			if(hasAnimationTree)
			{ 
				UpdateTree(true);
				SetAnimationByState();
			}
		}

		void IRequireTravelNotification.OnWillTravelForward()
		{
		}

		void SetCurrentDirection(FacingDirection d, bool instant, bool moving, bool useLastValid)
		{
			currentDirection = d;

			bool right = currentDirection == FacingDirection.Right;
			// Mirrors the rig when it faces the other way: a right-facing rig turned Left gets
			// ScaleX -1, and a left-facing rig turned Right also gets -1.
			bool fr = _rigFacingRight ? right : !right;

			skeleton.Skeleton.ScaleX = fr ? 1 : -1;
		}

		public void FaceDirectionChanged(FacingDirection dir, bool instant)
		{
			// Only instant changes flip here; others are picked up by UpdateMovement.
			if (instant)
			{
				SetCurrentDirection(dir, true, false, false);
			}
		}

		public override void SetMovementState(MovementState s)
		{
			var map = GetMovementMap();
			int movement = -1;
			switch (s)
			{
				case MovementState.Idle:
					movement = map.idle;
					break;
				case MovementState.Walk:
					movement = map.walk;
					break;
				case MovementState.Run:
					movement = map.run;
					break;
				case MovementState.Sprint:
					movement = map.sprint;
					break;
				// Sneak reuses the walk animation; a state not listed here passes -1 to SetState.
				case MovementState.Sneak:
					movement = map.walk;
					break;
			}

			animationTree.SetState(movement);
		}
	}
}
