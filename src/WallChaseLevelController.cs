/*
 * Spawns an inactive big enemy at the start marker; entering "switch1" wakes it and sends it to
 * the end marker.
 */
using UnityEngine;

public class WallChaseLevelController : BaseLevelController 
{
	[HideInInspector]
	public Enemy nme;
	
	public float nmeSpeed = 0.15f;	
	
	public override void Init ()
	{
		base.Init ();
		
		Vector3 nmeStartWp = gameController.level.GetMarkerPos("big_nme_start");
		nme = gameController.level.CreateEnemy(nmeStartWp.x, nmeStartWp.y, "BigEnemy", false, true);
		nme.ignoreSounds = true;
		nme.IsActive = false;
		nme.topSpeed = nmeSpeed;
		
		// The handler stays subscribed, so each later entry repeats the wake-up and retargeting.
		gameController.level.GetTrigger("switch1").OnEnterTrigger += HandleOnEnterTrigger;
	}

	void HandleOnEnterTrigger (ScriptTrigger obj)
	{
		nme.WakeUpAnim(2);
		nme.IsActive = true;
		
		nme.SetTargetPosition(gameController.level.GetMarkerPos("big_nme_end"), true);
	}
	
}
