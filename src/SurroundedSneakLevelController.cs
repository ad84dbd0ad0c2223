/*
 * Scripted cave-in chase. The first entry into the cave-in trigger starts a coroutine on the
 * enemy. That coroutine walks the footsteps object through markers, toggles the cave-in switch,
 * wakes the enemy and sends it through three markers while the footsteps back away. It then shakes
 * the camera, reveals the exit and fades the enemy out. The coroutine sets canKill for the last
 * chase leg, and Update uses that flag to kill the footsteps once the enemy comes within its
 * engaged radius.
 */
using System.Collections;
using UnityEngine;

public class SurroundedSneakLevelController : BaseLevelController 
{
	[HideInInspector]
	public Enemy nme;

	[HideInInspector]
	public FootstepGenerator footsteps;

	[HideInInspector]
	public ObjectMover footstepMover;

	public float nmeSpeed = 0.4f;	

	public float restTime = 5;
	public float restTimeLightworld = 2;

	public float enemySpeedTwo = 0.4f;
	public float enemySpeedThree = 0.4f;
	public float delayBeforeAction = 5;
	public float delayBeforeRunaway = 2;
	public float footstepSpeed = 25;
	public float footstepBackupSpeed = 10;
	public float footstepBackupDistPerStep = 4;
		
	private Vector3 nmeMarkerOne;
	private Vector3 nmeMarkerTwo;
	private Vector3 nmeMarkerThree;
	/// <summary>
	/// Stays false until the final chase leg, and is cleared after one kill so Die runs once.
	/// </summary>
	private bool canKill;

	public override void Init ()
	{
		base.Init ();

		footsteps = gameController.level.GetNamedObject("footsteps").GetComponent<FootstepGenerator>();
		// The mover is added at runtime, disabled, with no waypoints until the sequence gives it a
		// target.
		footstepMover = footsteps.gameObject.AddComponent<ObjectMover>();
		footstepMover.enabled = false;
		footstepMover.Init (new ObjectMoverWaypoint[0], gameController.level, footsteps.transform);
		
		nme = gameController.level.GetNamedObject("nme").GetComponent<Enemy>();
		nme.ignoreSounds = true;
		nme.IsActive = false;
		nme.topSpeed = nmeSpeed;
		nme.acceleration = 100;

		nmeMarkerOne = gameController.level.GetMarkerPos("nme_wp1");
		nmeMarkerTwo = gameController.level.GetMarkerPos("nme_wp2");
		nmeMarkerThree = gameController.level.GetMarkerPos("nme_wp3");

		// The first entry of the trigger starts the sequence; the handler then unsubscribes.
		gameController.level.GetTrigger("cavein_trigger").OnEnterTrigger += HandleOnEnterTrigger;
	}

	void HandleOnEnterTrigger (ScriptTrigger obj)
	{
		obj.OnEnterTrigger -= HandleOnEnterTrigger;
		// Started on the enemy, so the sequence runs only as long as that enemy's object can run
		// coroutines.
		nme.StartCoroutine(NMESequence());
	}

	IEnumerator NMESequence ()
	{
		yield return new WaitForSeconds(delayBeforeAction);

		footstepMover.SetWaypoint(gameController.level.GetMarkerPos("footsteps_wp1"), footstepSpeed);		
		footstepMover.enabled = true;
		
		while(!footstepMover.hasReachedTarget) yield return 0;

		(gameController.level.GetTrigger("footstep_cavein") as Switch).Toggle();
				
		footstepMover.SetWaypoint(gameController.level.GetMarkerPos("footsteps_wp1_2"), footstepSpeed);
		
		while(!footstepMover.hasReachedTarget) yield return 0;
		
		nme.WakeUpAnim(2);
		nme.IsActive = true;
		Transform nmeTransform = nme.transform;
		
		nme.SetTargetPosition(nmeMarkerOne, true);
		
		yield return new WaitForSeconds (delayBeforeRunaway);
	
		footstepMover.SetWaypoint (gameController.level.GetMarkerPos("footsteps_wp2"), footstepSpeed);
		footsteps.distUntilNextFootstep = 0;
		
		while(Vector3.Distance(nmeTransform.position, nmeMarkerOne) > 5) yield return 0;		
		
		// The footsteps turn back toward the earlier marker at the slower backup speed and with
		// their own step spacing.
		footsteps.backingUp = true;
		footsteps.distPerFootstep = footstepBackupDistPerStep;
		footsteps.distUntilNextFootstep = 0;
		footstepMover.SetWaypoint (gameController.level.GetMarkerPos("footsteps_wp1_2"), footstepBackupSpeed);
		
		yield return new WaitForSeconds (0.5f);
		
		nme.topSpeed = enemySpeedTwo;
		nme.SetTargetPosition (nmeMarkerTwo, true);

		while(!footstepMover.hasReachedTarget) yield return 0;
				
		yield return new WaitForSeconds (0.5f);

		// Set only after the footsteps have stopped and half a second more has passed.
		canKill = true;
		
		nme.acceleration = 100;
		nme.topSpeed = enemySpeedThree;
		nme.SetTargetPosition (nmeMarkerThree, true);
		
		// From here, 3 + 1 + 1 + 2 = 7 seconds pass before the enemy is deactivated.
		yield return new WaitForSeconds(3);
		
		nme.PulseAnim();
		gameController.cameraShaker.Shake (2, 2);
		
		yield return new WaitForSeconds(1);
		
		(gameController.level.GetTrigger ("exit_reveal") as Switch).Toggle();
		
		yield return new WaitForSeconds(1);
		
		nme.FadeOutAnim(2);
		nme.bigEnemySound.fadeOut(2, true);
		
		yield return new WaitForSeconds(2);

		nme.IsActive = false;
	}

	void Update ()
	{
		// Planar distance check, run every frame while canKill is set.
		if(canKill && Vector2.Distance(nme.transform.position, footsteps.transform.position) < nme.engagedRadius)
		{
			footsteps.Die();
			canKill = false;
		}
	}

}
