using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A trigger that toggles the named objects it targets when the player enters it or a script
/// throws it.
/// </summary>
public class Switch : ScriptTrigger
{
	public List<string> targets = new List<string>();

	protected override void Enter()
	{
		Toggle();
		base.Enter();
	}

	public void Toggle()
	{
		SoundKit.instance.playSound(gameController.player.switchSound);
		foreach (string target in targets)
		{
			ToggleObject(gameController.level.GetNamedObject(target));
		}
	}

	/// <summary>
	/// Flips every switchable component on the object.
	/// </summary>
	public static void ToggleObject(GameObject obj)
	{
		foreach (MonoBehaviour component in obj.GetComponents<MonoBehaviour>())
		{
			ISwitchable switchable = component as ISwitchable;
			if (switchable != null)
			{
				switchable.IsActive = !switchable.IsActive;
			}
		}
	}
}
