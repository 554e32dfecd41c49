/*
 * Stores appear, crumble and colour values for a crack shader and mirrors them to and from
 * material properties. Each public property's setter changes one value, then reapplies the whole
 * block to the first SpriteRenderer on this object or its children.
 */
using UnityEngine;

public class DreamCrackMaterialSerializer : MaterialSerializer<DreamCrackMaterialSerializer.Block>
{
    [System.Serializable]
    public struct Block : MatBlockStructs.IMaterialBlock
    {
        [Range(0f, 1f)]
        public float appear;
        public Color color;
        [Range(0f, 1f)]
        public float crumble;

        public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block)
        {
            block.SetFloat("_Appear", appear);
            block.SetColor("_MainColor", color);
            block.SetFloat("_Crumble", crumble);
            return block;
        }

        /// <summary>
        /// Reads the material's current values back into the struct, using the same property names
        /// as GetBlock.
        /// </summary>
        public void SetBlock(Material block)
        {
            appear = block.GetFloat("_Appear");
            color = block.GetColor("_MainColor");
            crumble = block.GetFloat("_Crumble");
        }
    }
    /// <summary>
    /// Appear is kept within 0 to 1 in the inspector, but this setter passes any value through
    /// unchanged.
    /// </summary>
    public float Appear
    {
        get { return block.appear; }
        set { block.appear = value; MatBlockStructs.Block.SetBlock(GetComponentInChildren<SpriteRenderer>(), block); }
    }

    public float Crumble
    {
        get { return block.crumble; }
        set { block.crumble = value; MatBlockStructs.Block.SetBlock(GetComponentInChildren<SpriteRenderer>(), block); }
    }

    public Color Color
    {
        get { return block.color; }
        set { block.color = value; MatBlockStructs.Block.SetBlock(GetComponentInChildren<SpriteRenderer>(), block); }
    }
}
