/*
 * Animates a swarm of small orbiting particles. Start clones the first child QuickScaleAnimator 12
 * times and wraps every QuickScaleAnimator found by Utils in a Particle. It gives each one a scale
 * curve that is 0 until 0.1, peaks at 0.5 and returns to 0 at 1. Each frame, every Particle places
 * its object from its animator's t.
 */
using System.Linq;
using UnityEngine;

public class WindBattery : MonoBehaviour
{

    const float rad = 2.41f;
    const int duplicate = 12;
    class Particle
    {
        public QuickScaleAnimator parent;
        public Vector3 start;
        public Quaternion rotate;
        public AnimationCurve radius;
        public Particle()
        {
            
        }
        /// <summary>
        /// Picks a new random start direction and rotation, plus a radius curve whose two ends are
        /// each 1 with even odds or otherwise random. A null argument keeps the current animator.
        /// </summary>
        public Particle Reset(QuickScaleAnimator par = null)
        {
            if(par != null)
            {
                parent = par;
            }
            
            parent.duration = Random.Range(1, 2);
            start = Random.onUnitSphere;
            rotate = Random.rotationUniform;
            radius = new AnimationCurve(new Keyframe(0, Random.value > 0.5f ? 1f : Random.value), new Keyframe(1, Random.value > 0.5f ? 1f : Random.value));
            parent.duration = Random.Range(1, 2);
            return this;
        }
        public void Update()
        {
            // Once t reaches 1 it is set to -1 and the path is redrawn; while t is below zero,
            // this code hides the object at zero scale and adds 0.1 per frame.
            if (parent.t >= 1)
            {
                parent.t = -1;
                Reset();
                return;
            }
            if (parent.t < 0)
            {
                parent.transform.localScale = Vector3.zero;
                parent.t += 0.1f;
            }
            else
            {
                // Only the first fifth of the path is used. At t = 1, the point is rotated 20% of
                // the way toward rotate, and its radius is 2.41 times radius at 0.2. Zero z keeps
                // it flat.
                var result = (Quaternion.Lerp(Quaternion.identity, rotate, parent.t * 0.2f) * start) * rad * radius.Evaluate(parent.t * 0.2f);
                result.z = 0;
                parent.transform.localPosition = result;
            }
        }
    }
    Particle[] particles;
    void Start()
    {
        var orig = GetComponentInChildren<QuickScaleAnimator>();
        for(int i = 0; i < duplicate; i++)
        {
            Instantiate(orig.gameObject, transform);
        }
        particles = Utils.GetComponentsInChildrenAlternate<QuickScaleAnimator>(this).Select((x) =>
        {
            return new Particle().Reset(x);
        }).ToArray();
        var keys = new Keyframe[] { new Keyframe(0, 0), new Keyframe(0.1f, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0) };
        foreach(var p in particles)
        {
            p.parent.xCurve = new AnimationCurve(keys);
            p.parent.yCurve = new AnimationCurve(keys);
        }
    }

    // Update is called once per frame
    void Update()
    {
        foreach(var c in particles)
        {
            c.Update();
        }
    }
}
