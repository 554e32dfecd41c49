/// <summary>
/// Contract for an action run on collision with a T, contravariant in T.
/// </summary>
public interface ICollidesWith<in T>
{
    void CollisionAction(T other);
}
