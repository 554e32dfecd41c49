using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A static class for instantiating materials so we do not modify them outside of runtime.
/// This waiting to instantiate our materials is a given work-around since *ALL*
/// modifications done outside runtime to material properties, once edited,
/// are globally done. Yes, every material everywhere will share the same properties
/// when done this way. This is just a method of combatting that, so we can edit materials
/// in our prefabs, see what they look like, and not need to insantiate them EVERY LEVEL.
/// </summary>

public static class MaterialInstantiator {
    /// <summary>
    /// Maps each source material to its one runtime copy; the copies are also checked as values so
    /// a copy is never copied again.
    /// </summary>
    private static Dictionary<Material, Material> instances = new Dictionary<Material, Material>();
    /// <summary>
    /// A shared buffer that every call clears, so these methods must not be nested.
    /// </summary>
    private static List<Renderer> search = new List<Renderer>();

    /// <summary>
    /// This is essentially for looking for material instances if they exist, and then replacing
    /// them otherwise.
    /// </summary>
    public static T SweepMaterials<T>(this T target) where T : Component {
        search.Clear();
        target.GetComponentsInChildren(true, search);

        foreach (Renderer itt in search) {
            // Only materials that already have a copy are swapped; nothing new is made here.
            if (itt.sharedMaterial != null && instances.ContainsKey(itt.sharedMaterial)) {
                itt.sharedMaterial = instances[itt.sharedMaterial];
            }
        }

        return target;
    }

    /// <summary>
    /// This is essentially for looking for material instances if they exist, and then replacing
    /// them otherwise.
    /// </summary>
    public static GameObject SweepMaterials(this GameObject target) {
        search.Clear();
        target.GetComponentsInChildren(true, search);

        foreach (Renderer itt in search) {
            if (itt.sharedMaterial != null && instances.ContainsKey(itt.sharedMaterial)) {
                itt.sharedMaterial = instances[itt.sharedMaterial];
            }
        }

        return target;
    }

    public static Material InstantiateMaterial(Transform parent, ref Material mat, bool forceInstance = false) {
        if (mat != null) {

            Material inst = null;

            // Unless forced, every source material shares one cached copy, and an existing copy is
            // not copied again.
            if (!forceInstance) { 
                if (instances.ContainsKey(mat)) {
                    inst = instances[mat];
                } else if (instances.ContainsValue(mat)) {
                    Debug.LogWarning("Material is already an instance.");
                } else {
                    inst = UnityEngine.Object.Instantiate(mat);

                    Debug.Log("New Material instance: " + mat.name);
                    instances.Add(mat, inst);
                }
            } else {
                // A forced copy is not added to the cache, so later sweeps will not hand it out.
                inst = UnityEngine.Object.Instantiate(mat);
            }

            if (inst != null) {
                if (parent == null) {
                    // With no parent, every renderer in the scene using this material is switched
                    // to the copy.
                    foreach (Renderer renderer in UnityEngine.Object.FindObjectsOfType<Renderer>()) {
                        if ((renderer.sharedMaterial) == mat) {
                            renderer.sharedMaterial = inst;
                        }
                    }
                } else {
                    search.Clear();
                    parent.GetComponentsInChildren(true, search);

                    foreach (Renderer renderer in search) {
                        if ((renderer.sharedMaterial) == mat) {
                            renderer.sharedMaterial = inst;
                        }
                    }
                }

                // The caller's reference is replaced with the copy.
                mat = inst;
            }
        } else {
            Debug.LogWarning("Object: " + mat + " to instantiate is null.");
        }

        return mat;
    }
}
