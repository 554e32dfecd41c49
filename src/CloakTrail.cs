using System;
using UnityEngine;

public class CloakTrail : MonoBehaviour
{
    public float alpha;

    public bool facingRight;

    public void Start()
    {
        throw new NotImplementedException("Player");
    }

    public void Step(Vector3 position, float multiplier = -1, float sputter = -1)
    {
        throw new NotImplementedException("Player");
    }

    public void Clear()
    {
        throw new NotImplementedException("Player");
    }
}
