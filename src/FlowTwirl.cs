using UnityEngine;

public class FlowTwirl : MonoBehaviour
{
    public double vel;
}
