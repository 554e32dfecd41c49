using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared sound sources: one for one-shots and one per named loop channel, on a persistent object.
/// For now they only keep their volume; fades finish at once.
/// </summary>
public static class AudioPool
{
    public static bool muteOneShots;

    private static GameObject root;

    private static AudioSource oneShot;

    private static readonly Dictionary<string, AudioSource> channels = new Dictionary<string, AudioSource>();

    private static AudioSource NewSource()
    {
        if (!root)
        {
            root = new GameObject("AudioPool");
            UnityEngine.Object.DontDestroyOnLoad(root);
            oneShot = null;
            channels.Clear();
        }
        return root.AddComponent<AudioSource>();
    }

    public static AudioSource PlayOneShot(AudioClip clip, float volume = 1, float pitch = 1)
    {
        if (!oneShot)
        {
            oneShot = NewSource();
        }
        oneShot.volume = muteOneShots ? 0 : volume;
        return oneShot;
    }

    public static void PlayLoop(AudioClip clip, string channel, float startVolume, float endVolume, float fadeDuration = 0, bool loop = true)
    {
        AudioSource source;
        if (!channels.TryGetValue(channel, out source) || !source)
        {
            source = NewSource();
            channels[channel] = source;
        }
        // A null clip fades the channel out.
        source.volume = clip == null ? 0 : endVolume;
    }

    public static void StopAllSounds(float fade = 0, Action onStopped = null)
    {
        foreach (AudioSource source in channels.Values)
        {
            if (source)
            {
                source.volume = 0;
            }
        }
        onStopped?.Invoke();
    }
}
