using UnityEngine;

/// <summary>
/// Kills the player inside its rect while active; sound waves take the trap colour there.
/// </summary>
public class Trap : MonoBehaviour, ISwitchable, ISoundArea
{
	private bool _isActive = true;
	public Rect rect;

	public bool IsActive
	{
		get { return _isActive; }
		set { _isActive = value; }
	}

	public uint AreaType
	{
		get { return 2; }
	}
}
