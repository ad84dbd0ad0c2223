/*
 * A level controller that adds nothing beyond the base setup.
 */
using UnityEngine;

public class SwitchSneakController : BaseLevelController 
{
	public override void Init ()
	{
		base.Init ();
	}
}
