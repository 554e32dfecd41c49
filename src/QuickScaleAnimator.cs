using UnityEngine;

/// <summary>
/// Scales its object to startPos times the curves at t, with t running from 0 to 1 over duration
/// seconds. A negative t holds the animation (callers count it back up themselves); a missing curve
/// counts as 1.
/// </summary>
public class QuickScaleAnimator : MonoBehaviour
{
    public float t;

    public float duration;

    public Vector3 startPos;

    public AnimationCurve xCurve, yCurve, zCurve;

    /// <summary>
    /// Restarts the animation; callers run it by hand to replay the effect.
    /// </summary>
    public void Start()
    {
        t = 0;
    }

    void Update()
    {
        if (t < 0 || t >= 1)
        {
            return;
        }
        t = duration > 0 ? Mathf.Min(1, t + Time.deltaTime / duration) : 1;
        transform.localScale = new Vector3(startPos.x * Evaluate(xCurve), startPos.y * Evaluate(yCurve), startPos.z * Evaluate(zCurve));
    }

    float Evaluate(AnimationCurve curve)
    {
        return curve != null ? curve.Evaluate(t) : 1;
    }
}
