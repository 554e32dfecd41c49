using System.Collections.Generic;
using UnityEngine;

public class CameraSettings : MonoBehaviour
{
    // These settings need to be applied to the Camera prior to any edits to the
    // scene contents (like resetting transforms)

    [SerializeField]
    private float perspectiveLength = 10f;
    [SerializeField]
    private float orthoStart = 10f;
    [SerializeField]
    private float orthoBack = 30f;
    [SerializeField]
    private List<Transform> layers = new List<Transform>();

    private Camera ortho;
    private Vector3 prevCamPos;

    // Start is called before the first frame update
    void Start()
    {
        // The orthographic camera is expected to be the main camera's first child.
        ortho = UnityEngine.Camera.main.transform.GetChild(0).GetComponent<Camera>();

        // Set camera positions
        UnityEngine.Camera.main.transform.position = new Vector3(0f, 0f, orthoStart - perspectiveLength);
        // The main camera sits perspectiveLength in front of orthoStart, and the child is pushed
        // back by the same amount. With the defaults, main is at z=0 and the ortho camera at z=10.
        ortho.transform.localPosition = new Vector3(0f, 0f, perspectiveLength);

        // Calculate needed FOV for minimum perspective frustum height
        Camera.main.farClipPlane = perspectiveLength;
        // This makes the perspective frustum height at the far plane equal the ortho view height.
        // Size 5 and length 10 give atan(0.5)=26.57°, so a FOV of 53.13°.
        float angle = Mathf.Atan(ortho.GetComponent<Camera>().orthographicSize / perspectiveLength);
        Camera.main.fieldOfView = angle * 2 * Mathf.Rad2Deg;

        prevCamPos = Camera.main.transform.position;
    }

    void LateUpdate()
    {
        OrthoParallax();
        // This is updated after the parallax step, so next frame's difference is exactly this
        // frame's camera move.
        prevCamPos = Camera.main.transform.position;
    }

    // Slight parallaxing to the background; improves perspective illusion but isn't perfect
    // For maximum illusion, perspective and orthographic cameras need to be exactly lined up,
    // including their near and far planes
    private void OrthoParallax()
    {
        Vector3 camDiff = (Camera.main.transform.position - prevCamPos);
        Vector3 camMove = new Vector3(camDiff.x, camDiff.y, 0f);

        foreach (var l in layers)
        {
            // Layers closer than perspectiveLength to the camera are left unmoved.
            if (l.position.z - Camera.main.transform.position.z < perspectiveLength) continue;

            // The ratio is 0 at orthoStart and 1 at orthoBack. With the defaults, a layer at z=20
            // follows half of the camera's xy motion, and layers past orthoBack move more than the
            // camera.
            float ratio = (l.position.z - orthoStart) / (orthoBack - orthoStart);
            l.position += camMove * ratio;
        }
    }
}
