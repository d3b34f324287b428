/*
 * Lists speaker types so one can be stored as an integer index and resolved back.
 */
using UnityEngine;

namespace ObvoLin.Audio
{
    [CreateAssetMenu(menuName = "ObvoLin/Audio/SpeakerTypeLookup")]
    public class SpeakerTypeLookup : ScriptableObject
    {
        [SerializeField] private SpeakerType[] m_lookup = null;

        public int GetIndex(SpeakerType t)
        {
            for (int i=0; i< m_lookup.Length; i++)
            {
                if (m_lookup[i] == t)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// An out-of-range index falls back to entry 0, and finalIndex reports the index actually
        /// used; for example, index 5 with three entries gives entry 0.
        /// </summary>
        public SpeakerType GetSpeaker(int index, out int finalIndex)
        {
            if (index < 0 || index >= m_lookup.Length)
                index = 0;

            finalIndex = index;
            return m_lookup[index];
        }
    }
}
