using System;
using UnityEngine;

public class FlowTrail : MonoBehaviour
{
    public float angle;

    public void Step()
    {
        throw new NotImplementedException("Player");
    }
}
