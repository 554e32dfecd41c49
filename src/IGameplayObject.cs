/// <summary>
/// Contract with methods for the update, fixed update and late update phases.
/// </summary>
public interface IGameplayObject
{
    void OnUpdate();

    void OnFixedUpdate();

    void OnLateUpdate();
}
