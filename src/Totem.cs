using System;
using UnityEngine;

public class Totem : BoxObject
{
    public bool collected;

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, Totem>(other, this);
    }

    public void Collect()
    {
        throw new NotImplementedException("Level flow and save slots");
    }
}
