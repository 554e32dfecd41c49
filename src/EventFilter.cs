/*
 * Base component that, on every physics step, computes a value with Retrieve and raises the output
 * event with it.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class EventFilter<T, TE> : MonoBehaviour where TE : UnityEvent<T> {
    public TE output;
    public abstract T Retrieve();

    public void FixedUpdate() {
        output.Invoke(Retrieve());
    }
}
