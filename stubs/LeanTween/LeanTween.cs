// Stand-in for LeanTween's LeanTween class: starts value and size tweens, advances them each frame, cancels them by id.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens advance once a frame through the host's frame callback with the frame's (scaled) delta time.
/// A tween whose owner GameObject was destroyed is dropped without its onComplete.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> s_tweens = new List<LTDescr>();
    private static int s_nextId = 1;

    static LeanTween()
    {
        Host.AddFrameCallback(Update);
    }

    /// <summary>
    /// Tweens a float from one value to another over time, calling back with each value. As LeanTween,
    /// gives null when there is no owner.
    /// </summary>
    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        if (gameObject == null)
            return null;
        LTDescr tween = new LTDescr(s_nextId++, gameObject, callOnUpdate, from, to, time);
        s_tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// Tweens a rect's sizeDelta to the target size over time.
    /// </summary>
    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        if (rectTrans == null)
            return null;
        LTDescr tween = new LTDescr(s_nextId++, rectTrans, to, time);
        s_tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// True while the tween of this id runs (also during its delay).
    /// </summary>
    public static bool isTweening(int uniqueId)
    {
        return Find(uniqueId) != null;
    }

    /// <summary>
    /// Stops the tween of this id without calling its onComplete.
    /// </summary>
    public static void cancel(int uniqueId)
    {
        LTDescr tween = Find(uniqueId);
        if (tween != null)
            s_tweens.Remove(tween);
    }

    private static LTDescr Find(int uniqueId)
    {
        for (int i = 0; i < s_tweens.Count; i++)
        {
            if (s_tweens[i].id == uniqueId)
                return s_tweens[i];
        }
        return null;
    }

    private static void Update(float deltaTime)
    {
        LTDescr[] running = s_tweens.ToArray();
        for (int i = 0; i < running.Length; i++)
        {
            LTDescr tween = running[i];
            if (!s_tweens.Contains(tween))
                continue;
            if (tween.owner == null)
            {
                s_tweens.Remove(tween);
                continue;
            }
            // Removed before onComplete runs, so a callback that starts a new tween or asks
            // isTweening sees this one as done.
            if (tween.Advance(deltaTime))
            {
                s_tweens.Remove(tween);
                tween.Complete();
            }
        }
    }
}
