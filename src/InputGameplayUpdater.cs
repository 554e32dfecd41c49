/*
 * Declares an empty GameplayUpdater subclass typed for InputManager.
 */
using UnityEngine;

public class InputGameplayUpdater : GameplayUpdater<InputManager>
{
}
