/*
 * Stores a span of game time as one float count of game seconds, and derives hours, minutes and
 * seconds from it by flooring. Because it is a struct, mutators change only the instance they are
 * called on. Conversions to and from real play time go through TimeManager. The operators compare
 * the raw second counts, and EvaluateGameTime applies them to a dialog NumberComparison.
 */
using UnityEngine;
using System;
using ObvoLin.DialogSystem;

namespace ObvoLin.TimeManagement
{
  [Serializable]
  public struct GameTime
  {
    /// <summary>
    /// The only stored state: every property and operator reads it. It is serialized so that Unity
    /// keeps it in inspector data.
    /// </summary>
    [SerializeField] float t;
    public float seconds { get => t; set => t = value; }
    public int secondsInt => Mathf.FloorToInt(t);
    /// <summary>
    /// Seconds past the last whole minute. For example, t = 125.5 gives minutesInt 2, so 125.5 -
    /// 120 = 5.5.
    /// </summary>
    public float numSeconds => seconds - (minutesInt * 60);
    public float numSecondsInt => Mathf.FloorToInt(seconds - (minutesInt * 60));
    public float minutes => t / 60f;
    public int minutesInt => Mathf.FloorToInt(t / 60f);
    /// <summary>
    /// Minutes past the last whole hour. For example, t = 3750 gives minutes 62.5 and hoursInt 1,
    /// so 62.5 - 60 = 2.5.
    /// </summary>
    public float numMinutes => minutes - (hoursInt * 60);
    public float numMinutesInt => Mathf.FloorToInt(minutes - (hoursInt * 60));
    public float hours => t / 60f / 60f;
    public int hoursInt => Mathf.FloorToInt(t / 60f / 60f);
    /// <summary>
    /// These compare the float against exactly zero, so any nonzero fraction counts as having
    /// length.
    /// </summary>
    public bool hasAnyLength => t != 0;
    public bool hasAnyPositiveLength => t > 0;
    public bool hasAnyNegativeLength => t < 0;

    public GameTime(int h, int m, int s)
    {
      t = ToGameSeconds(h, m, s);
    }

    public GameTime(float s)
    {
      t = s;
    }

    /// <summary>
    /// Converts to real time aka the time in seconds it takes to play through this amount of game time
    /// </summary>
    public float ToRealTime()
    {
      // Passes this struct by read-only reference, and TimeManager does the scaling between game
      // and real seconds.
      return TimeManager.GameTimeToRealtime(in this);
    }

    /// <summary>
    /// Set this game time's t from a real time value, aka how many game seconds it would take to play this amount of real time
    /// </summary>
    public void SetFromRealtime(float rt)
    {
      t = TimeManager.RealtimeToGameTimeF(rt);
    }

    public static int ToHours(float time)
    {
      // Whole hours, floored, e.g. 5400 gives 1. Negative input floors downward, so -1 gives -1.
      return Mathf.FloorToInt(time / 60 / 60);
    }

    public static int ToMinutes(float time)
    {
      var h = ToHours(time);
      // Minutes left after removing whole hours, e.g. 5400 gives h = 1, then 90 - 60 = 30.
      return Mathf.FloorToInt((time / 60) - (h * 60));
    }

    public static int ToSeconds(float time)
    {
      var h = ToHours(time);
      var m = ToMinutes(time);
      // For example, 3725.9 gives h = 1 and m = 2, then 3725.9 - 3600 - 120 = 5.9, which floors to
      // 5.
      return Mathf.FloorToInt(time - (h * 60 * 60) - (m * 60));
    }

    public static float ToGameSeconds(int h, int m, int s)
    {
      return (h * 60f * 60f) + (m * 60f) + s;
    }

    public void CeilingToMinutes()
    {
      // Rounds up to a whole minute: 61 becomes 120, while an exact 120 stays 120.
      t = Mathf.Ceil(minutes) * 60;
    }

    public void FloorToMinutes()
    {
      // Drops the partial minute: 119.9 becomes 60.
      t = Mathf.Floor(minutes) * 60;
    }

