// Stand-in for the game engine's rendering, audio, animation and particle state holders: only the types and members the
// game's scripts call. They keep what the code sets and give it back; nothing is drawn or heard.
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
namespace UnityEngine {
  public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
  [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

  public class Camera : Behaviour {
    // The first enabled camera on an active object tagged "MainCamera".
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");
    public static Camera current => main;

    float aspectSet;
    public float orthographicSize { get; set; } = 5;
    public bool orthographic { get; set; }
    // Width over height of the target until set.
    public float aspect { get => aspectSet > 0 ? aspectSet : (float)pixelWidth / pixelHeight; set => aspectSet = value; }
    public float fieldOfView { get; set; } = 60;
    public float nearClipPlane { get; set; } = 0.3f;
    public float farClipPlane { get; set; } = 1000;
    public float depth { get; set; }
    public int cullingMask { get; set; } = -1;
    public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
    public Color backgroundColor { get; set; }
    public DepthTextureMode depthTextureMode { get; set; }
    public RenderTexture targetTexture { get; set; }
    public int targetDisplay { get; set; }
    public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.currentResolution.width;
    public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.currentResolution.height;
    public Matrix4x4 projectionMatrix { get; set; }

    public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));

    // z is the distance in front of the camera, along its forward axis.
    public Vector3 ViewportToWorldPoint(Vector3 p) {
      float halfHeight = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
      Vector3 local = new Vector3((p.x * 2 - 1) * halfHeight * aspect, (p.y * 2 - 1) * halfHeight, p.z);
      return transform.position + transform.rotation * local;
    }
  }

  public class Renderer : Component {
    // The copy that `material` made for this renderer, and the property block; neither is carried into a clone.
    [NonSerialized] Material instance;
    [NonSerialized] ImmutableDictionary<string, object> block;

    public bool enabled { get; set; } = true;
    // Reading `material` gives this renderer its own copy of the shared material, made once.
    public Material material {
      get { if (sharedMaterial != null && sharedMaterial != instance) sharedMaterial = instance = new Material(sharedMaterial); return sharedMaterial; }
      set => sharedMaterial = value;
    }
    public Material sharedMaterial { get; set; }
    public string sortingLayerName { get; set; } = "Default";
    public int sortingOrder { get; set; }
    public Rendering.ShadowCastingMode shadowCastingMode { get; set; } public bool receiveShadows { get; set; }
    public Rendering.LightProbeUsage lightProbeUsage { get; set; } public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }
    // Both copy: the block given is not kept, the block filled is replaced with this renderer's values.
    public void GetPropertyBlock(MaterialPropertyBlock b) { b.props = block ?? ImmutableDictionary<string, object>.Empty; }
    public void SetPropertyBlock(MaterialPropertyBlock b) { block = b?.props; }
  }

  public class SpriteRenderer : Renderer {
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
    public bool flipX { get; set; }
    public Vector2 size { get; set; }
  }

  public class MeshRenderer : Renderer {}

  public class LineRenderer : Renderer {
    Vector3[] positions = new Vector3[0];
    public int positionCount { get => positions.Length; set { Vector3[] p = positions; Array.Resize(ref p, value); positions = p; } }
    public bool useWorldSpace { get; set; } = true;
    public float widthMultiplier { get; set; } = 1;
    public Gradient colorGradient { get; set; } = new Gradient();
    // Only the first positionCount points are taken or given; the stored array is replaced, never written into.
    public void SetPositions(Vector3[] p) { Vector3[] copy = (Vector3[])positions.Clone(); Array.Copy(p, copy, Math.Min(p.Length, copy.Length)); positions = copy; }
    public int GetPositions(Vector3[] p) { int n = Math.Min(p.Length, positions.Length); Array.Copy(positions, p, n); return n; }
  }

  public class MeshFilter : Component { public Mesh sharedMesh { get; set; } }
  public class TextMesh : Component { public string text { get; set; } }

  // Parameters and the last state played are kept; no clip runs.
  public class Animator : Behaviour {
    [NonSerialized] Dictionary<string, object> parameters;
    [NonSerialized] int state, stateLayer;
    [NonSerialized] float stateTime;
    public void SetBool(string n, bool v) { (parameters ??= new Dictionary<string, object>())[n] = v; }
    public void SetInteger(string n, int v) { (parameters ??= new Dictionary<string, object>())[n] = v; }
    public void PlayInFixedTime(int stateNameHash, int layer, float fixedTime) { state = stateNameHash; stateLayer = layer; stateTime = fixedTime; }
    public float speed { get; set; } = 1;
  }

  public class AudioListener : Behaviour { }
  public class AudioSource : Behaviour {
    public float volume { get; set; } = 1; public int timeSamples { get; set; }
    public AudioClip clip { get; set; } public float pitch { get; set; } = 1; public bool loop { get; set; }
    public bool isPlaying { get; private set; }
    public float time { get; private set; }
    public void Play() { isPlaying = true; time = 0; } public void Stop() { isPlaying = false; }
    // A clip that does not loop stops at its end.
    void Update() { if (!isPlaying || loop || clip == null) return; time += Time.deltaTime * pitch; if (time >= clip.length) Stop(); }
  }
  public class ParticleSystem : Component { public bool IsAlive() => false; }
  public class Collider2D : Behaviour { }
  public class PolygonCollider2D : Collider2D { public Vector2[] points { get; set; } = new Vector2[0]; public Vector2[] GetPath(int i) => points; }
  public class CanvasGroup : Behaviour { public float alpha { get; set; } = 1; public bool interactable { get; set; } = true; }

  // Named properties (colours, floats, textures; ints are kept as floats). The bag is immutable, so copies may share it.
  public class Material : Object {
    ImmutableDictionary<string, object> props = ImmutableDictionary<string, object>.Empty;
    Shader shader;
    public Material(Shader s) { shader = s; }
    public Material(Material m) { props = m.props; shader = m.shader; renderQueue = m.renderQueue; name = m.name; }
    public int renderQueue { get; set; }
    public Texture mainTexture { get => props.GetValueOrDefault("_MainTex") as Texture; set => props = props.SetItem("_MainTex", value); }
    public Color GetColor(string n) => props.GetValueOrDefault(n) is Color c ? c : default;
    public float GetFloat(string n) => props.GetValueOrDefault(n) is float f ? f : 0;
    public void SetColor(string n, Color c) { props = props.SetItem(n, c); }
    public void SetFloat(string n, float v) { props = props.SetItem(n, v); }
    public void SetInt(string n, int v) { props = props.SetItem(n, (float)v); }
    public bool HasProperty(string n) => props.ContainsKey(n);
  }

  public class Shader : Object { }

  public class Mesh : Object {
    public Vector3[] vertices { get; set; } = new Vector3[0];
    public int[] triangles { get; set; } = new int[0];
    public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; triangles = new int[0]; }
    public void MarkDynamic() {} public void RecalculateBounds() {} public void RecalculateNormals() {}
    public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
    public void SetTriangles(int[] t, int submesh) { triangles = (int[])t.Clone(); }
  }

  public class Sprite : Object { }
  public class Texture : Object { public int width { get; set; } public int height { get; set; } }
  public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11 }
  public class RenderTexture : Texture {
    public RenderTexture(int w, int h, int depth) { width = w; height = h; }
    public RenderTexture(int w, int h, int depth, RenderTextureFormat f) : this(w, h, depth) {}
    public int antiAliasing { get; set; } public bool Create() => true;
  }

  // The host makes placeholder clips by setting length (seconds) and samples.
  public class AudioClip : Object { public float length { get; set; } public int samples { get; set; } }

  public sealed class MaterialPropertyBlock {
    internal ImmutableDictionary<string, object> props = ImmutableDictionary<string, object>.Empty;
    public void SetColor(string n, Color c) { props = props.SetItem(n, c); }
    public void SetFloat(string n, float v) { props = props.SetItem(n, v); }
    public void SetTexture(string n, Texture t) { props = props.SetItem(n, t); }
    public Texture GetTexture(string n) => props.GetValueOrDefault(n) as Texture;
  }

  public static class Gizmos { public static Color color { get; set; } public static Matrix4x4 matrix { get; set; }
    public static void DrawLine(Vector3 a, Vector3 b) {} public static void DrawCube(Vector3 c, Vector3 s) {} public static void DrawWireCube(Vector3 c, Vector3 s) {} public static void DrawSphere(Vector3 c, float r) {} public static void DrawWireSphere(Vector3 c, float r) {}     public static void DrawMesh(Mesh m) {} public static void DrawMesh(Mesh m, Vector3 p) {} }
  public static class Graphics { public static void Blit(Texture s, RenderTexture d, Material m) {} }
  public static class Physics2D { public static Collider2D[] OverlapPointAll(Vector2 p) => new Collider2D[0]; }
  public class AnimationEvent { public string stringParameter { get; set; } }
}
namespace UnityEngine.Audio {
  // Exposed parameters by name, kept as set.
  public class AudioMixer : Object {
    readonly System.Collections.Generic.Dictionary<string, float> values = new System.Collections.Generic.Dictionary<string, float>();
    public bool SetFloat(string n, float v) { values[n] = v; return true; }
    public bool GetFloat(string n, out float v) => values.TryGetValue(n, out v);
  }
}
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly } public enum LightProbeUsage { Off = 0, BlendProbes = 1 } public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple } }
// Named by a using line in src; a type must exist for the namespace to exist.
