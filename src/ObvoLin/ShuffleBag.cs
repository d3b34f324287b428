using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin
{
    /// <summary>
    /// Draws its items in random order without repeats: each item added comes out once per round,
    /// and when every item has been drawn the bag fills up again for the next round.
    /// </summary>
    public class ShuffleBag<T>
    {
        private List<T> _items;

        /// <summary>
        /// Items at indices 0 to _cursor are still in the bag; drawn ones are swapped behind it.
        /// </summary>
        private int _cursor = -1;

        public ShuffleBag(int capacity)
        {
            _items = new List<T>(capacity);
        }

        /// <summary>
        /// Adding refills the bag, so the new item and all drawn ones can come out again.
        /// </summary>
        public void Add(T item)
        {
            Add(item, 1);
        }

        public void Add(T item, int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                _items.Add(item);
            }

            _cursor = _items.Count - 1;
        }

        public void AutoFillBag(T[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                Add(items[i]);
            }
        }

        /// <summary>
        /// Puts every item back in the bag in a new random order.
        /// </summary>
        public void Shuffle()
        {
            for (int i = _items.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T t = _items[i];
                _items[i] = _items[j];
                _items[j] = t;
            }

            _cursor = _items.Count - 1;
        }

        public T Next()
        {
            if (_cursor < 0)
            {
                _cursor = _items.Count - 1;
            }

            int pick = Random.Range(0, _cursor + 1);
            T item = _items[pick];
            _items[pick] = _items[_cursor];
            _items[_cursor] = item;
            _cursor--;

            return item;
        }
    }
}
