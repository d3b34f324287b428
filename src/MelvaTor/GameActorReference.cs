/*
 * Shared asset holding the GameActor last passed to Register; the field is unserialized, so it is
 * empty until Register runs.
 */
using System;
using ObvoLin.DialogSystem;
using UnityEngine;

namespace MelvaTor
{
	[CreateAssetMenu(menuName = "MelvaTor/DialogSystem/Create Game Actor Reference")]
	public class GameActorReference : ScriptableObject
	{
		[NonSerialized] private GameActor _registeredActor;

		public GameActor actor => _registeredActor;

		public void Register(GameActor s)
		{
			_registeredActor = s;
		}
	}
}
