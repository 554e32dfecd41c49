/// <summary>
/// Contract for objects that store, reload and reset their state at checkpoints.
/// </summary>
public interface ICheckpointReceiver
{
    void SaveCheckpoint(Checkpoint checkpoint, Player other);
    void LoadCheckpoint();
    void Restart();
}
