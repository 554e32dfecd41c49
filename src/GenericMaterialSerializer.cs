/*
 * Generalises the name-to-value material map over any value type. Subclasses of Block supply how
 * one value is written to or read from a material, and the base class loops over the entries.
 * SetValue stores one entry and reapplies the whole map to the first SpriteRenderer in this object
 * or its children.
 */
using UnityEngine;

public abstract class GenericMaterialSerializer<T> : MaterialSerializer<GenericMaterialSerializer<T>.Block>
{
    [System.Serializable]
    public abstract class Block : SerializableDictionary<string, T>, MatBlockStructs.IMaterialBlock
    {
        /// <summary>
        /// Per-entry hooks; they share names with the public methods and differ only by their
        /// parameter lists.
        /// </summary>
        protected abstract void SetBlock(MaterialPropertyBlock block, string name, T value);
        protected abstract T GetBlock(Material block, string name);
        public MaterialPropertyBlock GetBlock(MaterialPropertyBlock block)
        {
            foreach (var pair in this)
                SetBlock(block, pair.Key, pair.Value);
            return block;
        }

        public void SetBlock(Material block)
        {
            // Keys are snapshotted before the loop because each pass assigns back into this map.
            foreach (string key in new System.Collections.Generic.List<string>(Keys))
                this[key] = GetBlock(block, key);
        }
    }
    public void SetValue(string name, T value)
    {
        block[name] = value;
        MatBlockStructs.Block.SetBlock(GetComponentInChildren<SpriteRenderer>(), block);
    }
}
