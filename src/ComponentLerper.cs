using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

//This script is intended to work similar to animator for generic bits.
//You have some group of components, feed in a list of transitions to lerp across between.
public class ComponentLerper : MonoBehaviour {
    public float time;
    public AnimationCurve curve;

    private List<List<float>> start;
    private List<List<float>> end;

    /// <summary>
    /// Each inner list holds one component's public float fields, in the order the component list
    /// is read.
    /// </summary>
    public void GetSnapshot(List<List<float>> destination) {
        List<Component> components = new List<Component>();
        GetComponents(components);

        if (destination == null) {
            // This new list is only local, so a null argument leaves the caller with no snapshot.
            destination = new List<List<float>>();
        }

        destination.Clear();
        foreach (Component component in components) {
            // The lerper itself is left out so its own time field is never captured.
            if (component.GetType() != typeof(ComponentLerper)) {
                List<float> snapshot = new List<float>();
                SnapComponent(snapshot, component);

                destination.Add(snapshot);
            }
        }
    }

    public void SnapComponent(List<float> destination, Component component) {
        FieldInfo[] fields = component.GetType().GetFields();

        if (destination == null) {
            destination = new List<float>();
        }
        destination.Clear();

        foreach (FieldInfo finfo in fields) {
            // Only public, serializable instance floats are read.
            if (!finfo.IsStatic && !finfo.IsNotSerialized && finfo.IsPublic && finfo.FieldType == typeof(float)) {
                destination.Add((float)(finfo.GetValue(component)));
            }
        }
    }
}
