using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Resources templates that every level reaches on its way in: "Polygon", whose material is the
    /// base of each layer's shape material (LayerManager.ShapeMaterial), and "Canvas", cloned by
    /// EditorManager.CheckRequiredObjects when the level has none; its child 0 is the fade image.
    /// </summary>
    static class LevelAssets
    {
        public static void Register()
        {
            EngineHost.RegisterResource("Polygon", BuildPolygon);
            EngineHost.RegisterResource("Canvas", BuildCanvas);
        }

        static Object BuildPolygon()
        {
            GameObject polygon = new GameObject("Polygon");
            polygon.tag = Polygon.TAG;
            polygon.AddComponent<Polygon>();
            polygon.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Polygon" };
            return polygon;
        }

        static Object BuildCanvas()
        {
            GameObject canvas = new GameObject("Canvas");
            Content.Child(canvas, "Fader").AddComponent<Image>();
            return canvas;
        }
    }
}
