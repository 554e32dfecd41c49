using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared sound sources on one persistent object: a ring of sources for one-shots and one source
/// per named loop channel. Volume fades run in unscaled time, so pauses and slow motion do not
/// stretch them. The loop channels play at musicVolume, the one-shots at soundEffectsVolume (the
/// options' volumes), applied every frame.
/// </summary>
public static class AudioPool
{
    private const int OneShotSources = 8;

    public static bool muteOneShots;

    public static float musicVolume = 1;

    public static float soundEffectsVolume = 1;

    private static GameObject root;

    private static readonly List<SFX> oneShots = new List<SFX>();

    private static int nextOneShot;

    private static readonly Dictionary<string, SFX> channels = new Dictionary<string, SFX>();

    private class Fader : MonoBehaviour
    {
        void Update()
        {
            foreach (SFX sfx in All())
            {
                sfx.Step(Time.unscaledDeltaTime);
            }
        }
    }

    private static IEnumerable<SFX> All()
    {
        foreach (SFX sfx in oneShots)
        {
            yield return sfx;
        }
        foreach (SFX sfx in channels.Values)
        {
            yield return sfx;
        }
    }

    private static SFX NewSource(bool music)
    {
        if (!root)
        {
            root = new GameObject("AudioPool", typeof(Fader));
            Object.DontDestroyOnLoad(root);
            oneShots.Clear();
            channels.Clear();
        }
        return new SFX(root.AddComponent<AudioSource>(), music);
    }

    /// <summary>
    /// Plays the clip once on the next source of the ring; muted one-shots are not played.
    /// </summary>
    public static AudioSource PlayOneShot(AudioClip clip, float volume = 1, float pitch = 1)
    {
        if (!root || oneShots.Count < OneShotSources)
        {
            oneShots.Add(NewSource(false));
        }
        SFX sfx = oneShots[nextOneShot % oneShots.Count];
        nextOneShot++;
        sfx.source.clip = clip;
        sfx.source.pitch = pitch;
        sfx.source.loop = false;
        sfx.Fade(volume, volume, 0, false);
        if (!muteOneShots)
        {
            sfx.source.Play();
        }
        return sfx.source;
    }

    /// <summary>
    /// Plays the clip on the channel, starting it again only when it is not already playing there,
    /// and fades the channel's volume from startVolume to endVolume over fadeDuration seconds. A
    /// null clip keeps what plays and stops it at the end of the fade.
    /// </summary>
    public static void PlayLoop(AudioClip clip, string channel, float startVolume, float endVolume, float fadeDuration = 1, bool loop = true)
    {
        SFX sfx;
        if (!root || !channels.TryGetValue(channel, out sfx))
        {
            sfx = NewSource(true);
            channels[channel] = sfx;
        }
        if (clip != null && (sfx.source.clip != clip || !sfx.source.isPlaying))
        {
            sfx.source.clip = clip;
            sfx.source.loop = loop;
            sfx.source.Play();
        }
        sfx.Fade(startVolume, endVolume, fadeDuration, clip == null);
    }

    /// <summary>
    /// Fades every source but the exception out over fade seconds and stops it.
    /// </summary>
    public static void StopAllSounds(float fade = 0, AudioSource exception = null)
    {
        foreach (SFX sfx in All())
        {
            if (sfx.source != exception)
            {
                sfx.Fade(sfx.Level, 0, fade, true);
            }
        }
    }
}
