/*
 * Hands out travelers from a fixed list: Find returns the first actor that is not active, or null
 * when all are active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelvaTor
{
    public class TravelerPool : MonoBehaviour
    {
        [SerializeField] private List<GameActor> _travelers = new List<GameActor>();

        public GameActor GetGameActor()
        {
            return _travelers.Find(item => !item.isActorActive);
        }
    }
}
