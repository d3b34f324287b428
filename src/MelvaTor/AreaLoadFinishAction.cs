/*
 * Defines three zero-based options: entering an area with or without control, or loading a
 * snapshot.
 */
namespace MelvaTor {
	public enum AreaLoadFinishAction {
		Enter_Area_Give_Control = 0,
		Enter_Area_No_Control,
		LoadSnapshot,
	}
}
