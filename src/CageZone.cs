using UnityEngine;

public class CageZone : MonoBehaviour
{
    public static Color CageGizmoColor;
}
