using UnityEngine;

public class Collectibird : MonoBehaviour
{
    public static int Total { get; set; }

    public Coord Velocity { get; private set; }
}
