using UnityEngine;

/// <summary>
///     A class representing a behavior module that can be attached to the more general <see cref="Player" /> class.
/// </summary>
public abstract class PlayerModule : MonoBehaviour
{
    /// <summary>
    ///     The specific <see cref="Player" /> that this <see cref="PlayerModule" /> is attached to.
    /// </summary>
    [HideInInspector] public Player player;

    /// <summary>
    ///     A <see cref="virtual" /> method that is called to set this <see cref="PlayerModule" /> up.
    /// </summary>
    public virtual void Setup() {}
}
