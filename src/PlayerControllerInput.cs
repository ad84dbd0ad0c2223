using UnityEngine;

/// <summary>
/// Keyboard input: arrows or WASD move, shift sneaks, space taps (hold it longer for a stronger
/// tap) and R throws a rock the way the player faces.
/// </summary>
public class PlayerControllerInput : MonoBehaviour
{
	public PlayerController player;
	public KeyCode sneakKey = KeyCode.LeftShift;
	public KeyCode tapKey = KeyCode.Space;
	public KeyCode throwKey = KeyCode.R;

	// The keyboard keeps no state between levels.
	public void Init()
	{
	}

	public void UpdateInput()
	{
		Vector2 move = new Vector2(Axis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D), Axis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W));
		if (move != Vector2.zero)
		{
			player.isSneaking = Input.GetKey(sneakKey);
			move = move.normalized * (player.isSneaking ? player.sneakSpeed / player.walkSpeed : 1f);
			player.SetMovement(move.x, move.y);
		}
		if (Input.GetKeyDown(tapKey))
		{
			player.OnPressTap();
		}
		if (Input.GetKeyUp(tapKey))
		{
			player.OnReleaseTap();
		}
		if (Input.GetKeyDown(throwKey))
		{
			player.ThrowRock(new Vector2(Mathf.Cos(player.angle), Mathf.Sin(player.angle)));
		}
	}

	static float Axis(KeyCode negative, KeyCode otherNegative, KeyCode positive, KeyCode otherPositive)
	{
		float value = 0;
		if (Input.GetKey(negative) || Input.GetKey(otherNegative)) value -= 1;
		if (Input.GetKey(positive) || Input.GetKey(otherPositive)) value += 1;
		return value;
	}
}
