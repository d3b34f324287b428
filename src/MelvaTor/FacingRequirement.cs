/*
 * Integer enum of facing requirements: None at zero, then Towards, Left or Right.
 */
using UnityEngine;

namespace MelvaTor {
	public enum FacingRequirement : int {
		None = 0,
		Towards,
		Left,
		Right
	}
}
