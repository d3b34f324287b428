/*
 * Ordered list of music tracks that converts between tracks, list indices and asset names. It also
 * passes stop and menu-pause calls on to every track.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Audio
{
    [CreateAssetMenu(menuName = "ObvoLin/Audio/MusicLookup")]
    public class MusicLookup : ScriptableObject
    {
        public List<MusicReference> MusicTracks;

        public int GetIndex(MusicReference r)
        {
            // Gives -1 both for null and, through IndexOf, for a track that is not in the list.
            if (r == null) return -1;
            return MusicTracks.IndexOf(r);
        }

        public MusicReference GetFromIndex(int i)
        {
            // An index that is negative or past the end gives null rather than throwing.
            if (i < 0 || !(i < MusicTracks.Count))
            {
                return null;
            }

            return MusicTracks[i];
        }

        public MusicReference GetFromIndex(string n)
        {
            for (int i = 0; i < MusicTracks.Count; i++)
            {
                // Matches the asset name exactly and returns the first hit.
                if (MusicTracks[i].name == n) return MusicTracks[i];
            }
            return null;
        }
        public void StopAll()
        {
            for (int i = 0; i < MusicTracks.Count; i++)
            {
                MusicTracks[i].StopMusic();
            }
        }
        public void PauseFromMenu(bool p)
        {
            for (int i = 0; i < MusicTracks.Count; i++)
            {
                MusicTracks[i].PauseFromMenu(p);
            }
        }
    }
}
