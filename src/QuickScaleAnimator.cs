using System;
using UnityEngine;

public class QuickScaleAnimator : MonoBehaviour
{
    public float t;

    public float duration;

    public Vector3 startPos;

    public AnimationCurve xCurve, yCurve, zCurve;

    public void Start()
    {
        throw new NotImplementedException("Level flow and save slots");
    }
}
