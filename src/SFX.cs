using UnityEngine;

/// <summary>
/// One of AudioPool's sound sources with the volume fade it runs: from one volume to another over
/// a time in seconds, and then stopped if the fade asks for it.
/// </summary>
public class SFX
{
    public readonly AudioSource source;

    private float from;

    private float to;

    private float duration;

    private float time;

    private bool fading;

    private bool stopAtEnd;

    public SFX(AudioSource source)
    {
        this.source = source;
    }

    public void Fade(float from, float to, float duration, bool stopAtEnd)
    {
        this.from = from;
        this.to = to;
        this.duration = duration;
        this.stopAtEnd = stopAtEnd;
        time = 0;
        fading = true;
        Step(0);
    }

    public void Step(float delta)
    {
        if (!fading)
        {
            return;
        }
        time += delta;
        source.volume = time < duration ? Mathf.Lerp(from, to, time / duration) : to;
        if (time >= duration)
        {
            fading = false;
            if (stopAtEnd)
            {
                source.Stop();
            }
        }
    }
}
