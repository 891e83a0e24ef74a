// Stand-in for the LeanTween tweening plug-in: one running tween, set up by chained calls.
using System;
using UnityEngine;

public class LTDescr
{
    readonly GameObject Target;
    readonly bool MovesLocalY;
    readonly float From;
    readonly float Duration;
    float To;
    float Passed;
    LeanTweenType Ease = LeanTweenType.linear;
    Action<float> OnUpdate;

    public LTDescr(GameObject target, bool movesLocalY, float from, float to, float duration)
    {
        Target = target;
        MovesLocalY = movesLocalY;
        From = from;
        To = to;
        Duration = duration;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        Ease = ease;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        OnUpdate = onUpdate;
        return this;
    }

    /// <summary>
    /// Retargets the tween while it runs; a single-value tween, such as a local Y move, keeps its
    /// target in x.
    /// </summary>
    public LTDescr setTo(Vector3 to)
    {
        To = to.x;
        return this;
    }

    /// <summary>
    /// Advances by deltaTime and applies the value; true when the tween has finished or its object
    /// is gone.
    /// </summary>
    public bool Step(float deltaTime)
    {
        if (Target == null)
        {
            return true;
        }

        Passed += deltaTime;
        var ratio = Duration > 0 ? Mathf.Min(Passed / Duration, 1f) : 1f;
        var value = From + (To - From) * Eased(ratio);
        if (MovesLocalY)
        {
            var position = Target.transform.localPosition;
            position.y = value;
            Target.transform.localPosition = position;
        }
        if (OnUpdate != null)
        {
            OnUpdate(value);
        }
        return ratio >= 1f;
    }

    /// <summary>
    /// easeShake goes out, back through the start to the other side, and ends at the start value.
    /// </summary>
    float Eased(float ratio)
    {
        switch (Ease)
        {
            case LeanTweenType.easeOutQuad:
                return ratio * (2f - ratio);
            case LeanTweenType.easeShake:
                return ratio >= 1f ? 0f : (float)Math.Sin(2 * Math.PI * ratio);
            default:
                return ratio;
        }
    }
}
