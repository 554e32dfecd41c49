/*
 * Holds the splash shader's speed and main color. UpdateMyColor copies the color from the nearest
 * Layer on this object or its parents and applies the block to the sprite renderer.
 */
using UnityEngine;

public class WaterfallSplashMaterialSerializer : MaterialSerializer<WaterfallSplashMaterialSerializer.WaterfallSplashBlock> {
	public override void UpdateMyColor() {
		block.mainColor = transform.GetComponentInParent<Layer>().Main;
		// block ready... set
		MatBlockStructs.Block.SetBlock(GetComponent<SpriteRenderer>(), block);
	}

	[System.Serializable]
	public struct WaterfallSplashBlock : MatBlockStructs.IMaterialBlock {
		[Range(0, 5)]
		public float speed;
		public Color mainColor;

		/// <summary>
		/// Writes both fields into the given property block and returns that same instance.
		/// </summary>
		public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block) {
			block.SetFloat("_speed", speed);
			block.SetColor("_MainColor", mainColor);
			return block;
		}

		/// <summary>
		/// Loads the fields back from a material's properties.
		/// </summary>
		public void SetBlock(Material block) {
			speed = block.GetFloat("_speed");
			mainColor = block.GetColor("_MainColor");
		}
	}
}
