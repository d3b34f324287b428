// Stand-in for Spine's Animation (spine-csharp): a named clip with a duration; it keys no timelines.
namespace Spine
{
    /// <summary>
    /// Made by <see cref="SkeletonData.AddAnimation"/>. Only the duration matters here: track times,
    /// loops and Complete events are computed from it by <see cref="AnimationState"/>.
    /// </summary>
    public class Animation
    {
        internal readonly string name;
        private readonly float duration;

        internal Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public float Duration => duration;
    }
}
