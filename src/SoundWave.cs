using UnityEngine;

/// <summary>
/// One line of a sound: it travels from where the sound was made, bounces off walls until its
/// bounces are spent, takes the colour of the areas it crosses and fades out with its lifetime.
/// </summary>
public class SoundWave
{
	public Vector3 originalPosition;
	public Vector3 currentPosition;
	public Vector2 velocity;
	public float startTime;
	public bool shouldAlertEnemy;
	public bool canRevealEnemies;

	// Seconds left to live, out of maxLifetime.
	public float lifetime;
	public float maxLifetime;
	public int bouncesLeft;
	public float lineWidth;
	public float originalLineWidth;

	// Bits of the active sound areas the wave has crossed; see ISoundArea.AreaType.
	public uint soundArea;
	public bool scaleColor = true;
	public Color color;
	public Color lineColor;
	public RenderOptions renderOptions;

	private SoundType type;

	/// <summary>
	/// Footsteps, taps and water alert monsters; they and sneaking may reveal one. A monster's own
	/// waves and death waves do neither.
	/// </summary>
	public SoundType Type
	{
		get { return type; }
		set
		{
			type = value;
			shouldAlertEnemy = value == SoundType.FOOTSTEP || value == SoundType.WATER;
			canRevealEnemies = value != SoundType.ENEMY && value != SoundType.DEATH;
		}
	}

	/// <summary>
	/// Moves the wave one frame; false once it has died.
	/// </summary>
	public bool Update(LevelBuilder level)
	{
		float dt = Time.deltaTime;
		lifetime -= dt;
		if (lifetime <= 0)
		{
			return false;
		}

		Vector2 step = velocity * dt;
		RaycastHit2D hit = Physics2D.Raycast(currentPosition, step, step.magnitude, 1 << Layers.Default_int);
		if (hit.collider != null)
		{
			if (bouncesLeft <= 0)
			{
				return false;
			}
			bouncesLeft--;
			velocity = Vector2.Reflect(velocity, hit.normal);
			currentPosition = hit.point + hit.normal * 0.01f;
		}
		else
		{
			currentPosition += (Vector3)step;
		}

		soundArea |= level.GetSoundArea(currentPosition);
		UpdateAreaColor();
		return true;
	}

	/// <summary>
	/// The wave shows the colour of the areas it has crossed (an exit before a trap before water),
	/// else its own; it fades with its remaining life where scaleColor is set.
	/// </summary>
	public void UpdateAreaColor()
	{
		lineColor = color;
		if ((soundArea & 1) != 0)
		{
			lineColor = renderOptions.exitColor;
		}
		else if ((soundArea & 2) != 0)
		{
			lineColor = renderOptions.trapColor;
		}
		else if ((soundArea & 8) != 0)
		{
			lineColor = renderOptions.waterColor;
		}
		if (scaleColor)
		{
			lineColor.a *= lifetime / maxLifetime;
		}
	}

	public void ChangeLineColor(Color color)
	{
		this.color = color;
		UpdateAreaColor();
	}
}
