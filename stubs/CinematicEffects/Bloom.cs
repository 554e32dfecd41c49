// Stand-in for the Bloom image effect of the cinematic effects package: src/CameraController.cs adds it, settings toggle it.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    public class Bloom : MonoBehaviour
    {
    }
}
