/// <summary>
/// Contract that decides, as a bool, whether a collision with a T counts.
/// </summary>
public interface ICollisionCondition<in T>
{
    bool CollisionCondition(T other);
}
