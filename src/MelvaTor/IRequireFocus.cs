/*
 * Four area focus callbacks, each receiving AreaFocusData by read-only reference.
 */
namespace MelvaTor
{
	public interface IRequireFocus
	{
		void AreaPreFocused(in AreaFocusData d);
		void AreaFocused(in AreaFocusData d);
		void AreaPostFocused(in AreaFocusData d);
		void AreaUnfocused(in AreaFocusData d);
	}
}
