using UnityEngine;

/// <summary>
/// One point of the legacy wind battery's stream: each step it moves speed of the way to the point
/// it is given (at most clamp of it), or jumps there when told to; width is its size.
/// </summary>
public class OldFlowParticle : MonoBehaviour
{
    public float clamp, width, speed;

    public void Step(Vector3 position, bool jump)
    {
        transform.position = jump ? position : Vector3.Lerp(transform.position, position, Mathf.Min(speed, clamp));
        transform.localScale = new Vector3(width, width, 1f);
    }
}
