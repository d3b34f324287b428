/*
 * Contract for one interaction: enabled, interactable and findable flags, a point to move to, a UI
 * position it may override, an icon, and handlers for plain, item and pre-interaction use. Init
 * receives the IInteractionEntry it belongs to, and the item methods answer with a bool.
 */
using DentedPixel;
using ObvoLin;
using ObvoLin.DialogSystem;
using ObvoLin.Easing;
using UnityEngine;

namespace MelvaTor {
	public interface IInteraction : IEnable {
		bool moveToPoint {get;}
		bool isEnabled {get;}
		bool isInteractable {get;}

		bool isFindable {get;}

		bool overrideUIPosition { get; }
		InteractionUIPosition uiPosition { get; }

		InteractionRequirements requirements {get;}

		PathPoint moveToPosition { get; }

		Vector3 position { get; }

		void Init(IInteractionEntry entry);

		void Interact();
		bool Interact(InventoryItem item);
		bool IsItemAccepted(InventoryItem item);

		void PreInteract();
		bool PreItemInteract(InventoryItem item);

		void InteractionHovered();
		
		InteractionIconSettings iconType { get; }
		bool canInstantInteract { get; }
	}
}
