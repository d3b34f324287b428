using System.Collections.Generic;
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

/// <summary>
/// A Dictionary that Unity can store: its pairs are written to the key and value lists before
/// serialization and read back from them after.
/// </summary>
[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> m_keys = new List<TKey>();
    [SerializeField]
    private List<TValue> m_values = new List<TValue>();

    public SerializableDictionary()
    {
    }

    public SerializableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
    {
    }

    public void OnBeforeSerialize()
    {
        m_keys.Clear();
        m_values.Clear();
        foreach (var pair in this)
        {
            m_keys.Add(pair.Key);
            m_values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        Clear();
        for (int i = 0; i < m_keys.Count && i < m_values.Count; i++)
            this[m_keys[i]] = m_values[i];
    }
}
