using UnityEngine;

/// <summary>
/// Mouse button 0 as the finger. A press is a tap, released to send it; once the finger drags
/// further than moveThreshold screen pixels the press becomes a move toward the drag, sneaking for
/// the first sneakTimeThreshold seconds of the press. A move released within flickTime throws a rock.
/// </summary>
public class PlayerTouchInput : MonoBehaviour
{
	public PlayerController player;
	public float moveThreshold = 2f;
	public float flickTime = 0.25f;

	private bool isTouching;
	private bool isMoving;
	private Vector2 touchStart;
	private float touchStartTime;

	public void Init()
	{
		isTouching = false;
		isMoving = false;
	}

	public void UpdateInput()
	{
		Vector2 finger = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			isTouching = true;
			isMoving = false;
			touchStart = finger;
			touchStartTime = Time.time;
			player.OnPressTap();
		}
		if (!isTouching)
		{
			return;
		}

		Vector2 drag = finger - touchStart;
		if (!isMoving && drag.magnitude > moveThreshold)
		{
			isMoving = true;
			player.OnTapUp();
		}
		if (isMoving && Input.GetMouseButton(0))
		{
			player.isSneaking = Time.time - touchStartTime < player.sneakTimeThreshold;
			Vector2 move = drag.normalized * (player.isSneaking ? player.sneakSpeed / player.walkSpeed : 1f);
			player.SetMovement(move.x, move.y);
		}
		if (Input.GetMouseButtonUp(0))
		{
			isTouching = false;
			if (!isMoving)
			{
				player.OnReleaseTap();
			}
			else if (Time.time - touchStartTime < flickTime)
			{
				player.ThrowRock(drag);
			}
		}
	}
}