    public void SetMinutes(float a)
    {
      t = a * 60;
    }

    public void SetMinutes(int a)
    {
      t = a * 60f;
    }

    public void AddMinutes(float a)
    {
      t += a * 60;
    }

    public void AddMinutes(int a)
    {
      t += a * 60f;
    }

    public void RemoveMinutes(float a)
    {
      t -= a * 60;
    }

    public void RemoveMinutes(int a)
    {
      t -= a * 60f;
    }

    public void RemoveSeconds(float a)
    {
      t -= a;
    }

    public void RemoveSeconds(int a)
    {
      t -= a;
    }

    public void AddRealtime(float rt)
    {
      t += TimeManager.RealtimeToGameTimeF(rt);
    }

    public void RemoveRealtime(float rt)
    {
      t -= TimeManager.RealtimeToGameTimeF(rt);
    }

    public static GameTime zero => new GameTime() { t = 0f };

    public override string ToString()
    {
      // Hours do not wrap at 24, so 90000 seconds prints 25h : 0m : 0s.
      return $"{ToHours(t)}h : {ToMinutes(t)}m : {ToSeconds(t)}s";
    }

    public string FormatHoursAndMinutes()
    {
      return $"{FormatHours()} : {FormatMinutes()}";
    }

    public string FormatMinutes()
    {
      int min = ToMinutes(t);
      // Pads single digits with a leading zero, so 5 reads 05.
      if (min < 10) return $"0{min}";
      else return $"{min}";
    }

    public string FormatHours()
    {
      int hr = ToHours(t);
      if (hr < 10) return $"0{hr}";
      else return $"{hr}";
    }

    public int CompareTo(GameTime b)
    {
      // Returns 0, -1 or 1 by the raw float, so times a fraction of a second apart are not equal.
      if (this == b) return 0;
      else if (this < b) return -1;
      else return 1;
    }

    public override bool Equals(object other)
    {
      return other is GameTime otherTime && Equals(otherTime);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public bool Equals(GameTime other)
    {
      return this == other;
    }

    public bool Equals(GameTime other, bool closestMinute)
    {
      // With closestMinute, times in the same floored minute match, e.g. 60 and 119.9 both have
      // minutesInt 1.
      return closestMinute ? minutesInt == other.minutesInt : this == other;
    }

    public void Reset()
    {
      t = 0f;
    }

    #region Operands
    public static GameTime operator +(GameTime a, GameTime b) => new GameTime()
    {
      t = a.t + b.t
    };
    public static GameTime operator -(GameTime a, GameTime b) => new GameTime()
    {
      t = a.t - b.t
    };
    /// <summary>
    /// Exact float equality on the stored seconds.
    /// </summary>
    public static bool operator ==(GameTime a, GameTime b) => a.t == b.t;

    public static bool operator !=(GameTime a, GameTime b) => !(a.t == b.t);

    public static bool operator <(GameTime a, GameTime b) => a.t < b.t;

    public static bool operator >(GameTime a, GameTime b) => a.t > b.t;

    public static bool operator <=(GameTime a, GameTime b) => a.t <= b.t;

    public static bool operator >=(GameTime a, GameTime b) => a.t >= b.t;
    #endregion

    public static bool EvaluateGameTime(in GameTime a, in GameTime b, ConditionUtils.NumberComparison comparison)
    {
      if (comparison == ConditionUtils.NumberComparison.Equals)
      {
        return a == b;
      }
      else if (comparison == ConditionUtils.NumberComparison.More_Than)
      {
        return a > b;
      }
      else if (comparison == ConditionUtils.NumberComparison.More_Than_Or_Equals)
      {
        return a >= b;
      }
      else if (comparison == ConditionUtils.NumberComparison.Less_Than)
      {
        return a < b;
      }
      else if (comparison == ConditionUtils.NumberComparison.Less_Than_Or_Equals)
      {
        return a <= b;
      }
      else if (comparison == ConditionUtils.NumberComparison.Not_Equal)
      {
        return a != b;
      }

      // Any comparison value not handled above returns true.
      return true;
    }
  }
}
