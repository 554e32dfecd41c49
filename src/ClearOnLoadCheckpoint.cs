using System;
using UnityEngine;

public class ClearOnLoadCheckpoint : PlayObject
{
    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, ClearOnLoadCheckpoint>(other, this);
    }

    public void LoadCheckpoint()
    {
        throw new NotImplementedException("Player");
    }
}
