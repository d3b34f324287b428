namespace ObvoLin.Animation
{
    /// <summary>
    /// A graph view of animation trees, told through AnimationTreeEditorInterface which state a
    /// tree plays and when a tree is reset.
    /// </summary>
    public interface IAnimationTreeEditor
    {
        void PlayingState(AnimationTree tree, int nodeID, bool displaying);
        void ResetTree(AnimationTree tree);
    }
}
