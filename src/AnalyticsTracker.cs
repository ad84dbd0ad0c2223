using UnityEngine;

/// <summary>
/// Game events for analytics. The analytics service itself is not part of this project: the events
/// go to the log.
/// </summary>
public class AnalyticsTracker
{
	public static void OnTap(float power, Vector3 position)
	{
		Debug.Log("tap " + power + " at " + position);
	}

	public static void OnFootstep(bool isSneaking)
	{
		Debug.Log(isSneaking ? "sneak step" : "footstep");
	}

	public static void OnDeath(PlayerController.DeathType type, Vector3 position)
	{
		Debug.Log("death by " + type + " at " + position);
	}

	public static void OnThrowRock(Vector3 position, Vector2 direction)
	{
		Debug.Log("rock thrown from " + position + " toward " + direction);
	}
}
