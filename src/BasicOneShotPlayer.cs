/*
 * Plays one clip at a set volume and pitch, taken from SoundEffects.SFX by soundName or else from
 * fallbackClip; a null clip plays nothing.
 */
using UnityEngine;

public class BasicOneShotPlayer : MonoBehaviour {
    [SFXChannel]
    public string soundName;
    public AudioClip fallbackClip;
    public float volume = 1.0f;
    public float pitch = 1.0f;

    public void Play() {
        AudioClip input = SoundEffects.SFX.ContainsKey(soundName) ? SoundEffects.SFX[soundName] : fallbackClip;
        if (input != null) {
            AudioPool.PlayOneShot(input, volume, pitch);
        }
    }
}
