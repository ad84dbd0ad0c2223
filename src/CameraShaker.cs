using UnityEngine;

/// <summary>
/// Shakes the camera around its resting place; the shake dies down by falloff per second.
/// </summary>
public class CameraShaker : MonoBehaviour
{
	private float magnitude;
	private float falloff;
	private Vector3 restPosition;

	void Awake()
	{
		restPosition = transform.localPosition;
	}

	public void Shake(float magnitude, float falloff)
	{
		this.magnitude = magnitude;
		this.falloff = falloff;
	}

	void Update()
	{
		if (magnitude <= 0)
		{
			return;
		}
		magnitude = Mathf.MoveTowards(magnitude, 0, falloff * Time.deltaTime);
		transform.localPosition = restPosition + new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0);
	}
}
