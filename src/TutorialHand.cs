using UnityEngine;

/// <summary>
/// Shows the player how to move: while movement is set, the player gets it as input, until the
/// player's own first key or touch.
/// </summary>
public class TutorialHand : MonoBehaviour
{
	public PlayerController player;
	public Vector2 movement;

	public void FakeInput()
	{
		if (movement == Vector2.zero)
		{
			return;
		}
		if (Input.anyKeyDown || Input.GetMouseButtonDown(0))
		{
			movement = Vector2.zero;
			return;
		}
		player.SetMovement(movement.x, movement.y);
	}
}
