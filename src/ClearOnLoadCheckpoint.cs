using UnityEngine;

/// <summary>
/// A play object that removes itself when a checkpoint is reloaded or the level restarts, such as
/// an effect or a hazard that the boss fight leaves behind.
/// </summary>
public class ClearOnLoadCheckpoint : PlayObject, ICheckpointReceiver
{
    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, ClearOnLoadCheckpoint>(other, this);
    }

    public void SaveCheckpoint(Checkpoint checkpoint, Player other)
    {
    }

    public void LoadCheckpoint()
    {
        Destroy(gameObject);
    }

    public void Restart()
    {
        Destroy(gameObject);
    }
}
