/*
 * Plays named sound effects from Resources/Sounds through a lazily created singleton. Enabled is
 * stored in Unity's PlayerPrefs under sound whenever it changes. Play creates one persistent
 * GameObject on first use, adds one AudioSource per sound name and loads each clip only once,
 * caching it even when it is missing. It then applies per-name pitch and volume before calling
 * PlayOneShot.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager {
	private static SoundManager inst;

	/// <summary>
	/// Starts false until Settings.Init sets it from the saved flag.
	/// </summary>
	private bool enabled;

	Dictionary<string, AudioClip> clips;
	Dictionary<string, AudioSource> sources;

	GameObject sourceObject;

	public static SoundManager Instance {
		get {
			if (inst == null) {
				inst = new SoundManager();
				inst.Init();
			}
			return inst;
		}
	}

	public bool Enabled {
		get {
			return enabled;
		}
		set {
			if (enabled != value) {
				PlayerPrefs.SetInt("sound", value ? 1 : 0);
				PlayerPrefs.Save();
			}

			enabled = value;
		}
	}

	void Init() {
		clips = new Dictionary<string, AudioClip>();
		sources = new Dictionary<string, AudioSource>();
	}

	public void Play(string sound) {
		if (!Enabled) {
			return;
		}

		
		
		if (sourceObject == null) {
			sourceObject = new GameObject("sourceObject");
			// Kept across scene loads so the cached sources stay valid.
			Object.DontDestroyOnLoad(sourceObject);
		}
		
		if (!sources.ContainsKey(sound)) {
			sources.Add(sound, sourceObject.AddComponent<AudioSource>());
		}
		
		// A destroyed source compares equal to null in Unity and is replaced with a new one.
		if (sources[sound] == null) {
			sources[sound] = sourceObject.AddComponent<AudioSource>();
		}
		
		// A missing clip is cached as null after the warning, so later calls return without it.
		if (!clips.ContainsKey(sound)) {
			clips.Add(sound, Resources.Load("Sounds/" + sound) as AudioClip);
			if (clips[sound] == null) {
				Debug.LogWarning("Not found sound: " + sound);
				return;
			}
		}
		if (clips[sound] == null) {
			return;
		}
		
		if (sound == "tap") {
			// Gives a random pitch from 0.9 to 1.0; Random.value 0.5 gives 0.95.
			sources[sound].pitch = Random.value * 0.1f + 0.9f;
		}
		
		if (sound == "click") {
			sources[sound].volume = 0.8f;
			sources[sound].pitch = 1.2f;
		}
		
		if (sound == "achieve") {
			sources[sound].volume = 0.5f;
		}
		
		// PlayOneShot lets repeated plays of the same sound overlap on one source.
		sources[sound].PlayOneShot(clips[sound]);
	}
}
