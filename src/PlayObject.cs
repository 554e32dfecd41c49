/*
 * Registers each gameplay object with MasterController's object collection on Awake and removes it
 * on destroy, with hooks for subclasses. The static Collide takes a pair of objects. Whichever one
 * implements ICollisionCondition for the other's type decides whether the pair gets
 * CollisionAction or NotCollisionAction through ICollidesWith and INotCollidesWith.
 */
using System;
using UnityEngine;

/// <summary>
///     A type of gameplay object that interacts with other game objects.
/// </summary>
[Serializable]
public abstract class PlayObject : GameplayObject
{
    public abstract void Collide<T>(T other);

    protected virtual void OnAwake() {}

    /// <summary>
    ///     Loads in all references that a <see cref="PlayObject" /> needs.
    /// </summary>
    protected void Awake() {
        MasterController.GetObjects().Add(this);
        OnAwake();
    }

    /// <summary>
    ///     Removes references from the <see cref="MasterController" />.
    /// </summary>
    protected void OnDestroy() {
        // Subclass cleanup runs while this object is still registered.
        OnDestroyExtra();
        MasterController.GetObjects().Remove(this);
    }

    protected virtual void OnDestroyExtra() {}

    /// <summary>
    /// If neither object implements ICollisionCondition for the other's type, no branch matches and
    /// no action fires.
    /// </summary>
    protected static void Collide<T1, T2>(T1 objA, T2 objB) {
        var collisionCondition1 = objA as ICollisionCondition<T2>;
        var collisionCondition2 = objB as ICollisionCondition<T1>;
        // Only objA's condition decides, and objA's action runs before objB's.
        if (collisionCondition1 != null && collisionCondition2 == null) {
            if (collisionCondition1.CollisionCondition(objB)) {
                TryCollide(objA, objB);
                TryCollide(objB, objA);
            }
            else {
                TryNotCollide(objA, objB);
                TryNotCollide(objB, objA);
            }
        }

        if (collisionCondition1 == null && collisionCondition2 != null) {
            if (collisionCondition2.CollisionCondition(objA)) {
                TryCollide(objB, objA);
                TryCollide(objA, objB);
            }
            else {
                TryNotCollide(objB, objA);
                TryNotCollide(objA, objB);
            }
        }

        // With two conditions, each object's own condition picks only its own action, so one side
        // may collide while the other does not.
        if (collisionCondition1 != null && collisionCondition2 != null) {
            Debug.LogWarning("Warning: Both objects implement CollidesCondition on each other.");
            if (collisionCondition1.CollisionCondition(objB)) {
                TryCollide(objA, objB);
            }
            else {
                TryNotCollide(objA, objB);
            }

            if (collisionCondition2.CollisionCondition(objA)) {
                TryCollide(objB, objA);
            }
            else {
                TryNotCollide(objB, objA);
            }
        }
    }

    private static void TryCollide<T1, T2>(T1 obj, T2 other) {
        // The as-cast yields null when obj lacks the interface, so objects without a handler are
        // skipped.
        var collidableObj = obj as ICollidesWith<T2>;
        if (collidableObj != null) {
            collidableObj.CollisionAction(other);
        }
    }

    private static void TryNotCollide<T1, T2>(T1 obj, T2 other) {
        var notCollidableObj = obj as INotCollidesWith<T2>;
        if (notCollidableObj != null) {
            notCollidableObj.NotCollisionAction(other);
        }
    }
}
