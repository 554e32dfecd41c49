/*
 * Persistent singleton holding a name-to-clip sound dictionary, rebuilt from two parallel hidden
 * lists whenever it is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundEffects : DDOLSingleton<SoundEffects> {
	public SoundDictionary soundEffects = new SoundDictionary ();

	[HideInInspector]
	public List<AudioClip> sounds;
	[HideInInspector]
	public List<string> soundsName;

	[System.Serializable]
	public class SoundDictionary : SerializableDictionary<string, AudioClip>{
		
	}


	/// <summary>
	/// Recreates and refills the dictionary on access if it is null or has no entries.
	/// </summary>
	public static SoundDictionary SFX{
		get{
			DDObjectChecker.CheckDDOL ();
			if (Instance.soundEffects == null) {
				Instance.soundEffects = new SoundDictionary ();
			}
			if (Instance.soundEffects.Count == 0) {
				Instance.Recover ();
			}
			return Instance.soundEffects;
		}
	}
	[ContextMenu ("Recover dictionary")]
	void Recover(){
		if (soundEffects == null) {
			soundEffects = new SoundDictionary ();
		}
		if (soundEffects.Count == 0) {
			// Pairs sounds[i] with soundsName[i], so soundsName needs at least as many entries as
			// sounds or indexing throws.
			for (int i = 0; i < sounds.Count; i++) {
				soundEffects.Add (soundsName [i], sounds [i]);
			}
		}
	}
}
