using UnityEngine;

/// <summary>
/// The parent of a cage's nodes and paths; SceneNode counts the cage zones of each level.
/// </summary>
public class CageZone : MonoBehaviour
{
    public static Color CageGizmoColor = new Color(1f, 0.5f, 0f);
}
