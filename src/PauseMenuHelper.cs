/*
 * Declares an empty MonoBehaviour with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuHelper : MonoBehaviour
{

}
