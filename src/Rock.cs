using UnityEngine;

/// <summary>
/// A thrown rock: it flies and slows down, and makes an alerting sound where it hits a wall and where
/// it comes to rest, then it is gone.
/// </summary>
public class Rock : MonoBehaviour
{
	public AudioClip hitSound;
	public float drag = 1f;
	public float restSpeed = 1f;
	public int numWaves = 30;
	public float waveLifetime = 1f;

	private LevelBuilder level;
	private Vector2 velocity;

	public void Init(Vector3 position, Vector2 velocity)
	{
		level = GameObject.FindWithTag(Tags.Level).GetComponent<LevelBuilder>();
		transform.position = position;
		this.velocity = velocity;
	}

	void Update()
	{
		Vector2 step = velocity * Time.deltaTime;
		RaycastHit2D hit = Physics2D.Raycast(transform.position, step, step.magnitude, 1 << Layers.Default_int);
		if (hit.collider != null)
		{
			transform.position = hit.point + hit.normal * 0.01f;
			velocity = Vector2.Reflect(velocity, hit.normal);
			Land();
		}
		else
		{
			transform.position += (Vector3)step;
		}

		velocity *= Mathf.Max(0, 1f - drag * Time.deltaTime);
		if (velocity.magnitude < restSpeed)
		{
			Land();
			Destroy(gameObject);
		}
	}

	void Land()
	{
		level.MakeSound(transform.position, numWaves, waveLifetime, level.renderOptions.normalLineColor, 4, SoundType.FOOTSTEP);
		SoundKit.instance.playSound(hitSound);
	}
}
