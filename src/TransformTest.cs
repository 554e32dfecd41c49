/*
 * Logs the string parameter of animation events and invokes the UnityEvents in ev by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TransformTest : MonoBehaviour
{
    public float Test;
    public string stringTest;

    public List<UnityEvent> ev;

    public void EventTest(AnimationEvent ev)
    {
        Debug.Log(ev.stringParameter);
    }

    public void Invoke(int i)
    {
        // An index outside the list throws.
        ev[i].Invoke();
    }
}
