/*
 * Contract for an object offering two kinds of interaction, a general one and a talk one, each
 * with its own index, presence flag and interactable flag. It exposes look, UI and world
 * positions, an interaction radius built from a default, and can enable either kind, with an
 * option to save.
 */
using DentedPixel;
using ObvoLin;
using ObvoLin.Easing;
using UnityEngine;

namespace MelvaTor {
	public interface IInteractionEntry : IEnable {
		IInteraction GetInteraction();
		IInteraction GetTalkInteraction();

		void InteractionChanged( IInteraction e );

	    Vector3 lookPosition { get; }

		void InteractionHovered();

        InteractionUIPosition interactionUIPosition { get; }
        
        Vector3 position { get; }

        bool isInteractable { get; }
        bool isInteractableTalk { get; }

        int interactionIndex { get; }
        int talkInteractionIndex { get; }
        bool hasInteraction { get; }
        bool hasInteractionTalk { get; }

        InteractionIconSettings iconType { get; }

        /// <summary>
        /// Two overloads of the reach test: one takes a sorter from PlayerInteractionFinder, the
        /// other the player's position and facing; both also take a distance and a default radius
        /// by read-only reference.
        /// </summary>
        bool PlayerCanInteract(PlayerInteractionFinder.InteractionSorter sorter, in Vector3 distance, in float defaultRadius);
		bool PlayerCanInteract(in Vector3 playerPos, in ObvoLin.Animation.FacingDirection facing, in Vector3 distance, in float defaultRadius);
		float GetInteractionRadius(float defaultRadius);

		void EnableActiveInteractions(bool enableTalk, bool enableInteract, bool save);
	}
}
