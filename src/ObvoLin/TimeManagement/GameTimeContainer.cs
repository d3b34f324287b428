/*
 * Pairs two GameTime values, exposed as gameTime and timeSinceGameStart, and lets each be read or
 * written either directly or in real seconds through GameTime's ToRealTime and SetFromRealtime.
 */
using System;
using UnityEngine;

namespace ObvoLin.TimeManagement
{
    [System.Serializable]
    public struct GameTimeContainer
    {
        public GameTime g;
        public GameTime t;

        public GameTime gameTime
        {
            get => g;
            set => g = value;
        }
        public float gameTimeReal
        {
            get => g.ToRealTime();
            set => g.SetFromRealtime(value);
        }

        public GameTime timeSinceGameStart
        {
            get => t;
            set => t = value;
        }
        public float timeSinceGameStartReal
        {
            get => t.ToRealTime();
            set => t.SetFromRealtime(value);
        }

        public GameTimeContainer(GameTime gt, GameTime gts)
        {
            this.g = gt;
            this.t = gts;
        }

        public GameTimeContainer(float gtReal, float gtsReal)
        {
            this.g = TimeManager.RealtimeToGameTime(gtReal);
            this.t = TimeManager.RealtimeToGameTime(gtsReal);
        }

        /// <summary>
        /// Inside this method the parameter t hides the field t; each line reads the real-seconds
        /// value, adds t and writes it back, and since this is a struct only this copy changes.
        /// </summary>
        public void AddRealtime(float t)
        {
            gameTimeReal += t;
            timeSinceGameStartReal += t;
        }
    }
}
