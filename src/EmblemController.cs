using UnityEngine;

/// <summary>
/// Emblem of an ending choice. Its Animator shows the emblem's state, the integer parameter
/// "State", and plays the slow burst of light while the bool "Burst" is on.
/// </summary>
public class EmblemController : MonoBehaviour
{
    public enum State
    {
        Default,
        Ready,
        Special,
        Completed
    }

    public Animator Anim;

    public void SlowBurst()
    {
        Anim.SetBool("Burst", true);
    }

    public void StopBurst()
    {
        Anim.SetBool("Burst", false);
    }

    public void ToCompleted()
    {
        To(State.Completed);
    }

    public void ToReady()
    {
        To(State.Ready);
    }

    public void ToSpecial()
    {
        To(State.Special);
    }

    public void ToDefault()
    {
        To(State.Default);
    }

    private void To(State state)
    {
        Anim.SetInteger("State", (int)state);
    }
}
