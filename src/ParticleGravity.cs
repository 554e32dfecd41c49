/*
 * Each physics step moves the object by its velocity and then adds gravity to that velocity,
 * giving simple per-step falling motion.
 */
using UnityEngine;

public class ParticleGravity : MonoBehaviour
{
    private Vector3 velocity;
    public Vector3 Velocity { set { velocity = value; } get { return velocity; } }
    public Vector3 gravity = Vector3.zero;
    void FixedUpdate()
    {
        transform.position = transform.position + velocity;
        velocity = velocity + gravity;
    }
}
