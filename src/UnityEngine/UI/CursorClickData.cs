namespace UnityEngine.UI
{
    /// <summary>
    /// What a cursor click on an entry did: the entry's interaction type (-1 for none) and any data it hands
    /// back, for example the SkipType of a skip button.
    /// </summary>
    public struct CursorClickData
    {
        public int interactionType;
        public object data;
    }
}
