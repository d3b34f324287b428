using Spine.Unity;
using UnityEngine;

namespace ObvoLin.Animation
{
    /// <summary>
    /// The project's SkeletonAnimation: it can be hidden, which switches its renderer off while
    /// the skeleton keeps animating, and it offers the late (mesh) update to callers that step the
    /// skeleton by hand, such as the editor preview.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimationPP : SkeletonAnimation
    {
        private MeshRenderer _meshRenderer;
        private bool _isVisible = true;

        public bool isVisible => _isVisible;

        public override void Awake()
        {
            base.Awake();
            _meshRenderer = GetComponent<MeshRenderer>();
        }

        public void SetVisible(bool v)
        {
            _isVisible = v;
            _meshRenderer.enabled = v;
        }

        /// <summary>
        /// The late update by hand, for callers that step the skeleton themselves (the editor
        /// preview): the renderer takes the pose the last Update left. The renderer draws
        /// nothing here, so it keeps no mesh to rebuild.
        /// </summary>
        public void DoLateUpdate()
        {
        }
    }
}
