using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DentedPixel
{
    public class LeanPool
    {
        private GameObject[] array;
        private Queue<GameObject> oldestItems;
        /// <summary>
        /// Starts at -1 so the first retrieve checks index 0 first.
        /// </summary>
        private int retrieveIndex = -1;

        /// <summary>
        /// All instances start inactive, and an inactive instance counts as free.
        /// </summary>
        public GameObject[] init(GameObject prefab, int count, Transform parent = null, bool retrieveOldestItems = true)
        {
            array = new GameObject[count];
            if (retrieveOldestItems)
                oldestItems = new();
            for (int i = 0; i < array.Length; i++)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab, parent);
                go.SetActive(false);
                array[i] = go;
            }
            return array;
        }

        /// <summary>
        /// The given array is used as is. Entries already active count as taken.
        /// </summary>
        public void init(GameObject[] array, bool retrieveOldestItems = true)
        {
            this.array = array;
            if (retrieveOldestItems)
                oldestItems = new(array.Where(go => go.activeSelf));
        }

        /// <summary>
        // Take a GameObject back from the rest of your game and put it back into our pool; Might want to use a cached version of "LTDescr.setOnCompleteOnStart(false)" to prevent OnComplete from activing GameObjects when the animation is finished
        /// </summary>
        public void giveup(GameObject go)
        {
            go.SetActive(false);
            // A free item is no longer among the taken ones that the queue holds.
            if (oldestItems != null)
                oldestItems = new Queue<GameObject>(oldestItems.Where(item => item != go));
        }

        public GameObject retrieve()
        {
            // unoptimized to give preference to empty spots
            for (int i = 0; i < array.Length; i++)
            {
                // Round-robin scan starting after the last hit. With 3 items and index 1, the
                // order is 2, 0, 1.
                retrieveIndex++;
                if (retrieveIndex >= array.Length)
                    retrieveIndex = 0;
                if (!array[retrieveIndex].activeSelf)
                {
                    GameObject go = array[retrieveIndex];
                    go.SetActive(true);
                    if(oldestItems != null)
                    {
                        oldestItems.Enqueue(go);
                    }
                    return go;
                }
            }

            // Reached only when every item is active. Without the queue, the caller gets null.
            if (oldestItems != null)
            {
                // dont have an empty spot retrieve the oldest item that was taken instead
                GameObject go = oldestItems.Dequeue();
                // Requeued at the back, so repeated calls cycle through taken items in order.
                oldestItems.Enqueue(go);
                return go;
            }

            return null;
        }
    }
}
