// Stand-in for Rewired's KeyboardMap: a keyboard map of one category and layout, loaded into a player and enabled or not.
namespace Rewired
{
    public class KeyboardMap
    {
        internal int controllerId;
        internal string categoryName;
        internal string layoutName;
        internal bool enabled = true;
    }
}
