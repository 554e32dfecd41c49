/*
 * Contract for types exchanging values with a MaterialPropertyBlock and a Material.
 */
using UnityEngine;

namespace MatBlockStructs
{
    public interface IMaterialBlock
    {
        MaterialPropertyBlock GetBlock(MaterialPropertyBlock block);

        void SetBlock(Material block);
    }
}
