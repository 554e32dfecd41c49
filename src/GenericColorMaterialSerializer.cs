/*
 * Keeps a name-to-colour map and pushes every entry to the shader as a colour property, so any
 * colour property can be driven by name.
 */
using UnityEngine;

public class GenericColorMaterialSerializer : MaterialSerializer<GenericColorMaterialSerializer.Block>
{
    [System.Serializable]
    public class Block : SerializableDictionary<string, Color>, MatBlockStructs.IMaterialBlock
    {
        public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block)
        {
            foreach (var pair in this)
                block.SetColor(pair.Key, pair.Value);
            return block;
        }

        public void SetBlock(Material block)
        {
            // Keys are copied into a list first because each pass writes back into this same map;
            // only names already present are refreshed, and none are added.
            foreach (string key in new System.Collections.Generic.List<string>(Keys))
                this[key] = block.GetColor(key);
        }
    }
    public void SetValue(string name, Color value)
    {
        if (block == null)
            block = new Block();
        block[name] = value;
        MatBlockStructs.Block.SetBlock(GetComponentInChildren<SpriteRenderer>(), block);
    }
}
