/*
 * Starts a fading loop on a channel. It uses the clip registered under soundName in
 * SoundEffects.SFX, or fallbackClip when that name is absent.
 */
using UnityEngine;

public class BasicLoopPlayer : MonoBehaviour {
    [SFXChannel]
    public string soundName;
    public AudioClip fallbackClip;
    public string channel;
    public float startVolume = 1.0f;
    public float endVolume = 1.0f;
    public float fadeDuration = 1.0f;
    public bool loop = true;
    
    public void Play() {
        AudioClip input = SoundEffects.SFX.ContainsKey(soundName) ? SoundEffects.SFX[soundName] : fallbackClip;
        // When neither source gives a clip, nothing plays.
        if (input != null) {
            AudioPool.PlayLoop(input, channel, startVolume, endVolume, fadeDuration, loop);
        }
    }
}
