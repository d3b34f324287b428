/*
 * Contract to switch the enabled state, with an overload that also takes a save flag.
 */
using DentedPixel;
using ObvoLin;
using ObvoLin.Easing;
using UnityEngine;

namespace MelvaTor {
	public interface IEnable {
		void SetEnabled(bool e);
		void SetEnabled(bool e, bool save);
	}
}
