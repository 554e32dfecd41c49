/*
 * In edit mode, while the static zooming flag is on (ZoomStart sets it, ZoomStop clears it), draws
 * a translucent box at the VectorEditor's mouse position, sized from the scene camera's aspect
 * ratio.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorCameraTools : MonoBehaviour 
{
	public static bool zooming = false;
	private static VectorEditor ve;
	private static Camera cam;

	public static Bounds bounds;

	void Awake()
	{
	}

	void Start () 
	{
		ve = transform.GetComponent<VectorEditor>();
	}

	protected virtual void OnDrawGizmos() 
	{
		if(!zooming)
			return;

		Gizmos.color = new Color (1, 1, 1, 0.5f);

		// These caches are static, so all instances share them, and they are filled lazily.
		if (ve == null)
			ve = transform.GetComponent<VectorEditor> ();
		if (cam == null)
			cam = GameObject.Find ("SceneCamera").GetComponent<Camera> ();

		Gizmos.DrawCube (ve.mouse, new Vector2 (cam.aspect * 1670, cam.aspect * 965));
	}

	public static void ZoomStart()
	{
		zooming = true;
	}

	public static void ZoomStop()
	{
		zooming = false;
	}

	public static void Zoom()
	{
	}
}
