using UnityEngine;

/// <summary>
/// A totem the player collects by touching it; the HUD counts the collected ones of the level.
/// </summary>
public class Totem : BoxObject, ICollidesWith<Player>
{
    public bool collected;

    public override void Collide<T>(T other)
    {
        PlayObject.Collide<T, Totem>(other, this);
    }

    public void CollisionAction(Player other)
    {
        if (!collected)
        {
            Collect();
        }
    }

    /// <summary>
    /// Marks the totem collected and hides it; it stays registered so the level's count holds.
    /// </summary>
    public void Collect()
    {
        collected = true;
        foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
        {
            sprite.enabled = false;
        }
        Debug.Log("Totem collected: " + name);
    }
}
