using UnityEngine;

/// <summary>
/// A flow particle that twirls: it turns by vel degrees every fixed step.
/// </summary>
public class FlowTwirl : TabulateSelf
{
    public double vel;

    void FixedUpdate()
    {
        transform.localRotation *= Quaternion.Euler(0, 0, (float)vel);
    }
}
