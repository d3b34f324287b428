/*
 * Integer enum of actor states: None at zero, or Face_Player.
 */
using UnityEngine;

namespace MelvaTor {
	public enum GameActorState : int {
		None = 0,
		Face_Player,
	}
}
