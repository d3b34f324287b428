/*
 * Dialog asset that stands for a list of variation assets and hands out one of them on each
 * GetReference call. The pick is a uniform random choice, a round-robin through the list, or a
 * draw from a ShuffleBag that OnEnable and OnValidate rebuild. The editor helpers pick the longest
 * variation to stand for the combo's length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Audio
{
    [CreateAssetMenu(menuName = "ObvoLin/Audio/DialogReference Combo")]
    public class DialogReferenceCombo : DialogReference
    {
        public enum RandomType
        {
            Random,
            List,
            RandomNoRepeat
        }

        public RandomType Type;

        /// <summary>
        /// NonSerialized, so the round-robin starts again from 0 whenever the asset is reloaded.
        /// </summary>
        [NonSerialized]
        private int m_currentIndex = 0;
        public List<DialogReference> Variations = new List<DialogReference>();

        private ShuffleBag<DialogReference> m_bag;

        public bool ForceSubtitle;

        public override bool forceSubtitle { get { return ForceSubtitle; } }

        private void OnValidate()
        {
            // The bag is built only in RandomNoRepeat mode. Rebuilding it here keeps it in step
            // with inspector edits to Variations.
            if (Type == RandomType.RandomNoRepeat) InitBag();
        }

        private void OnEnable()
        {
            if (Type == RandomType.RandomNoRepeat) InitBag();
        }

        /// <summary>
        /// Left empty, so a combo neither updates its own length nor forwards the code to a
        /// Lipsync.
        /// </summary>
        public override void SetLanguage(string key)
        {
        }

        private void InitBag()
        {
            m_bag = new ShuffleBag<DialogReference>(Variations.Count);
            m_bag.AutoFillBag(Variations.ToArray());
        }

        public override DialogReference GetReference()
        {
            if(Type == RandomType.Random)
            {
                // Random.Range with int bounds excludes the maximum, so the result is always a
                // valid index.
                return Variations[UnityEngine.Random.Range(0, Variations.Count)];

            }
            else if(Type == RandomType.RandomNoRepeat)
            {
                return m_bag.Next();
            }
            else
            {
                // The index is advanced before it is read. With three variations, successive calls
                // return 1, 2, 0, 1, so the first pick skips element 0.
                m_currentIndex++;
                if (m_currentIndex >= Variations.Count) m_currentIndex = 0;
                return Variations[m_currentIndex];
            }
        }

        public override DialogReference GetReferenceEditor()
        {
            int index = -1;
            float length = 0;
            for (int i = 0; i < Variations.Count; i++)
            {
                // Null entries are skipped, and the strict greater-than keeps the earliest of
                // equal lengths. Example: lengths 2.5, null and 4.0 pick index 2.
                if (Variations[i] != null && Variations[i].defaultLength > length)
                {
                    index = i;
                    length = Variations[i].defaultLength;
                }
            }

            // When no variation has a length above 0, the combo returns itself.
            return index < 0 ? this : Variations[index];
        }

        public override bool Verify()
        {
            return true;
        }

        public override float GetLengthForEditor()
        {
            // Returns the longest default length among the non-null variations, or 0 for an empty
            // list.
            float length = 0;
            for (int i = 0; i < Variations.Count; i++)
            {
                if (Variations[i] == null)
                {
                    continue;
                }
                else if (Variations[i].defaultLength > length)
                {
                    length = Variations[i].defaultLength;
                }
            }

            return length;
        }
    }
}
