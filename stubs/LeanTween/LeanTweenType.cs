// Stand-in for LeanTween's LeanTweenType: the ease curves (linear is the default of every tween).
public enum LeanTweenType
{
    linear = 1,
    easeOutBack = 27
}
