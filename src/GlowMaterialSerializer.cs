/*
 * Holds a glow shader's speed and main colour, moves them between the struct and material
 * properties, and retints from the parent Layer's Main colour.
 */
using UnityEngine;

public class GlowMaterialSerializer : MaterialSerializer<GlowMaterialSerializer.GlowBlock>
{
    [System.Serializable]
    public struct GlowBlock : MatBlockStructs.IMaterialBlock
    {
        [Range(0f,5f)]
        public float speed;
        public Color mainColor;
        public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block)
        {
            block.SetFloat("_speed", speed);
            block.SetColor("_MainColor", mainColor);
            return block;
        }

        public void SetBlock(Material block)
        {
            speed = block.GetFloat("_speed");
            mainColor = block.GetColor("_MainColor");
        }
    }
    public override void UpdateMyColor()
    {
        // Uses GetComponent rather than a child search, so the SpriteRenderer must sit on this
        // same object.
        block.mainColor = transform.GetComponentInParent<Layer>().Main;
        MatBlockStructs.Block.SetBlock(GetComponent<SpriteRenderer>(), block);
    }
}
