/*
 * Stores an appear amount and a colour for a tree shader and copies them to or from material
 * properties. The Appear and Color setters each reapply the full block to the first SpriteRenderer
 * in this object or its children.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class DreamTreeMaterialSerializer : MaterialSerializer<DreamTreeMaterialSerializer.Block>
{
    [System.Serializable]
    public struct Block : MatBlockStructs.IMaterialBlock
    {
        [Range(0f, 1f)]
        public float appear;
        public Color color;

        public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block)
        {
            // The property name here is lowercase _appear, unlike the crack shader's _Appear.
            block.SetFloat("_appear", appear);
            block.SetColor("_MainColor", color);
            return block;
        }

        public void SetBlock(Material block)
        {
            appear = block.GetFloat("_appear");
            color = block.GetColor("_MainColor");
        }
    }
    public float Appear
    {
        get { return block.appear; }
        set { block.appear = value; MatBlockStructs.Block.SetBlock(GetComponentInChildren<SpriteRenderer>(), block); }
    }
    public Color Color
    {
        get { return block.color; }
        set { block.color = value; MatBlockStructs.Block.SetBlock(GetComponentInChildren<SpriteRenderer>(), block); }
    }
}
