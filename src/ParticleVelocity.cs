/*
 * Each physics step moves the object by its velocity, scales the velocity by damp and turns it by
 * rotate degrees about Z. It then destroys the object if its speed has fallen below
 * destroyThreshold; the default of -1 is never reached.
 */
using UnityEngine;

public class ParticleVelocity : MonoBehaviour
{
    public Vector3 velocity;
    public float rotate;
    public float damp = 1;
    public float destroyThreshold = -1;

    void FixedUpdate()
    {
        transform.position = transform.position + velocity;
        velocity = velocity * damp;
        velocity = Quaternion.Euler(0, 0, rotate) * velocity;
        if(velocity.magnitude < destroyThreshold)
        {
            Destroy(gameObject);
        }
    }
}
