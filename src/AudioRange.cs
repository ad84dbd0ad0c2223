/*
 * Serializable pair of radii that turns a distance into a volume and a stereo pan, and can draw
 * both radii as gizmos.
 */
using UnityEngine;

[System.Serializable]
public class AudioRange
{
	public float innerRadius;
	public float outerRadius;

	public AudioRange()
	{
	}

	public AudioRange(float innerRadius, float outerRadius)
	{
		this.innerRadius = innerRadius;
		this.outerRadius = outerRadius;
	}

	public float GetVolume(float distance)
	{
		// Clamped: 1 within innerRadius and 0 beyond outerRadius; inner 2, outer 10 and distance 6
		// give 0.5, and GetPan(-6) gives -0.5.
		return Mathf.InverseLerp(outerRadius, innerRadius, distance);
	}

	public float GetPan(float distance)
	{
		return (1f - GetVolume(Mathf.Abs(distance))) * Mathf.Sign(distance);
	}

	public void DrawDebugGizmos(Vector3 position)
	{
		UnityEngine.Gizmos.color = Color.magenta;
		UnityEngine.Gizmos.DrawWireSphere(position, innerRadius);
		UnityEngine.Gizmos.DrawWireSphere(position, outerRadius);
	}
}
