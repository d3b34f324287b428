// Stand-in for URP's UnityEngine.Rendering.Universal.DecalProjector: projection size and fade kept as set (nothing is drawn).
namespace UnityEngine.Rendering.Universal
{
    public class DecalProjector : Behaviour
    {
        public Vector3 size { get; set; } = Vector3.one;
        private float m_fadeFactor = 1f;

        /// <summary>Kept between 0 and 1, as URP clamps it.</summary>
        public float fadeFactor
        {
            get => m_fadeFactor;
            set => m_fadeFactor = Mathf.Clamp01(value);
        }
    }
}
