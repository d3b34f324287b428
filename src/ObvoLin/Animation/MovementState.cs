namespace ObvoLin.Animation
{
    /// <summary>
    /// Kinds of movement a binding can be asked to show. They mirror the state slots of an
    /// AnimationTreeMovementCollection.
    /// </summary>
    public enum MovementState
    {
        Idle = 0,
        Walk,
        Run,
        Sprint,
        Sneak,
        Sliding,
        JumpUp,
        DoubleJump,
        Falling,
        FirstStep,
        Land,
        Dash
    }
}
