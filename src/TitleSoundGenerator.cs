/*
 * Bursts sound waves from every spawn point on a timer. Update counts timeUntilBurst down, and
 * when it passes zero GenerateSound calls level.MakeSound at each point and plays the optional
 * clip. Spawn points are filled from outside through SpawnPoints.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleSoundGenerator : MonoBehaviour
{
	public int numWaves = 20;
	public int maxBounces = 4;
	public Color color = Color.white;
	public float lifetime = 1f;
	public LevelBuilder level;
	public float frequency = 2; //in seconds
	public float frequencyRandomness = 0;
	public float minLineSize = 1;
	public float maxLineSize = 1;

    public float initialDelay = 0;
    public float initialRandomDelay = 0;

	[HideInInspector]
	public float timeUntilBurst;
	public AudioClip clipToPlay;

	private List<Transform> spawnPoints = new List<Transform>();
	public List<Transform> SpawnPoints { get { return spawnPoints; } }

	public string prefix;

    private void Awake()
	{
		// The first burst comes after initialDelay plus up to initialRandomDelay; values 1 and 2
		// give 1 to 3 seconds.
		timeUntilBurst = initialDelay + (Random.value * initialRandomDelay);
	}

	public void GenerateSound()
	{
		foreach (Transform t in spawnPoints)
		{
			var tPos = (Vector3) t.position;
			level.MakeSound(tPos, numWaves, lifetime, color, maxBounces, SoundType.FOOTSTEP, Random.Range(minLineSize, maxLineSize));
		}
		if (clipToPlay != null)
		{
			SoundKit.instance.playSound(clipToPlay);
		}
	}

	[ContextMenu("Generate Sound")]
	private void TestSound()
	{
		GenerateSound();
	}

	private void Update()
	{
		if (frequency > 0)
		{
			timeUntilBurst -= Time.deltaTime;
			if (timeUntilBurst < 0)
			{
				GenerateSound();
				// Adding keeps the overshoot, so late frames don't drift the schedule; a frequency
				// of 0 or less stops bursts.
				timeUntilBurst += frequency + Random.value * frequencyRandomness;
			}
		}
	}
}
