/*
 * Goes to the menu scene ten seconds after start, or sooner on any key press.
 */
using System.Collections;
using UnityEngine;

public class ThanksForPlayingScript : MonoBehaviour {

	private void Start ()
    {
        StartCoroutine(EndScene());
        AudioPool.StopAllSounds(5f, null);
	}

	private void Update ()
    {
        if(Input.anyKeyDown){
            // Stops the ten-second timer so it won't request a second transition.
            StopAllCoroutines();
            GoToNext();
        }
	}

    IEnumerator EndScene()
    {
        yield return new WaitForSeconds(10f);
        GoToNext();
    }

    void GoToNext()
    {
        // Skips the request while a fade is already running.
        if (!FadeLoader.fl.Fading)
        {
            FadeLoader.fl.FadeForLevelTransition(true, "Scenes/GDCMenu", false, null);
        }
    }
}
