namespace ObvoLin.Animation
{
    /// <summary>
    /// Which way an actor faces; picks the left or right skin of a DirectionalSkin. None is the
    /// default and means no direction is given.
    /// </summary>
    public enum FacingDirection
    {
        None = 0,
        Left,
        Right
    }
}
