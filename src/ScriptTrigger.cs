using UnityEngine;

/// <summary>
/// Fires OnEnterTrigger each time the player walks into its rect.
/// </summary>
public class ScriptTrigger : MonoBehaviour
{
	public GameController gameController;
	public Rect rect;

	public event System.Action<ScriptTrigger> OnEnterTrigger;

	private bool playerInside;

	void Update()
	{
		bool inside = rect.Contains(gameController.player.transform.position);
		if (inside && !playerInside)
		{
			Enter();
		}
		playerInside = inside;
	}

	protected virtual void Enter()
	{
		if (OnEnterTrigger != null)
		{
			OnEnterTrigger(this);
		}
	}
}
