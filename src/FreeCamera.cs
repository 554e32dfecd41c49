/*
 * Two small MonoBehaviours. CubeRotation spins its own object every frame. Movement moves its
 * object with the arrow keys, where Control switches Up and Down from vertical to depth. Space
 * turns the CubeRotation on the object named "Cube" on or off.
 */
using UnityEngine;

public class CubeRotation : MonoBehaviour
{
    private float rot;
    private float speed = 60;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // rot is never wrapped, so it keeps growing at 60 degrees per second; for example, after
        // 1.5 s it is 90.
        rot += Time.deltaTime * speed;
        // All three Euler components get the same angle, so at rot = 90 the local angles are (90,
        // 90, 90).
        transform.localEulerAngles = new Vector3(1, 1, 1) * rot;
    }
}

public class Movement : MonoBehaviour
{
    private Transform cube;
    private float speed = 10;

    // Start is called before the first frame update
    void Start()
    {
        // Looked up once by name, because the Space toggle in Update needs this reference.
        cube = GameObject.Find("Cube").transform;
    }

    // Update is called once per frame
    void Update()
    {
        // The else-if makes Left win when both keys are held; at speed 10 and a 0.02 s frame the
        // object moves 0.2 units.
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            transform.position -= new Vector3(Time.deltaTime * speed, 0, 0);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            transform.position += new Vector3(Time.deltaTime * speed, 0, 0);
        }

        // While either Control key is held, Up and Down move along Z instead of Y.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            if (Input.GetKey(KeyCode.UpArrow))
            {
                transform.position += new Vector3(0, 0, Time.deltaTime * speed);
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                transform.position -= new Vector3(0, 0, Time.deltaTime * speed);
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.UpArrow))
            {
                transform.position += new Vector3(0, Time.deltaTime * speed);
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                transform.position -= new Vector3(0, Time.deltaTime * speed);
            }
        }

        // The new state is the opposite of isActiveAndEnabled, so if the cube's GameObject is
        // inactive the component is set to enabled.
        if (Input.GetKeyDown(KeyCode.Space)) cube.GetComponent<CubeRotation>().enabled = !cube.GetComponent<CubeRotation>().isActiveAndEnabled;
    }

    /// <summary>
    /// Sets the main camera's vertical FOV so its frustum is as tall as the child orthographic
    /// camera's view at that child's depth; for example, orthographicSize 5 at a depth of 10 gives
    /// 2·atan(0.5) ≈ 53.1°.
    /// </summary>
    private void SetFOV()
    {
        Transform plane = transform.GetChild(0);
        Vector3 dist = plane.position - Camera.main.transform.position;
        float height = Vector3.Dot(dist, Camera.main.transform.forward);
        float angle = Mathf.Atan(plane.GetComponent<Camera>().orthographicSize / height);
        Camera.main.fieldOfView = angle * 2 * Mathf.Rad2Deg;
    }
}
