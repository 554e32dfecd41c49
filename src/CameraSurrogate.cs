/*
 * Draws a camera frame as editor gizmos and holds the zoom math that depends on aspect ratio.
 * Aspect is clamped to the range 5:4 to 12:5. MultiplierFromAspect maps that range onto a factor
 * between 1.5 and 1.0. HDMul, its value at 16:9, divides sizes so that a 16:9 frame is the
 * reference.
 */
using UnityEngine;

public class CameraSurrogate : MonoBehaviour {
    const float minres = 5.0f / 4.0f;
    const float maxres = 12.0f / 5.0f;
    const float multiplier = 1080.0f / 720.0f;
    const float screen = 1080.0f;

    public float size = 1.0f;
    public float width = 1920.0f;
    public float height = 1080.0f;

    float Reso {
        get {
            return width / height;
        }
    }

    private void OnDrawGizmos() {
        DrawCameraGizmo(transform.position, size, width, height, 1.0f);
    }

    public static void DrawCameraGizmo(Vector3 position, float size, float width, float height, float alpha) {
        Gizmos.color = Utils.NewAlpha(Color.white, 0.1f * alpha, false);
        // The outer box uses the widest aspect and the tallest multiplier, and matches MaxWidth by
        // MaxHeight at size 1.
        Gizmos.DrawWireCube(position, new Vector2(maxres, multiplier) * size * screen / HDMul);
        Gizmos.DrawWireCube(position, new Vector2(15.0f/8.0f, 1.0f) * size * screen / HDMul);

        float clamped = Mathf.Clamp(width/height, minres, maxres);
        float raw = RawZoomFromAspect(clamped);
        Gizmos.color = Utils.NewAlpha(Color.white, alpha, false);
        // Because clamped lies within range, the Min/ratio term is 1 and raw reduces to the
        // multiplier over HDMul. At 1920x1080, raw is exactly 1.
        Gizmos.DrawWireCube(position, new Vector2(clamped, 1.0f) * size * raw * screen);
    }

    public static float MaxWidth {
        get {
            // With the default size of 1, this is 1080 × 2.4 / HDMul.
            return screen * maxres / HDMul;
        }
    }

    public static float MaxHeight {
        get {
            return screen * multiplier / HDMul;
        }
    }

    static float HDMul {
        get {
            return MultiplierFromAspect(16.0f/9.0f);
        }
    }

    static float MultiplierFromAspect(float ratio) {
        const float low = 1.5f;
        const float high = 1.0f;

        float fraction = Calc.Along(
            1.0f / ratio,
            1.0f / minres,
            1.0f / maxres
        );

        // Mathf.Lerp clamps fraction to 0..1, so the result always lies between 1.5 and 1.0.
        return Mathf.Lerp(low, high, fraction);
    }

    /// <summary>
    /// Ratios below 5:4 use the 5:4 multiplier. Above 12:5 the zoom shrinks in proportion: ratio
    /// 4.8 contributes 2.4 / 4.8 = 0.5.
    /// </summary>
    public static float RawZoomFromAspect(float ratio) {
        return MultiplierFromAspect(Mathf.Max(ratio, minres)) / HDMul *
            Mathf.Min(ratio, maxres) / ratio;
    }
}
