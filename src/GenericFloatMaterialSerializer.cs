/*
 * Keeps a name-to-float map and pushes every entry to the shader as a float property, so any float
 * property can be set by name.
 */
using UnityEngine;

public class GenericFloatMaterialSerializer : MaterialSerializer<GenericFloatMaterialSerializer.Block>
{
    [System.Serializable]
    public class Block : SerializableDictionary<string, float>, MatBlockStructs.IMaterialBlock
    {
        public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block)
        {
            foreach (var pair in this)
                block.SetFloat(pair.Key, pair.Value);
            return block;
        }

        public void SetBlock(Material block)
        {
            foreach (string key in new System.Collections.Generic.List<string>(Keys))
                this[key] = block.GetFloat(key);
        }
    }
    /// <summary>
    /// Creates the map on first use if there is none, stores or overwrites the entry, then
    /// reapplies every entry to the renderer.
    /// </summary>
    public void SetValue(string name, float value)
    {
        if (block == null)
            block = new Block();
        block[name] = value;
        MatBlockStructs.Block.SetBlock(GetComponentInChildren<SpriteRenderer>(), block);
    }
}
