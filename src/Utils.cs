/*
 * Gathers extension methods and small value types for component lookup, searches that include
 * inactive objects, renderer, transform and color tweaks, enum and string helpers, frame-time
 * formatting, offset audio playback, reflection copying, fixed-step interpolation and linear
 * remapping. The methods act only on their arguments. The one piece of shared state is
 * UpdateLerping's static lerp function, which each closed type T keeps and reuses across all its
 * instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public static class Utils
{
    /// <summary>
    /// Adds a T only when none is found, so repeated calls never stack duplicates.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component obj) where T : Component
    {
        T component = obj.GetComponent<T>();
        if (component == null) { component = obj.gameObject.AddComponent<T>(); }
        return component;
    }

	public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
	{
		T component = obj.GetComponent<T>();
		if (component == null) { component = obj.AddComponent<T>(); }
		return component;
	}

    public static bool HasComponent<T>(this GameObject obj) where T : Component
    {
	    return obj.GetComponent<T>() != null;
    }

    /// <summary>
    /// Yields the first T on each direct child; deeper descendants are not searched.
    /// </summary>
    public static IEnumerable<T> GetComponentsInImmediateChildren<T>(this Transform obj) where T : Component
    {
        for (int i = 0; i < obj.childCount; i++)
        {
            Transform t = obj.GetChild(i);
            if (t.gameObject.HasComponent<T>()) { yield return t.GetComponent<T>(); }
        }
    }

	public static T[] GetComponentsInChildrenAlternate<T>(this Component obj) where T : Component
	{
		return obj.GetComponentsInChildren<T>();
    }
    
	public static IEnumerable<T> FindObjectsOfTypeIncludingInactive<T>()
	{
		// Searches only the active scene's roots; passing true includes inactive objects, but
		// other loaded scenes are skipped.
		return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(x => x.GetComponentsInChildren<T>(true));
	}

	public static T FindObjectOfTypeIncludingInactive<T>()
	{
		// ReferenceEquals drops roots that yielded no match; default is returned when none
		// matches.
		return SceneManager.GetActiveScene().GetRootGameObjects().Select(x => x.GetComponentInChildren<T>(true)).FirstOrDefault(x => !ReferenceEquals(x, null));
	}

	public static bool IsSceneInHierarchy(this Scene s)
	{
		for (var i = 0; i < SceneManager.sceneCount; i++)
			if (SceneManager.GetSceneAt(i) == s)
				return true;
		return false;
	}

	public static void SetPropertyBlockPreserveTexture(this Renderer rend, MaterialPropertyBlock block)
	{
		Texture tex = null;

		// Reads the renderer's current _MainTex before the new block replaces every override, then
		// writes it back on top when one existed, so it survives even if block sets its own
		// _MainTex.
		MaterialPropertyBlock internalProps = new MaterialPropertyBlock();
		rend.GetPropertyBlock(internalProps);
		tex = internalProps.GetTexture("_MainTex");

		rend.SetPropertyBlock(block);

		rend.GetPropertyBlock(internalProps);

		if (tex != null)
		{
			internalProps.SetTexture("_MainTex", tex);
			rend.SetPropertyBlock(internalProps);
		}
	}

	public static Gradient GradientField(string label, Gradient gradient, params GUILayoutOption[] options)
	{
		return new Gradient();
	}

	public static Transform GetOrMakeAntiTransform(this Transform obj)
	{
		var anti = obj.Find("AntiTransform");
		if (anti == null)
		{
			anti = new GameObject("AntiTransform").transform;
			// SetParent keeps world placement by default, so the new child, made at the world
			// origin, gets local values that offset its parent's transform at creation time.
			anti.SetParent(obj);
		}
		return anti;
	}

	public static void LerpTransformTo(this Transform target, Transform destination, float lerp)
	{
		// Unclamped, so a lerp above 1 overshoots destination; position and rotation are
		// world-space, while scale is local.
		target.position = Vector3.LerpUnclamped(target.position, destination.position, lerp);
		target.rotation = Quaternion.LerpUnclamped(target.rotation, destination.rotation, lerp);
		target.localScale = Vector3.LerpUnclamped(target.localScale, destination.localScale, lerp);
	}

	public static T DebugDifference<T>(string message, T original, T updated) where T : IEquatable<T>
	{
		// message receives original as {0} and updated as {1}; updated is always returned, so a
		// call can wrap an assignment.
		if (!original.Equals(updated))
		{
			Debug.Log(string.Format(message, original, updated));
		}

		return updated;
	}

	public static IEnumerable<T> EnumEnumerable<T>()
	{
		var enumArr = Enum.GetValues(typeof(T));
		foreach (var e in enumArr)
			yield return (T) e;
	}

	public static SpriteRenderer MakeSpriteGameObject(Sprite sprite, Transform parent = null, string name = null)
	{
		var newGameObject = new GameObject(name ?? sprite.name, typeof(SpriteRenderer));
		var sr = newGameObject.GetComponent<SpriteRenderer>();
		sr.sprite = sprite;
		// Passing false keeps the zero local position, placing the sprite at the parent's origin.
		if (parent != null) sr.transform.SetParent(parent, false);
		return sr;
	}

	public static string AggregateString(this IEnumerable<string> source, string delimiter)
	{
		// Empty items are dropped, so no doubled delimiters appear: with ",", the items a, empty,
		// b fold to a, then a,b. An empty source makes Aggregate throw.
		return source.Aggregate((x, y) => (!string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y)) ? x + delimiter + y : (!string.IsNullOrEmpty(x) ? x : (!string.IsNullOrEmpty(y) ? y : string.Empty)));
	}

	public struct Vector2Comparer : IComparer<Vector2>
	{
		public int Compare(Vector2 a, Vector2 b)
		{
			var c = a.x.CompareTo(b.x);
			// Orders by x, then by y, so (1, 5) precedes (2, 0).
			return c == 0 ? a.y.CompareTo(b.y) : c;
		}
	}

	public struct InlineEqualityComparer<T> : IEqualityComparer<T>
	{
		
		private readonly Func<T, T, bool> equals;
		private readonly Func<T, int> hash;

		public InlineEqualityComparer(Func<T, T, bool> equals, Func<T, int> hash)
		{
			this.equals = equals;
			this.hash = hash;
		}

		public bool Equals(T x, T y)
		{
			return equals(x, y);
		}

		public int GetHashCode(T obj)
		{
			return hash(obj);
		}
	}

	public static string FormatFrameTime(int frames)
	{
		if (frames < 1)
			return "--:--.---";
		// Seconds are frames times Time.fixedDeltaTime divided by 0.8: 120 frames at 0.02 give 3
		// seconds, shown as 00:03:000.
		var time = TimeSpan.FromSeconds(frames * Time.fixedDeltaTime / 0.8f);
		if (time.Days > 0)
			return "--:--.---";

		// Hours fold into minutes, so 1 h 5 min shows as 65; a day or more returns the
		// placeholder.
		return $"{time.Hours * 60 + time.Minutes:D2}:{time.Seconds:D2}:{time.Milliseconds:D3}";
	}

	[Serializable]
	public class FloatEvent : UnityEvent<float> { }

	public static void PlayOneShotFromEnd(AudioClip clip, float time)
	{
		var source = AudioPool.PlayOneShot(clip, 1f, 1f);
		// Starts where time seconds remain: a 2 s clip of 88200 samples with time 0.5 starts at
		// sample 66150, bounded through Calc.Clamp to 0 and samples - 1.
		source.timeSamples = Calc.Clamp((int)(clip.samples * (clip.length - time) / clip.length), 0, clip.samples - 1);
	}

	public static void PushKey(this AnimationCurve curve, float value) {
		// Needs at least two keys; keys returns a copy, so the shifted array is assigned back,
		// keeping the last two values pushed.
		var keyframes = curve.keys;
		keyframes[0].value = keyframes[1].value;
		keyframes[1].value = value;
		curve.keys = keyframes;
	}

	public static Vector3 HSV(this Color color)
	{
		Color.RGBToHSV(color, out var h, out var s, out var v);
		return new Vector3(h, s, v);
	}

	public static Color NewAlpha(this Color color, float value, bool clamp = false)
	{
		return new Color(color.r, color.g, color.b, clamp ? Mathf.Clamp01(value) : value);
	}

	/// <summary>
	/// Linearly lerp from a color to another.<br/>
	/// Like MoveTowards but for colors!
	/// </summary>
	public static Color LinearLerp(this Color from, Color to, float clamp)
	{
		// Each channel, alpha included, moves by at most |clamp|: r 0.2 toward 1.0 with clamp 0.3
		// becomes 0.5.
		clamp = Mathf.Abs(clamp);
		return new Color
		(
			from.r + Mathf.Clamp(to.r - from.r, -clamp, clamp), 
			from.g + Mathf.Clamp(to.g - from.g, -clamp, clamp),
			from.b + Mathf.Clamp(to.b - from.b, -clamp, clamp),
			from.a + Mathf.Clamp(to.a - from.a, -clamp, clamp)
		);
	}

	/// <summary>
	/// Converts a Vector2 to a Tuple. <br/>
	/// </summary>
	public static Tuple<float, float> ToTuple(this Vector2 vector)
	{
		return new Tuple<float, float>(vector.x, vector.y);
	}

	/// <summary>
	/// Converts a Tuple to a Vector2.<br/>
	/// </summary>
	public static Vector2 ToVector2(this Tuple<float, float> tuple)
	{
		return new Vector2(tuple.a, tuple.b);
	}

	public static T ChooseRandom<T>(params T[] options)
	{
		// Random.value can be exactly 1, which Mathf.Min maps to the last index; three options at
		// 0.5 pick index 1.
		return options[Mathf.Min((int)(UnityEngine.Random.value * options.Length), options.Length - 1)];
	}

	public static IEnumerable<UnityEngine.Object> GetListeners(this UnityEvent unityEvent)
	{
		// Only persistent listeners from the serialized event are listed, not ones added with
		// AddListener.
		return Enumerable.Range(0, unityEvent.GetPersistentEventCount()).Select(x => unityEvent.GetPersistentTarget(x));
	}

	public static IEnumerable<GameObject> SelectGameObjects(this IEnumerable<UnityEngine.Object> objects)
	{
		// Where(x => x) uses Unity's truth test, dropping nulls, failed casts and destroyed
		// objects; Union removes duplicates.
		return objects.Select(x => x as Component).Where(x => x)
			.Select(x => x.gameObject).Union(objects.Select(x => x as GameObject)
				.Where(x => x));
	}

	/// <summary>
	/// Does nothing when the runtime types differ. Copies only public, writable instance fields and
	/// read-write properties, leaving those of Component and Object (name, tag) to the destination.
	/// </summary>
	public static void CopyOver(Component source, Component destination)
	{
		if (source.GetType() != destination.GetType())
			return;

		// Values are assigned directly, so reference-type members end up shared by both
		// components.
		FieldInfo[] fields = destination.GetType().GetFields();
		foreach (var f in fields) {
			if (!f.IsInitOnly && !f.IsLiteral) {
				f.SetValue(destination, f.GetValue(source));
			}
		}
		PropertyInfo[] properties = destination.GetType().GetProperties();
		foreach (var p in properties) {
			if (p.CanWrite && p.CanRead && p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(UnityEngine.Object)) {
				p.SetValue(destination, p.GetValue(source, null), null);
			}
		}
	}

	/// <summary>
	/// A self-contained struct for updating something at fixed steps, interpolating between the last two values<br />
	/// </summary>
	/// <typeparam name="T">The type to lerp</typeparam>
	[Serializable]
	public struct UpdateLerping<T> where T : struct
	{
	    /// <summary>
	    /// Static, so all instances for one T share it; only the first constructor call that finds
	    /// it unset stores its argument, and the conversion from T sets nothing.
	    /// </summary>
	    private static Func<T, T, float, T> lerpFunction;
	    private T current;
	    private T previous;

	    public UpdateLerping(Func<T, T, float, T> lerpFunction)
	    {
		    current = default;
		    previous = default;
	        if (UpdateLerping<T>.lerpFunction == null)
	            UpdateLerping<T>.lerpFunction = lerpFunction;
	    }

	    public static T Lerp(T a, T b, float i) => lerpFunction(a, b, i);

	    public static implicit operator T(UpdateLerping<T> self) => self.current;
	    public static implicit operator UpdateLerping<T>(T value) {
	        return new UpdateLerping<T> { previous = value, current = value };
	    }

	    public void Push(T value)
	    {
	        previous = current;
	        current = value;
	    }

	    public T GetInUpdate()
	    {
	        // The fraction is how far Time.time has moved past the last fixed step: 0 gives
	        // previous, 1 gives current.
	        if (!PhysicsObject.SUPPRESS_SUBFRAME_UPDATE) return lerpFunction(previous, current, (Time.time - Time.fixedTime) / Time.fixedDeltaTime);
	        return current;
	    }
	}

	[Serializable]
	public struct FloatRemap
	{
	    public float fromA, fromB, toA, toB;

	    public FloatRemap(bool setDefault)
	    {
		    fromA = 0;
		    fromB = 1;
		    toA = 0;
		    toB = 1;
	    }

	    /// <summary>
	    /// Maps fromA..fromB onto toA..toB without clamping: with 0, 10, 100, 200, the value 5
	    /// becomes 150. fromA must differ from fromB.
	    /// </summary>
	    public float Remap(float value) => toA + ((value - fromA) * (toB - toA) / (fromB - fromA)); 
	}

	[Serializable]
	public struct CoordRemap
	{
	    public Coord fromA, fromB, toA, toB;

	    public CoordRemap(bool setDefault)
	    {
		    fromA = Coord.Zero;
		    fromB = Coord.One;
		    toA = Coord.Zero;
		    toB = Coord.One;
	    }

		public Coord Remap(Coord value) => toA + ((value - fromA) * (toB - toA) / (fromB - fromA));
	}
}
