/*
 * Binds a serialized set of culling group entries to one camera. Awake passes the camera to each
 * entry's Init, Update ticks every entry once per frame, and OnDestroy clears them all, so the
 * array must be filled before Awake runs.
 */
using UnityEngine;

namespace ObvoLin.Culling
{
    public class CullingGroupCameraComponent : MonoBehaviour
    {
        [SerializeField] Camera _camera;
        [SerializeField] CullingGroupData[] _groups;

        void Awake()
        {
            for (int i = 0; i < _groups.Length; i++)
            {
                _groups[i].Init(_camera);
            }
        }

        void Update()
        {
            for (int i = 0; i < _groups.Length; i++)
            {
                _groups[i].Update();
            }
        }

        void ClearCullingGroups()
        {
            for (int i = 0; i < _groups.Length; i++)
            {
                _groups[i].Clear();
            }
        }

        private void OnDestroy()
        {
            ClearCullingGroups();
        }
    }
}
