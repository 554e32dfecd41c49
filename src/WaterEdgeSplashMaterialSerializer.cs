/*
 * Holds a water-edge splash shader's speed and main colour, moves them between the struct and
 * material properties, and retints from the parent Layer's Main colour.
 */
using UnityEngine;

public class WaterEdgeSplashMaterialSerializer : MaterialSerializer<WaterEdgeSplashMaterialSerializer.WaterEdgeSplashBlock>
{
    [System.Serializable]
    public struct WaterEdgeSplashBlock : MatBlockStructs.IMaterialBlock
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
        // Reapplies the whole block to the SpriteRenderer on this same object, not to one in its
        // children.
        block.mainColor = transform.GetComponentInParent<Layer>().Main;
        MatBlockStructs.Block.SetBlock(GetComponent<SpriteRenderer>(), block);
    }
}
