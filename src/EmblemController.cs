using System;
using UnityEngine;

/// <summary>
/// Emblem of an ending choice.
/// </summary>
public class EmblemController : MonoBehaviour
{
    public Animator Anim;

    public void SlowBurst()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }

    public void StopBurst()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }

    public void ToCompleted()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }

    public void ToReady()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }

    public void ToSpecial()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }

    public void ToDefault()
    {
        throw new NotImplementedException("Cutscenes, ending, credits");
    }
}
