/*
 * Two AnimationData subtypes; only PlayerAnimation adds data, a list of cloak points.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerAnimation : AnimationData
{
    public List<Vector3> cloakPoint;
}

public class SimpleAnimation : AnimationData
{
}
