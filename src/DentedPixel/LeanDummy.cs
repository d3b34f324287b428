/*
 * Declares an empty class with only a parameterless constructor.
 */
using UnityEngine;

namespace DentedPixel {
	public class LeanDummy {
		public LeanDummy(){}
	}
}
