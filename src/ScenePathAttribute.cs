/*
 * Empty PropertyAttribute subclass used as a field marker; it holds no data.
 */
using UnityEngine;

public class ScenePathAttribute : PropertyAttribute
{
}
