using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.TimeManagement
{
    /// <summary>
    /// Entries are expected sorted by from, with no gaps or overlaps, for GetDataForTime to pick
    /// the right one.
    /// </summary>
    [Serializable]
    public class TimedData<T> where T : class, ITimedData
    {
        public List<T> data => _data;
        [SerializeField]
        private List<T> _data = new List<T>();

        public T currentData => _currentData;
        private T _currentData;

        public float currentDelta { get; private set; }

        //Refresh the current dayData variable based on a time
        //If the current dayData is null or !currentTime.IsBetween(...) then we update it
        public void RefreshCurrent(in GameTime t)
        {
            // Only searches again when t leaves the cached range, so staying in one entry costs a
            // single compare.
            if (_currentData == null || !(t >= _currentData.from && t <= _currentData.to))
            {
                _currentData = GetDataForTime(in t);
                // With an empty list the current entry stays null and currentDelta keeps its old
                // value.
                if (_currentData == null) return;
            }
            // Progress through the entry from 0 to 1: from 12:00 to 18:00 at 15:00 gives 0.5; an
            // entry with from equal to to divides by zero.
            currentDelta = Mathf.Clamp01((t.seconds - _currentData.from.seconds) / (_currentData.to.seconds - _currentData.from.seconds));
        }

        //Get the data for a specific game time (in military)
        //Only returns default if the data array is empty
        public T GetDataForTime(in GameTime t)
        {
            int count = _data.Count;
            if (count == 0) return default(T);

            for (int i = 0; i < count; i++)
            {
                // A time falling before an entry, in a gap or before the first one, maps to that
                // next entry.
                if (t < _data[i].from) return _data[i];
                if (t >= _data[i].from && t <= _data[i].to) return _data[i];
            }

            //Not setup well if we get here, grab the last data object
            return _data[count - 1];
        }
    }
}
