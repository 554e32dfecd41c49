/*
 * Stores the waterfall shader parameters in a serializable block. UpdateMyColor takes the main
 * color from the nearest Layer at or above the grandparent, then applies the block to the sprite
 * renderer.
 */
using UnityEngine;

public class WaterfallMaterialSerializer : MaterialSerializer<WaterfallMaterialSerializer.WaterfallBlock> {
	public override void UpdateMyColor() {
		block.mainColor = transform.parent.parent.GetComponentInParent<Layer>().Main;

		// block ready... set
		MatBlockStructs.Block.SetBlock(GetComponent<SpriteRenderer>(), block);
	}

	[System.Serializable]
	public struct WaterfallBlock : MatBlockStructs.IMaterialBlock {
		[Range(1, 5)]
		public float tilexScale;
		[Range(0, 10)]
		public float tileyScale;
		[Range(1, 5)]
		public float tileyStretch;
		[Range(-0.1f, 1f)]
		public float opacity;
		[Range(0, 3)]
		public float speed;
		public Color mainColor;

		/// <summary>
		/// Writes the fields into the given property block and returns that same instance.
		/// </summary>
		public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block) {
			block.SetFloat("_tilexscale", tilexScale);
			block.SetFloat("_tileyscale", tileyScale);
			block.SetFloat("_tileystretch", tileyStretch);
			block.SetFloat("_opacity", opacity);
			block.SetFloat("_speed", speed);
			block.SetColor("_MainColor", mainColor);
			return block;
		}

		/// <summary>
		/// Reads the same shader properties back from a material, the reverse of GetBlock.
		/// </summary>
		public void SetBlock(Material block) {
			tilexScale = block.GetFloat("_tilexscale");
			tileyScale = block.GetFloat("_tileyscale");
			tileyStretch = block.GetFloat("_tileystretch");
			opacity = block.GetFloat("_opacity");
			speed = block.GetFloat("_speed");
			mainColor = block.GetColor("_MainColor");
		}
	}
}
