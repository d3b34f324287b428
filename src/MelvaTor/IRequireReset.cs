/*
 * Contract for objects that reset with an area and reload save data.
 */
using UnityEngine;

namespace MelvaTor {
	public interface IRequireReset {
		void AreaReset();
		void LoadSaveData();
	}
}
