/*
 * At Start it pushes the serialized block onto the child SpriteRenderer and updates the colour;
 * Copy Block reads the shared material back into block.
 */
using UnityEngine;

public abstract class MaterialSerializer<T> : UniqueMaterialHelper where T : MatBlockStructs.IMaterialBlock
{
    public T block;

    private void Start()
    {
        MatBlockStructs.Block.SetBlock<T>(GetComponentInChildren<SpriteRenderer>(), block);
        UpdateMyColor();
    }

    [ContextMenu("Copy Block")]
    private void CopyBlock()
    {
        block.SetBlock(GetComponentInChildren<SpriteRenderer>().sharedMaterial);
    }
}
