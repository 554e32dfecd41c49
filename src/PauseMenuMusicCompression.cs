/*
 * Lowers the music compressor threshold on the audio mixer while the pause menu is open, and
 * raises it back to 0 afterwards, a little each frame. SetPaused restarts the LerpThreshold
 * coroutine only when the state changes. The coroutine moves curThreshold toward pausedThreshold
 * or 0 at thresholdIncrementSpeed per second, clamping at the target.
 */
using UnityEngine;
using UnityEngine.Audio;

public class PauseMenuMusicCompression : MonoBehaviour
{
    [SerializeField] private AudioMixer audioMixer;

    private bool paused;
    [Range(-60f, 0f)]
    private float curThreshold;
    [Range(-60f, 0f), Tooltip("How much the music mixer group gets quieted when in the options. -60 is completely quiet, 0 is normal volume")]
    [SerializeField] private float pausedThreshold = -30f;
    [SerializeField] private float thresholdIncrementSpeed = 1f;

    // Use this for initialization
    void Start()
    {
        audioMixer.SetFloat("compressor_threshold_music", 0f);
        curThreshold = 0f;
    }

    public void SetPaused(bool val)
    {
        if (paused != val)
        {
            paused = val;
            // Stopping by name works because the coroutine is also started by name, so a reversal
            // mid-fade continues from the current value.
            StopCoroutine("LerpThreshold");
            StartCoroutine("LerpThreshold");
        }
    }

    System.Collections.IEnumerator LerpThreshold()
    {
        if (paused)
        {
            while (curThreshold > pausedThreshold)
            {
                // With speed 1 and the default of -30, reaching the target takes about 30 seconds.
                curThreshold -= thresholdIncrementSpeed * Time.deltaTime;
                if (curThreshold < pausedThreshold)
                {
                    curThreshold = pausedThreshold;
                }
                audioMixer.SetFloat("compressor_threshold_music", curThreshold);
                yield return null;
            }
        }
        else
        {
            while (curThreshold < 0f)
            {
                curThreshold += thresholdIncrementSpeed * Time.deltaTime;
                if (curThreshold > 0f)
                {
                    curThreshold = 0f;
                }
                audioMixer.SetFloat("compressor_threshold_music", curThreshold);
                yield return null;
            }
        }
    }
    
}
