using UnityEngine;

[System.Serializable]
public class LevelOptions
{
	// Speed of sound waves in units per second.
	public float waveSpeed = 40f;

	// Bounces of the waves of sounds that carry their emitter's velocity.
	public int maxBounces = 4;
	public float lineWidth = 1f;

	public AudioRange movingObjectAudioRange = new AudioRange(5f, 40f);
	public AudioClip movingObjectSound;
	public AudioRange footstepAudioRange = new AudioRange(10f, 60f);
}
