// Stand-in for LeanTween's LTDescr: one running tween (value or rect size) with its ease, delay and callbacks.
using System;
using UnityEngine;

/// <summary>
/// Each frame a started tween moves <c>passed</c> on by the frame's delta time, eases the ratio
/// passed / time and applies it; at the end it applies ratio 1, then calls onComplete. A delay counts down
/// first, and the frame where it runs out does not move the tween yet (as LeanTween does). A size tween
/// starts from the rect's size when its delay is over.
/// </summary>
public class LTDescr
{
    private readonly int m_id;
    private readonly GameObject m_owner;
    private readonly float m_time;
    private readonly float m_from;
    private readonly float m_to;
    private readonly RectTransform m_rect;
    private readonly Vector2 m_toSize;
    private Vector2 m_fromSize;
    private bool m_started;
    private float m_passed;
    private float m_delay;
    private LeanTweenType m_ease = LeanTweenType.linear;
    private Action<float> m_onUpdate;
    private Action m_onComplete;

    public int id => m_id;

    internal GameObject owner => m_owner;

    /// <summary>
    /// A tween of a float from one value to another, handed to the callback each frame.
    /// </summary>
    internal LTDescr(int id, GameObject owner, Action<float> callback, float from, float to, float time)
    {
        m_id = id;
        m_owner = owner;
        m_onUpdate = callback;
        m_from = from;
        m_to = to;
        m_time = time;
    }

    /// <summary>
    /// A tween of a rect's sizeDelta to a target size; onUpdate gets the eased ratio.
    /// </summary>
    internal LTDescr(int id, RectTransform rect, Vector2 to, float time)
    {
        m_id = id;
        m_owner = rect.gameObject;
        m_rect = rect;
        m_toSize = to;
        m_from = 0f;
        m_to = 1f;
        m_time = time;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        m_ease = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        m_delay = delay;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        m_onUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        m_onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// Advances the tween by dt; true when it has reached its end (onComplete is called by LeanTween).
    /// </summary>
    internal bool Advance(float dt)
    {
        if (m_delay > 0f)
        {
            m_delay -= dt;
            if (m_delay < 0f)
                m_delay = 0f;
            return false;
        }

        if (!m_started)
        {
            m_started = true;
            if (m_rect != null)
                m_fromSize = m_rect.sizeDelta;
        }

        m_passed += dt;
        bool finished = m_time <= 0f || m_passed >= m_time;
        float ratio = finished ? 1f : m_passed / m_time;
        float eased = Ease(m_ease, ratio);
        float value = m_from + (m_to - m_from) * eased;

        if (m_rect != null)
            m_rect.sizeDelta = m_fromSize + (m_toSize - m_fromSize) * eased;
        if (m_onUpdate != null)
            m_onUpdate(value);
        return finished;
    }

    internal void Complete()
    {
        if (m_onComplete != null)
            m_onComplete();
    }

    /// <summary>
    /// The ease curves: linear, and easeOutBack with LeanTween's overshoot s = 1.70158.
    /// </summary>
    private static float Ease(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutBack:
                const float s = 1.70158f;
                float u = t - 1f;
                return u * u * ((s + 1f) * u + s) + 1f;
            default:
                return t;
        }
    }
}
