using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Instantiates prefabs in this gameObject at the same position and rotation in local space.
/// This allows us to offload certain scene components from the actual scene hierarchy and into own
/// gameObject, neatly together.
/// </summary>
public class PrefabInstantiator : MonoBehaviour {
    public List<GameObject> prefabs;
    void Awake() {
        foreach (GameObject prefab in this.prefabs) {
            // Passing false keeps the prefab's local position and rotation relative to this
            // object.
            GameObject obj = Instantiate(prefab, transform, false);
            // Setting the name to the prefab's removes the "(Clone)" suffix Unity adds to
            // instances.
            obj.name = prefab.name;
        }
    }
}
