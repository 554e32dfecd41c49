/*
 * A box object that routes collisions through PlayObject.Collide and lazily builds its own
 * material copy from the layer manager's shape material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BoxTestObject : BoxObject {
    [SerializeField] Material mat;

    public override void Collide<T>(T other) {
        PlayObject.Collide<T,BoxTestObject>(other, this);
    }

    public Material Mat {
        get {
            // Unity's null check is also true for a destroyed material, so an unassigned or
            // destroyed mat is rebuilt on the next access.
            if (mat == null) {
                mat = new Material(LayerManager.Manager.ShapeMaterial);
                mat.name = "New material";
                
                mat.hideFlags = HideFlags.None;

                Debug.Log("remade");
            }
            return mat;
        }
    }

    protected override void OnStart() {
        Debug.Log(Mat);
    }

    protected override void OnDrawGizmos() {
        base.OnDrawGizmos();
    }
}
