/*
 * Destroys the entire GameObject carrying this component when DestroySelf is called.
 */
using UnityEngine;

public class SelfDestroyer : ClearOnLoadCheckpoint
{
    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
