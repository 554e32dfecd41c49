using UnityEngine;

/// <summary>
/// One of AudioPool's sound sources with the volume fade it runs: from one volume to another over
/// a time in seconds, and then stopped if the fade asks for it. The source plays the fade's level
/// times the settings' volume of its kind: music for a loop channel, sound effects for a one-shot.
/// </summary>
public class SFX
{
    public readonly AudioSource source;

    private readonly bool music;

    private float level;

    private float from;

    private float to;

    private float duration;

    private float time;

    private bool fading;

    private bool stopAtEnd;

    public SFX(AudioSource source, bool music)
    {
        this.source = source;
        this.music = music;
    }

    public float Level => level;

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
        if (fading)
        {
            time += delta;
            level = time < duration ? Mathf.Lerp(from, to, time / duration) : to;
            if (time >= duration)
            {
                fading = false;
                if (stopAtEnd)
                {
                    source.Stop();
                }
            }
        }
        source.volume = level * (music ? AudioPool.musicVolume : AudioPool.soundEffectsVolume);
    }
}
