/*
 * Contract for a named camera angle that gives a position for a value t, plays for a conversation
 * ID, and stops.
 */
using DentedPixel;
using ObvoLin;
using ObvoLin.Easing;
using UnityEngine;

namespace MelvaTor {
	public interface IDialogCameraAngle {
		string angleName {get;}

		void GetAnglePosition(float t, out Vector3 pos);
		Transform transform{get;}

		void PlayAngle(int conversationID);
		
		void Stop();
	}
}
