/*
 * Asset that wraps one FMOD snapshot event and tracks the instance it last created. It offers
 * start-if-idle, restart, pause and a fade-out stop.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

namespace ObvoLin.Audio
{
    [CreateAssetMenu(menuName = "ObvoLin/Audio/SnapshotData")]
    public class SnapshotReference : ScriptableObject
    {
        [SerializeField]
        private FMODUnity.EventReference _audioEvent;

        private EventInstance snapshotInstance;

        public void PlaySnapshotNoRestart()
        {
            // A still-valid instance is left running instead of being restarted.
            if (snapshotInstance.isValid())
            {
                return;
            }
            snapshotInstance = FMODUnity.RuntimeManager.CreateInstance(_audioEvent);
            snapshotInstance.start();
        }

        public void PlaySnapshot()
        {
            if (snapshotInstance.isValid())
            {
                // Fades out and releases the old instance before making a new one.
                snapshotInstance.stop(STOP_MODE.ALLOWFADEOUT);
                snapshotInstance.release();
            }
            snapshotInstance = FMODUnity.RuntimeManager.CreateInstance(_audioEvent);
            snapshotInstance.start();
        }

        public void PauseSnapshot(bool p)
        {
            if (snapshotInstance.isValid())
            {
                snapshotInstance.setPaused(p);
            }
        }

        public void StopSnapshot()
        {
            if (snapshotInstance.isValid())
            {
                // ALLOWFADEOUT lets the snapshot fade out, and release lets FMOD free the instance
                // once it has stopped.
                snapshotInstance.stop(STOP_MODE.ALLOWFADEOUT);
                snapshotInstance.release();
            }
        }
    }
}
