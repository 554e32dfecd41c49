/*
 * Runs each rendered camera image through the assigned material's shader, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BloomEffect : MonoBehaviour {

	public Material bloomeffect;

	void OnRenderImage (RenderTexture source, RenderTexture destination) {

		Graphics.Blit (source, destination, bloomeffect);

	}

}
