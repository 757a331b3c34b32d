// Stand-in for the NGUI widget kit: the tweens. A tween moves a value from `from` to `to` over
// `duration` seconds, one step per frame in Update (by Time.deltaTime), after `delay` seconds.
using UnityEngine;

/// <summary>
/// The base of the tweens. The factor runs from 0 to 1 (forward) or from 1 to 0 (reverse) and
/// the value is applied each frame. Once: at the end the tween disables itself, then sends
/// callWhenFinished to eventReceiver (the tween is the argument). Loop: starts over.
/// PingPong: turns back at each end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;

    /// <summary>A number that tells tweens of one object apart.</summary>
    public int tweenGroup;

    public GameObject eventReceiver;
    public string callWhenFinished;

    bool mStarted;
    float mStartTime;
    float mFactor;
    float mDirection = 1f;

    void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime)
        {
            return;
        }
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor += step * mDirection;

        bool finished = false;
        if (style == Style.Loop)
        {
            if (mFactor > 1f)
            {
                mFactor -= Mathf.Floor(mFactor);
            }
            else if (mFactor < 0f)
            {
                mFactor += Mathf.CeilToInt(-mFactor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 2f - mFactor;
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mDirection = -mDirection;
            }
            mFactor = Mathf.Clamp01(mFactor);
        }
        else if (mFactor >= 1f || mFactor <= 0f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            finished = true;
        }

        Sample(mFactor);

        if (finished)
        {
            // Disabled before the receiver hears of it, so the receiver may start the tween again.
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>Applies the value at factor (0: from, 1: to).</summary>
    void Sample(float factor)
    {
        OnUpdate(factor);
    }

    protected abstract void OnUpdate(float factor);

    /// <summary>Plays forward (towards `to`) or in reverse (towards `from`) from where it is.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    /// <summary>Goes back to the start of the current direction, applies that value, and waits
    /// the delay again before moving.</summary>
    public void Reset()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor);
    }

    /// <summary>Ends a tween of no duration at once: it takes its end value and stops.</summary>
    protected void FinishAtOnce()
    {
        if (duration <= 0f)
        {
            Sample(1f);
            enabled = false;
        }
    }
}

/// <summary>Moves the local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = from + (to - from) * factor;
    }
}

/// <summary>Scales the local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = from + (to - from) * factor;
    }
}

/// <summary>Fades the alpha of the widget on the object, or else of its panel.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        float a = from + (to - from) * factor;
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
        {
            w.alpha = a;
            return;
        }
        UIPanel p = GetComponent<UIPanel>();
        if (p != null)
        {
            p.alpha = a;
        }
    }
}

/// <summary>Changes the colour of the widget on the object.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
        {
            w.color = new Color(
                from.r + (to.r - from.r) * factor,
                from.g + (to.g - from.g) * factor,
                from.b + (to.b - from.b) * factor,
                from.a + (to.a - from.a) * factor);
        }
    }
}
