/*
 * Names the two kinds of skip that a SkipConfiguration can hold.
 */
namespace ObvoLin.DialogSystem
{
    public enum SkipType
    {
        Slow,
        Fast
    }
}
