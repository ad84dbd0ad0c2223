// Stand-in for SoundKit: plays clips through stand-in AudioSources on its own object, which outlives
// scene loads; looped sounds and background music with fades. A null clip plays nothing.
using System.Collections.Generic;
using UnityEngine;

public class SoundKit : MonoBehaviour
{
	public static SoundKit instance;
	public SKSound backgroundSound;
	readonly List<SKSound> sounds = new List<SKSound>();

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	SKSound Play(AudioClip clip, float volume, float pitch, float pan, bool loop)
	{
		if (clip == null) return null;
		SKSound sound = sounds.Find(s => !s.audioSource.isPlaying);
		if (sound == null) sounds.Add(sound = new SKSound { audioSource = gameObject.AddComponent<AudioSource>() });
		AudioSource source = sound.audioSource;
		(source.clip, source.volume, source.pitch, source.pan, source.loop, source.time) = (clip, volume, pitch, pan, loop, 0);
		source.Play();
		return sound;
	}

	public SKSound playSound(AudioClip clip, float volume = 1, float pitch = 1, float pan = 0) => Play(clip, volume, pitch, pan, false);

	public SKSound playSoundLooped(AudioClip clip) => Play(clip, 1, 1, 0, true);

	/// <summary>The music that played fades out and is stopped; there is no separate intro clip here.</summary>
	public SKSound playBackgroundMusic(AudioClip clip, float volume = 1, bool loop = true, bool oneShotIntro = false,
		bool fadeIn = false, float fadeInDuration = 2, float fadeOutDuration = 2)
	{
		backgroundSound?.fadeOut(fadeOutDuration, true);
		backgroundSound = Play(clip, fadeIn ? 0 : volume, 1, 0, loop);
		if (fadeIn) backgroundSound?.fadeIn(fadeInDuration);
		return backgroundSound;
	}

	public class SKSound
	{
		public AudioSource audioSource;
		public float Volume { get => audioSource.volume; set => audioSource.volume = value; }
		public float Pan { get => audioSource.pan; set => audioSource.pan = value; }
		public float Pitch { get => audioSource.pitch; set => audioSource.pitch = value; }

		public void setLoop(bool loop) => audioSource.loop = loop;

		public void stop()
		{
			Go.killAllTweensWithTarget(this);
			audioSource.Stop();
			if (instance.backgroundSound == this) instance.backgroundSound = null;
		}

		public void fadeIn(float duration, GoEaseType ease = GoEaseType.Linear)
		{
			Go.killAllTweensWithTarget(this);
			Go.to(this, duration, new GoTweenConfig().floatProp("Volume", 1).setEaseType(ease));
		}

		public void fadeOut(float duration, bool killOnComplete = true)
		{
			Go.killAllTweensWithTarget(this);
			Go.to(this, duration, new GoTweenConfig().floatProp("Volume", 0).onComplete(t => { if (killOnComplete) stop(); }));
		}
	}
}
