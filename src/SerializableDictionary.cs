using UnityEngine;

public static class SerializableDictionary
{
    /// <summary>
    /// Wraps one value in a public field so Unity's serializer can store it.
    /// </summary>
    public class Storage<T>
    {
        public T data;
    }
}
