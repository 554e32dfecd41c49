using System;
using UnityEngine;

public class GrabParticle : MonoBehaviour
{
    public void Set(Coord center, Transform follow, double radius, Angle angle)
    {
        throw new NotImplementedException("Boss fight");
    }
}
