/*
 * Before and after callbacks for travelling forward and travelling backward.
 */
namespace MelvaTor
{
	public interface IRequireTravelNotification
	{
		void OnWillTravelForward();
		void OnTraveledForward();

		void OnWillTravelBackward();
		void OnTraveledBackward();
	}
}
