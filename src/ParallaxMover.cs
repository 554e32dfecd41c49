using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Renders each distinct layer depth with its own orthographic camera parented to the perspective
/// main camera. Each camera is then shifted by a fraction of the main camera's position to give
/// parallax.
/// </summary>
public class ParallaxMover : MonoBehaviour
{
	public float quality = 1;

	// Distance from camera to orthographic side (100)
	public float perspectiveLength;
	// Layer depth that starts the transition between regular and orthographic BG
	[SerializeField]
	public float orthoStart;
	// Appear THIS far from camera always, so if too small, parallaxing will be exaggerated
	[SerializeField]
	public float orthoBack;

	private List<Camera> multiCameras = new List<Camera>();
	private List<float> layerDepths = new List<float>();
	
	private RenderTexture bgTexture; // That sweet orthographic BG texture
	private MeshRenderer quad;

	public static float MIN_DEPTH = 0.3f;
	
	private Camera ortho; // Orthographic player-depth camera

	private Camera MainCamera
	{
		get
		{
			// Looked up again if the cached camera was deactivated or lost its CameraController,
			// as can happen after a camera swap.
			if (mainCamera == null || !mainCamera.gameObject.activeSelf || !Utils.HasComponent<CameraController>(mainCamera.gameObject))
			{
				mainCamera = FindObjectOfType<CameraController>().GetComponent<Camera>();
			}
			return mainCamera;
		}
	}
	private Camera mainCamera;
	
	private int CorrectWidth
	{ get { return (int)Math.Round(Width / quality); } }
	
	private int CorrectHeight
	{ get { return (int)Math.Round(Height / quality); } }
	
	private int Width
	{ get { return MainCamera.pixelWidth; } }
	
	private int Height
	{ get { return MainCamera.pixelHeight; } }
	
	void Awake()
	{
		// Requires the main camera's first child to hold the orthographic camera.
		ortho = MainCamera.transform.GetChild(0).GetComponent<Camera>();

		// Set camera to not render background - prevent it from clearing the screen
		MainCamera.clearFlags = CameraClearFlags.Nothing;

		// Move camera back to PLAYER depth
		MainCamera.transform.position = new Vector3(0, 0, orthoStart - perspectiveLength);

		// The ortho cam is as far forward from the main cam as the BG appears
		ortho.transform.localPosition = new Vector3(0, 0, perspectiveLength);

		// Set far clip plane so that nothing gets rendered longer than the orthoCam's camera go. 
		MainCamera.farClipPlane = perspectiveLength - 0.2f;

		// Calculate camera field of view for perspective so that the important stuff is still visible
		float halfAngle = Mathf.Atan(ortho.GetComponent<Camera>().orthographicSize / perspectiveLength);
		MainCamera.fieldOfView = halfAngle * 2 * Mathf.Rad2Deg;
	}
	
	void Start()
	{
		// Deeper layers get lower camera depth, so the main camera draws after them; it is never
		// below 2. Min throws if there are no layers.
		MainCamera.depth = Math.Max(2, 1f - LayerManager.Manager.Layers.Min(x => x.SortingDepth * 10));

		SetDepths();

		// Create our multiple cameras to manage multiple layers, all so that we can use this new
		// "orthographic projection" that makes the background look straight perspective
		SetCameras();
		
		CreateTexture();
	}
	
	void OnDestroy()
	{
		if (Application.isPlaying && bgTexture != null)
		{
			Destroy(bgTexture);
		}
	}
	
	void CreateTexture()
	{
		RenderTexture texture = new RenderTexture(CorrectWidth, CorrectHeight, 16, RenderTextureFormat.ARGBFloat) { antiAliasing = 2, name = "Background_" + gameObject.name };
		texture.Create();

		if (bgTexture != null) Destroy(bgTexture);
		bgTexture = texture;

		if (quality == 1)
		{
			if (multiCameras != null)
			{
				foreach (Camera cam in multiCameras)
				{
					cam.targetTexture = null;
				}
			}
			if (quad != null)
			{
				quad.gameObject.SetActive(false);
			}
		}
		else {
			if (multiCameras != null)
			{
				foreach (Camera cam in multiCameras)
				{
					// Matches only an exact near plane of -0.01; such cameras keep drawing
					// straight to the screen.
					if (cam.nearClipPlane != -0.01f)
					{
						cam.targetTexture = bgTexture;
					}
				}
			}
			if (quad == null)
			{
				// In downscaled mode the layer cameras render into the texture, and this quad,
				// parented to the main camera, shows it. It sits just in front of the far clip.
				quad = (Instantiate(Resources.Load("BasicQuad")) as GameObject).GetComponent<MeshRenderer>();
				quad.transform.SetParent(MainCamera.transform, false);
				quad.material = quad.sharedMaterial;
				quad.gameObject.layer = LayerMask.NameToLayer("Background");
			}
			else
			{
				quad.gameObject.SetActive(true);
			}

			quad.sharedMaterial.mainTexture = bgTexture;
			// Queue 2000 is Unity's Geometry queue.
			quad.sharedMaterial.renderQueue = 2000;
			quad.transform.localPosition = new Vector3(0, 0, perspectiveLength - 0.3f);
		}
	}
	
	void SetDepths()
	{
		foreach (Layer layer in LayerManager.Manager.Layers)
		{
			// Layers at or beyond orthoStart are moved to the origin because their camera, not the
			// layer, carries the parallax offset.
			if (layer.parallaxDepth >= orthoStart)
			{
				layer.LocalPosition = new Vector2(0, 0);
			}
		}
	}

