/*
 * Hands its clip to BGM on Awake, so entering a scene starts or resumes that music.
 */
using UnityEngine;

public class BackgroundMusic : MonoBehaviour
{
	public AudioClip audioClip;
	public bool fadeIn = true;
	public float fadeInDuration = 2;

	void Awake()
	{
		BGM.Play(audioClip, fadeIn, fadeInDuration);
	}
}
