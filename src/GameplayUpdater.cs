/*
 * Forwards each unpaused gameplay callback to the T on the same GameObject, which is fetched once
 * in Start.
 */
using UnityEngine;

public abstract class GameplayUpdater<T> : GameplayObject where T : MonoBehaviour, IGameplayObject
{
    private T link;

    private void Start()
    {
        link = GetComponent<T>();
    }

    protected override void OnFixedUpdate()
    {
        link.OnFixedUpdate();
    }

    protected override void OnLateUpdate()
    {
        link.OnLateUpdate();
    }

    protected override void OnUpdate()
    {
        link.OnUpdate();
    }
}
