namespace UnityEngine.UI
{
    /// <summary>
    /// Told when a selectable it was given is selected: discrete selections snap without animation, navigated
    /// ones come from a move between neighbours.
    /// </summary>
    public interface IMySelectHandler
    {
        void OnMySelected(MySelectable selected, bool discrete, bool navigated);
        void OnMySelected(MySelectableSprite selected, bool discrete, bool navigated);
    }
}