	void SetChildrenZ(Transform t)
	{
		foreach (Transform pTransform in t)
		{
			if (pTransform.localPosition.z != 0)
			{
				pTransform.localPosition = new Vector3(pTransform.position.x, pTransform.position.y, 0);
			}
			if (pTransform.childCount > 0)
			{
				SetChildrenZ(pTransform);
			}
		}
	}

	/* SetCameras
	 * Creates separate cameras for each depth that needs one, so that we can make the BG render straight (orthographic).
	 */
	void SetCameras()
	{
		multiCameras = new List<Camera>();
		layerDepths = new List<float>();

		Camera topLayer = null; // The camera of the deepest layer, which clears the screen
		float topDepth = -1;
		
		float lastDepth = -1;

		// Make a copy so we don't get a "Collection was modified error" since simple sorts might change renderables
		List<Layer> layerListCopy = LayerManager.Manager.SortedLayers;

		foreach (Layer layer in layerListCopy)
		{
			float d = layer.parallaxDepth;

			// Skip repeated depths and negative depths
			if (d == lastDepth || d < 0) continue;
			lastDepth = d;

			// A camera is created for every depth
			Camera cam = new GameObject("Camera " + d + " " + layer.name, typeof(Camera)).GetComponent<Camera>();

			// Do not clear
			cam.clearFlags = CameraClearFlags.Nothing;
			cam.targetDisplay = MainCamera.targetDisplay;

			cam.cullingMask = MainCamera.cullingMask;

			// Positive sorting depths are scaled by 10, as in cam.depth, and the 0.1 margin keeps
			// the layer's own plane inside the range.
			cam.nearClipPlane = (layer.SortingDepth > 0 ? layer.SortingDepth * 10 : layer.SortingDepth) - 0.1f;

			// Orthographic, since we want it to be the same size no matter where it appears on the screen (so it won't stretch/zoom)
			cam.orthographic = true;
			cam.orthographicSize = ortho.orthographicSize;

			cam.depth = -layer.SortingDepth * 10;
			
			// Only want player layer to be in background, many other layers have to be rendered close up (eg to be in front of player)
			if (layer != LayerManager.Manager.PlayerLayer)
			{
				// If you want to know how this works, see http://answers.unity3d.com/questions/508571/how-layermasks-work.html
				cam.cullingMask &= ~(2 << LayerMask.NameToLayer("Background") - 1);
			}

			cam.transform.parent = MainCamera.transform;

			multiCameras.Add(cam);
			layerDepths.Add(d);

			if (topLayer == null || d > topDepth)
			{
				topDepth = d;
				topLayer = cam;
			}
		}

		if (topLayer != null)
		{
			// The deepest camera clears to a solid color, because the main camera and every other
			// layer camera clear nothing.
			topLayer.clearFlags = CameraClearFlags.SolidColor;
		}

		if (multiCameras.Count > 1)
		{
			// With more than one layer camera the single ortho camera is disabled to avoid drawing
			// twice.
			ortho.gameObject.SetActive(false);
		}

		SetFarClips();
	}

	private void SetFarClips()
	{
		// Make a copy so we don't get a "Collection was modified error"
		List<Camera> sortedCameras = new List<Camera>(multiCameras);
		sortedCameras.Sort(delegate(Camera a, Camera b)
		{
			if (a.nearClipPlane > b.nearClipPlane)
			{
				return 1;
			}
			else if (a.nearClipPlane < b.nearClipPlane)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		});
		for (int i = 0; i < sortedCameras.Count; i++)
		{
			float farPlane;
			if (i == sortedCameras.Count - 1)
			{
				farPlane = sortedCameras[i].nearClipPlane + 5;
			}
			else
			{
				farPlane = sortedCameras[i + 1].nearClipPlane - 0.1f;
			}
			sortedCameras[i].farClipPlane = farPlane;
		}

		// Reads the field directly and indexes element 0, so this needs at least one layer camera
		// and MainCamera already read.
		mainCamera.farClipPlane = sortedCameras[0].nearClipPlane - 0.1f + perspectiveLength;
	}
	
	#region Update
	
	public void UpdateParallax()
	{
		UpdateLayerPositions();
		
		if (bgTexture.width != CorrectWidth || bgTexture.height != CorrectHeight)
		{
			CreateTexture();
		}
			
		if (quad != null)
		{
			float quadWidth, quadHeight;
			
			// The quad is sized to the view frustum at the camera's distance from z=0, with the
			// width widened by the aspect ratio.
			quadWidth = 2 * Mathf.Tan(Mathf.PI / 360 * MainCamera.fieldOfView) * -MainCamera.transform.position.z
							* MainCamera.pixelWidth / MainCamera.pixelHeight;
			quadHeight = 2 * Mathf.Tan(Mathf.PI / 360 * MainCamera.fieldOfView) * -MainCamera.transform.position.z;

			quad.transform.localScale = new Vector3(quadWidth, quadHeight, 1);
		}
	}
	
	private void UpdateLayerPositions()
	{
		Vector3 camPos = MainCamera.transform.position;
		Vector3 layerPos = new Vector3(camPos.x, camPos.y, 0);

		int count = multiCameras.Count;
		for (int i = 0; i < count; i++)
		{
			Transform t = multiCameras[i].transform;
			float d = layerDepths[i];
			// Layers within perspectiveLength of the camera keep their position and get no
			// parallax shift.
			if (d - MainCamera.transform.position.z < perspectiveLength)
			{
				continue;
			}

			// The follow fraction is 1 at orthoStart and 0 at orthoBack. Example: start 10, back
			// 110, depth 60 gives 0.5, so the camera follows half of the main camera's x and y.
			float followFraction = 1f - ((d - orthoStart) / (orthoBack - orthoStart));
			t.position = new Vector3(layerPos.x * followFraction, layerPos.y * followFraction, t.position.z);
		}
	}
	
	#endregion
}
