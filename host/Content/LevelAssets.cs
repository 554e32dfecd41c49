using UnityEngine;

namespace Host
{
    /// <summary>
    /// The Resources template that every level reaches on its way in: "Polygon", whose material is the
    /// base of each layer's shape material (LayerManager.ShapeMaterial).
    /// </summary>
    static class LevelAssets
    {
        public static void Register()
        {
            EngineHost.RegisterResource("Polygon", BuildPolygon);
        }

        static Object BuildPolygon()
        {
            GameObject polygon = new GameObject("Polygon");
            polygon.tag = Polygon.TAG;
            polygon.AddComponent<Polygon>();
            polygon.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Polygon" };
            return polygon;
        }
    }
}
