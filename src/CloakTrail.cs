using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ribbon of the bird's cloak: the last points the cloak passed through, drawn by the
/// LineRenderer below it, newest first.
/// </summary>
public class CloakTrail : MonoBehaviour
{
    private const int Length = 24;

    public float alpha;

    public bool facingRight;

    private LineRenderer line;

    private readonly List<Vector3> points = new List<Vector3>();

    public void Start()
    {
        line = GetComponentInChildren<LineRenderer>();
        Clear();
    }

    /// <summary>
    /// multiplier scales the ribbon's width and sputter (0 to 1) is how much of its alpha flickers
    /// away; -1 leaves either at its default of 1 and 0.
    /// </summary>
    public void Step(Vector3 position, float multiplier = -1, float sputter = -1)
    {
        points.Insert(0, position);
        if (points.Count > Length)
        {
            points.RemoveAt(Length);
        }
        line.positionCount = points.Count;
        line.SetPositions(points.ToArray());
        line.widthMultiplier = multiplier < 0 ? 1 : multiplier;
        float shown = alpha * (1 - Mathf.Max(sputter, 0) * Random.value);
        Gradient gradient = new Gradient();
        gradient.alphaKeys = new[] { new GradientAlphaKey(shown, 0), new GradientAlphaKey(0, 1) };
        line.colorGradient = gradient;
    }

    public void Clear()
    {
        points.Clear();
        line.positionCount = 0;
    }
}
