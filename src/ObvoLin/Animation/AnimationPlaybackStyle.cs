namespace ObvoLin.Animation
{
    /// <summary>
    /// How a state picks among its clips: all of them in order, one at random, or one at random
    /// without repeating until every clip has played.
    /// </summary>
    public enum AnimationPlaybackStyle
    {
        Sequence = 0,
        Random,
        RandomNoRepeat
    }
}
