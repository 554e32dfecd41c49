/*
 * Moves count streams around this object. Each Stream keeps a rotation that places its point on a
 * sphere of the given radius and turns it by a small random rotation every frame. The projected
 * point is fed to an OldFlowParticle spawned from the spawn prefab.
 */
using UnityEngine;

public class WindBatteryLegacy : MonoBehaviour
{
    public GameObject spawn;
    public int count = 20;
    public float radius = 256f;
    [Range(0f, 1f)]
    public float speed = .01f;
    class Stream
    {
        WindBatteryLegacy parent;
        Quaternion position;
        Quaternion velocity;
        Quaternion velocity2;
        float tween;
        OldFlowParticle render;
        public Stream() { }
        public void Initialize(WindBatteryLegacy parent)
        {
            this.parent = parent;
            position = Random.rotationUniform;
            // speed sets how far each random rotation lies from identity: 0 means no motion, and 1
            // allows any random rotation.
            velocity = Quaternion.Lerp(Quaternion.identity, Random.rotationUniform, parent.speed);
            velocity2 = Quaternion.Lerp(Quaternion.identity, Random.rotationUniform, parent.speed);
            tween = 0;
            render = Instantiate(parent.spawn, parent.transform).GetComponent<OldFlowParticle>();
            render.gameObject.name = "BatteryStream";
            render.clamp = 1;
            render.width = 4;
            render.speed = 1;
        }
        public void Step()
        {
            // The per-frame rotation blends from velocity to velocity2 over about 100 frames. Then
            // velocity2 becomes velocity and a new target is drawn, so the spin changes direction
            // smoothly.
            position = Quaternion.Slerp(velocity, velocity2, tween) * position;
            tween += 1f * 0.01f;
            if (tween >= 1f)
            {
                tween += -1f;
                velocity = velocity2;
                velocity2 = Quaternion.Lerp(Quaternion.identity, UnityEngine.Random.rotationUniform, parent.speed);
            }
            // z is replaced with the parent's own z so the stream stays in its plane.
            var v = parent.transform.position + position * Vector3.right * parent.radius;
            render.Step(new Vector3(v.x, v.y, parent.transform.position.z), false);
        }
    }
    Stream[] streams;
    // Start is called before the first frame update
    void Start()
    {
        streams = new Stream[count];
        for(int i = 0; i < count; i++)
        {
            streams[i] = new Stream();
            streams[i].Initialize(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        foreach(Stream s in streams)
        {
            s.Step();
        }
    }
}
