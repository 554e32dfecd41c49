/*
 * A Renderer extension reads the renderer's current property block, passes it to the block struct
 * to modify or replace, and writes the result back.
 */
using UnityEngine;

namespace MatBlockStructs {
    public static class Block {
        public static void SetBlock<T>(this Renderer rend, T block) where T : IMaterialBlock {
            MaterialPropertyBlock prop = new MaterialPropertyBlock();
            rend.GetPropertyBlock(prop);
            rend.SetPropertyBlock(block.GetBlock(prop));
        }
    }
}
