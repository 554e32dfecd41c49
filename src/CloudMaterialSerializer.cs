/*
 * Holds a cloud shader's speed, tile-x size and main colour in a serializable block, copies them
 * to or from material properties, and retints the cloud from its Layer.
 */
using UnityEngine;

public class CloudMaterialSerializer : MaterialSerializer<CloudMaterialSerializer.CloudBlock>
{
    [System.Serializable]
    public struct CloudBlock : MatBlockStructs.IMaterialBlock
    {
        [Range(0f,3f)]
        public float speed;
        public float tilexsize;
        public Color mainColor;
        /// <summary>
        /// Writes each field under its shader property name and returns the same block it was
        /// given.
        /// </summary>
        public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block)
        {
            block.SetFloat("_speed", speed);
            block.SetFloat("_tilexsize", tilexsize);
            block.SetColor("_MainColor", mainColor);
            return block;
        }

        public void SetBlock(Material block)
        {
            speed = block.GetFloat("_speed");
            tilexsize = block.GetFloat("_tilexsize");
            mainColor = block.GetColor("_MainColor");
        }
    }
    public override void UpdateMyColor()
    {
        // Takes Main from the nearest Layer found from this object upward, then reapplies the
        // whole block to this object's own SpriteRenderer.
        block.mainColor = transform.GetComponentInParent<Layer>().Main;
        MatBlockStructs.Block.SetBlock(GetComponent<SpriteRenderer>(), block);
    }
}
