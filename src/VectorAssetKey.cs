/*
 * Holds a start and end point and checks whether an existing Vector has exactly those endpoints,
 * or copies them in.
 */
using UnityEngine;

public class VectorAssetKey : MonoBehaviour
{
    public Vector2 startPoint;
    public Vector2 endPoint;

    public bool Matches(Vector v)
    {
        return v.Exists && v.Start == startPoint && v.End == endPoint;
    }

    public void Set(Vector v)
    {
        if (!v.Exists)
            return;

        startPoint = v.Start.V2;
        endPoint = v.End.V2;
    }
}
