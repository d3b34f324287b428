using UnityEngine;

namespace MelvaTor
{
	/// <summary>
	/// The icon an interaction shows; interactions only hand it on to the UI.
	/// </summary>
	[CreateAssetMenu(menuName = "MelvaTor/Interaction/Icon Settings")]
	public class InteractionIconSettings : ScriptableObject
	{
	}
}
