/*
 * Contract for a trigger reporting enabled, entered and silent-entry flags, plus found and visible
 * calls.
 */
namespace MelvaTor {
	public interface ITrigger {
		bool isEnabled { get; }
		bool entered { get; }

		bool canEnterSilently { get; }

		void TriggerFound();
		bool TriggerVisible();
    }
}
