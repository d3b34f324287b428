using UnityEngine;
using ObvoLin.TimeManagement;

namespace ObvoLin.Visual
{
    /// <summary>
    /// Binds the global distance tint to this object and keeps it on the current game time each
    /// frame.
    /// </summary>
    public class DistanceTintBehaviour : MonoBehaviour
    {
        [SerializeField]
        private DistanceTintData _tint;
        /// <summary>
        /// World z where the distance tint starts.
        /// </summary>
        [SerializeField]
        private float _zStart;

        void Awake()
        {
            DistanceTint.Init(gameObject);
            DistanceTint.SetZStart(_zStart);
            DistanceTint.SetGradient(_tint);
        }

        void LateUpdate()
        {
            DistanceTint.RefreshCurrentTint(TimeManager.currentGameTime);
        }

        /// <summary>
        /// Fills the tint for the current game time at once, as after a camera cut.
        /// </summary>
        public void ForceInstant()
        {
            DistanceTint.SetGradient(_tint);
        }
    }
}
