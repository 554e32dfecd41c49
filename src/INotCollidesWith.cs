/// <summary>
/// Contract for a non-collision action on a T, contravariant in T.
/// </summary>
public interface INotCollidesWith<in T>
{
    void NotCollisionAction(T other);
}
