
/*
 * Integer-backed enum of four area load states, from Loading at zero to Failed.
 */
namespace MelvaTor {
	public enum AreaLoadStatus : int {
		Loading = 0,
		AlreadyLoaded,
		FinishedLoading,
		Failed
	}
}
