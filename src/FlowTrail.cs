using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The streak behind a flow particle, drawn by its LineRenderer: each Step adds the particle's
/// position as the newest point and turns the particle by angle degrees (negated for a mirrored
/// particle).
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class FlowTrail : TabulateSelf
{
    private const int Length = 8;

    public float angle;

    private readonly List<Vector3> points = new List<Vector3>();

    public void Step()
    {
        points.Insert(0, transform.position);
        if (points.Count > Length)
        {
            points.RemoveAt(Length);
        }
        LineRenderer line = GetComponent<LineRenderer>();
        line.positionCount = points.Count;
        line.SetPositions(points.ToArray());
        transform.localRotation *= Quaternion.Euler(0, 0, angle);
    }
}
