using System;
using UnityEngine;

public class OldFlowParticle : MonoBehaviour
{
    public float clamp, width, speed;

    public void Step(Vector3 position, bool flag)
    {
        throw new NotImplementedException("Boss fight");
    }
}
