using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named list of sprite frames for the frame animators.
/// </summary>
public class AnimationData : ScriptableObject
{
    public List<Sprite> frames = new List<Sprite>();

    public int Count => frames.Count;
}
