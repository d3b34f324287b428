/*
 * Abstract base for per-state actor components, with empty virtual hooks for state changes and
 * updates.
 */
using MelvaTor;
using UnityEngine;

namespace MelvaTor
{
	public abstract class ActorBaseState : MonoBehaviour
	{
		[SerializeField]
		protected GameActor _actor;

		public virtual void OnStateChanged(GameActorState from, GameActorState to) { }

		public virtual void OnUpdate(GameActorState state) { }
	}
}
