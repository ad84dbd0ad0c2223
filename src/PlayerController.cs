/*
 * Drives the player character: each frame it reads touch and controller input, turns it into
 * physics force, and lays alternating footprints that send sound waves through the level. Holding
 * and then releasing a tap makes a sound pulse that grows with how long it was held. Standing
 * still plants a pair of standing prints, which are kept alive until the next step. Every frame
 * the position is checked against exits, traps, pickups, treasures and deep water, and contacts
 * gathered during each physics step detect crushing. Init must run at the start of each level,
 * because it resets all per-level state.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {

	public enum DeathType { Monster, Trap, Crushed }

	public GameController gameController;
	public TutorialHand tutorialHand;
	public GameObject rockPrefab;
	public bool collectedTreasure;

	public event System.Action<bool> OnFootstep;
	public event System.Action<float> OnTap;

	[Space(10)]
	// speed in units/sec
	public float walkSpeed = 200;
	public float sneakSpeed = 100;

	/// <summary>
	/// Both footstep spacings are compared against footstepDistanceAccumulator, which adds
	/// Time.deltaTime while moving, so in practice they act as intervals in seconds between steps.
	/// </summary>
	[Space(10)]
	public float distanceBetweenFootsteps = 10;
	public float distanceBetweenSneakFootsteps = 5;
	// How long the tap needs to be before sneaking turns into walking. In seconds
	[Tooltip("How long the tap needs to be before sneaking turns into walking. In seconds")]
	public float sneakTimeThreshold = 0.5f;
	public float sneakFootstepLifetimeScaler = 0.15f;
	public float sneakFootstepWaveScaler = 0.5f;

	/// <summary>
	/// Inspector values captured in Awake; water entry and exit and Init rebuild the live speeds
	/// and spacings from these, so scaling never compounds.
	/// </summary>
	private float originalWalkSpeed;
	private float originalSneakSpeed;
	private float originalDistanceBetweenFootsteps;
	private float originalDistanceBetweenSneakFootsteps;

	/// <summary>
	/// Multiplies walkSpeed in FixedUpdate; only its initial value of 1 is ever assigned here.
	/// </summary>
	[HideInInspector]
	private float movementSpeedPenalty = 1;
	private float xMovement;
	private float yMovement;

	[Space(10)]
	public int rockCount = 0;
	
	[Space(10)]
	public float maxTapPower = 1.5f;
	public float minTapPower = 0.05f;

	public float maxTapWaves = 100;
	public float minTapWaves = 30;

	public float maxTapLifetime = 4;
	public float minTapLifetime = 0.5f;
	public float realMinTapLifetime = 0.5f;

	public AnimationCurve tapVolumeCurve;
    public float tapMinPitch = 0.8f;
    public float tapMaxPitch = 1.2f;

	/// <summary>
	/// Time.time at tap press, used by OnReleaseTap to measure how long the tap was held and by
	/// performance test mode to auto-release.
	/// </summary>
	private float tapDownTime;
	[HideInInspector]
	public bool disableTap;

	[Space(10)]
	public int wavesPerFootstep = 20;
	public float footstepWaveLifetime = 0.5f;
	[HideInInspector]
	public bool isSneaking;

	[HideInInspector]
	public bool isPressingTap;

	[HideInInspector]
	public bool isStanding = true; // is currently in a standing state
	private float standingCounter; // how long the player has been motionless
	[Space(10)]
	public float standPositionDelta = 1f; // how far the player can move before the stand footprint changes
	public float idleStandDelay = 1f; // how long the player needs to be before he is standing
	public float baseStandFootstepDelay = 0.4f;
	public float levelStartStandDelay = 2f; // how long at level start until player is set to standing

	public float footstepOffsetAmount = 0.5f; // how much to push the footprint to the left or right as it is made
	public float footstepPanAmount = 0.3f; // how much to pan footsteps based on whether they are left or right
	public float footstepPitchVariety; // how much to veer above and below 1 for a pitch

	public float enemyFootprintClearSpeed = 0.5f;

	/// <summary>
	/// Running Stand coroutine, kept so a newer stand can stop an unfinished one before it plants
	/// its second print.
	/// </summary>
	private System.Collections.IEnumerator standCoroutine;
	private Vector3 standPosition;

	private int footstepCount;  // to keep track of feet

	/// <summary>
	/// Every planted footprint, passed into each FootprintController.Init and scanned by the
	/// footprint clearing methods.
	/// </summary>
	[HideInInspector]
	public List<FootprintController> footsteps = new List<FootprintController>(100);
	private List<Rock> rocks = new List<Rock>();

	[Space(10)]
    //solid rocks need to have a crush tolerance so that it's not an instant death
    public float crushTolerance = 0.2f;
	/// <summary>
	/// Contact accumulators filled by OnCollisionStay2D and cleared at the end of each FixedUpdate,
	/// so they describe only the contacts of one physics step.
	/// </summary>
	private int numContacts;
	private Vector2 avgContactVector;
	private List<GameObject> movingColliders = new List<GameObject>();

	[Space(10)]
	public AudioClip throwSound;
	public AudioClip pickupSound;
	[HideInInspector]
	public float footstepDistanceAccumulator;
	public AudioClip trapSound;
	public AudioClip switchSound;
	public List<AudioClip> tapSounds; // play different ones depending on tap strength
	public List<float> tapSoundCutoffs; // play different ones depending on tap strength

	public AudioClip crushDeathSound;
	public AudioClip trapDeathSound;
	public AudioClip monsterDeathSound;

	public AudioClip crushedSound;
	public AudioClip monsterSound;

	public AudioClip rockThrowSound;

	public AudioClip waterEnterSound;
	public AudioClip waterExitSound;

	public AudioClip treasureSound;

	public List<AudioClip> waterFootstepSounds;
	public List<AudioClip> leftFootstepSounds;
	public List<AudioClip> rightFootstepSounds;
	private SoundKit.SKSound monsterSKSound;
	[HideInInspector]
	public List<AudioClip> leftCustomFootstepSounds;
	[HideInInspector]
	public List<AudioClip> rightCustomFootstepSounds;
	[HideInInspector]
	public float customFootstepScaler;
	[HideInInspector]
	public int numCustomGrounds;

	[Space(10)]
	public float playerSoundVelocityBonus = 0.8f;

	/// A trap death looks like this:
	[Space(10)]
	// The camera shakes
	public float trapDeathLaunchForce = 50;
	public float trapDeathShakeMagnitude = 1f;
	public float trapDeathShakeFalloff = 2f;
	// Some delay happens while the camera shakes
	public float trapDeathScreamDelay = 0.4f;
	// At the end, the screen flashes and it does the other sounds
	/// A spike death looks like this:
	[Space(10)]
	// Camera shakes less
	public float monsterDeathLaunchForce = 50;
	public float monsterDeathShakeMagnitude = 1f;
	public float monsterDeathShakeFalloff = 1f;
	// less delay before screen flash
	public float monsterDeathScreamDelay = 0.2f;

	[Space(10)]
	public PlayerTouchInput touchInput;
	public PlayerControllerInput controllerInput;
	[HideInInspector]
	public bool inputEnabled = true;

	[HideInInspector]
	public bool isDead;

	/// <summary>
	/// Displacement over the last fixed step, computed in FixedUpdate and used by GetSoundVelocity
	/// to give sounds the player's motion.
	/// </summary>
	private Vector2 lastDeltaPos = new Vector2();
	private Vector2 lastPosition = new Vector2();
	// whether this is an instant thing
	private Vector2 deathLaunchForce = Vector2.zero;

	[Space(10)]
	public float enemySoundRadius = 200;
	public float enemyPanWidth = 100;
	public float enemyBasePitch = 0.9f;
	public float enemySineWaveScale = 0.2f;
	public float enemySineWavePeriod = 1f;

	[HideInInspector]
	public float angle = 0;
	[HideInInspector]
	public bool isMoving = false;

	private Rigidbody2D _rigidbody2D;
	private float targetPan;
	private float targetVolume;
	private AudioClip lastFootstepClip;
	private AudioClip lastCustomFootstepClip;

	[HideInInspector]
	public bool isInWater = false;
	[Space(10)]
	public float waterMovementPenalty = 0.5f;
	public float waterFootstepDistanceScaler = 1.5f;
	public float waterSneakSoundScaler = 0.5f;
	public float waterSneakLifetimeScaler = 0.9f;
	public float waterWalkSoundScaler = 1.5f;
	public float waterWalkLifetimeScaler = 1.2f;
	public int waterEnterNumWaves = 30;
	public float waterEnterLifetime = 2f;
	public int waterExitNumWaves = 15;
	public float waterExitLifetime = 2f;

	[Space(10)]
	[HideInInspector]
	public bool isThrowing;

	[Space(10)]
	public bool performanceTestMode;

    /// <summary>
    /// Count of walking footsteps; its parity picks the next foot, left when even.
    /// </summary>
    public int FootstepCount {
        get {
            return footstepCount;
        }
    }

	/// <summary>
	/// The monster loop starts here at zero volume and keeps playing for the object's lifetime;
	/// UpdateEnemySound only changes its volume and pan.
	/// </summary>
	void Awake() {
		_rigidbody2D = GetComponent<Rigidbody2D>();

		monsterSKSound = SoundKit.instance.playSoundLooped(monsterSound);
		monsterSKSound.Volume = 0;

		originalWalkSpeed = walkSpeed;
		originalSneakSpeed = sneakSpeed;
		originalDistanceBetweenFootsteps = distanceBetweenFootsteps;
		originalDistanceBetweenSneakFootsteps = distanceBetweenSneakFootsteps;
	}

	void OnDestroy() {
		StopMonsterSound();
	}

	/// <summary>
	/// Stops the looping monster sound; it is also called from OnDestroy.
	/// </summary>
	public void StopMonsterSound() {
		// weird application quit sequence can cause this
		if (monsterSKSound != null && monsterSKSound.audioSource != null) {
			monsterSKSound.setLoop(false);
			monsterSKSound.stop();
		}
    }

    /// <summary>
    /// Resets per-level state and places the player; it re-enables the component, which is needed
    /// after WinLevel disabled it.
    /// </summary>
    public void Init(Vector3 startPos, float angle) {
		enabled = true;
		transform.position = startPos;
		this.angle = angle;

        // Starting the counter below zero delays the first stand pose: with idleStandDelay 1 and
        // levelStartStandDelay 2 it begins at -1, so 2 seconds of stillness are needed.
        standingCounter = idleStandDelay - levelStartStandDelay;
		touchInput.Init();
		controllerInput.Init();
		isPressingTap = false;
		isStanding = false;
		isSneaking = false;
		isInWater = false;
		walkSpeed = originalWalkSpeed;
		sneakSpeed = originalSneakSpeed;
		distanceBetweenFootsteps = originalDistanceBetweenFootsteps;
		distanceBetweenSneakFootsteps = originalDistanceBetweenSneakFootsteps;
		numCustomGrounds = 0;
		customFootstepScaler = 0;
		collectedTreasure = false;

		isDead = false;

		isThrowing = false;
		disableTap = false;

		numContacts = 0;

		// Unlocked rocks give 100 throws per level, otherwise none.
		bool unlockedRocks = GameModel.instance.HasUnlockedRocks;
		rockCount = (unlockedRocks ? 100 : 0);
	}
	
	// Update is called once per frame
	void Update () {
		// After death only FixedUpdate still acts, to apply the launch impulse.
		if (isDead) return;

		// Cleared every frame; SetMovement, called from the input updates below, sets it again
		// while there is movement input.
		isMoving = false;

		// Test mode presses the tap every frame and releases it once it has been held for
		// maxTapPower seconds, so each tap is at full power; a mouse click ends the mode.
		if (performanceTestMode) {
			if (Input.GetMouseButtonDown(0)) {
				performanceTestMode = false;
			}

			if (!isPressingTap) {
				OnPressTap();
			} else {
				if (Time.time - tapDownTime >= maxTapPower) {
					OnReleaseTap();
				}
			}
		}

		Vector2 currentPosition = transform.position;

		// Get movement data from the device (whether it be touch or keyboard)
		xMovement = 0;
		yMovement = 0;

		// Runs before real input so the tutorial's fake input can call SetMovement or tap methods
		// in the same frame.
		tutorialHand.FakeInput();

		if (inputEnabled && !gameController.IsPaused) {
		    touchInput.UpdateInput();
		    controllerInput.UpdateInput();
		}

		// The accumulator keeps counting through frames without movement input, so after a pause
		// the next step comes sooner.
		if (isMoving) {
			footstepDistanceAccumulator += Time.deltaTime;

			if (isSneaking) {
				if (footstepDistanceAccumulator >= distanceBetweenSneakFootsteps) {
					MakeFootstep();
					footstepDistanceAccumulator = 0;
				}
			} else {
				if (footstepDistanceAccumulator >= distanceBetweenFootsteps) {
					MakeFootstep();
					footstepDistanceAccumulator = 0;
				}
			}
		}

		// Update angle
		if (isMoving) {
			// The heading blends current velocity with input direction, so footprints turn toward
			// where the player is trying to go.
			angle = Mathf.Atan2((_rigidbody2D.velocity.y + yMovement) * 0.5f, (_rigidbody2D.velocity.x + xMovement) * 0.5f);
		}

		// Any noticeable velocity (squared speed of 0.5 or more) or any input resets stillness, so
		// being pushed also prevents standing.
		if (_rigidbody2D.velocity.sqrMagnitude >= 0.5f || isMoving) {
			isStanding = false;
			standingCounter = 0f;
		} else {
			standingCounter += Time.deltaTime;
		}

		// Entering the stand state happens once per still period; isStanding stays true until
		// motion resets it.
		if (standingCounter > idleStandDelay && !isStanding) {
			isStanding = true;
	
			// Standing prints are replanted only if the player moved more than standPositionDelta
			// since the last stand, so tapping in place does not stack prints.
			if (Vector3.Distance(standPosition, currentPosition) > standPositionDelta) {
				if (standCoroutine != null) {
					StopCoroutine(standCoroutine);
				}

				standCoroutine = Stand();
				StartCoroutine(standCoroutine);
			}
			// Updated even when no new prints are planted, so the distance check always compares
			// against the latest stand spot.
			standPosition = currentPosition;
		}

		// Collision checks run after input and footsteps, so a win or death this frame uses the
		// final position of the frame.
		UpdateEnemySound();
		CheckCollisions();

		// check to see if we should keep standing
		if (isStanding) {
			// Resetting lifetimes each standing frame keeps the stand prints from fading;
			// MakeFootstep drops these references so they can fade.
			if (standLeftFootstep != null) {
				standLeftFootstep.ResetLifetime();
			}
			if (standRightFootstep != null) {
				standRightFootstep.ResetLifetime();
			}
		}
	}

	/// <summary>
	/// Called by the input sources with the movement direction; the values are used as force
	/// multipliers in FixedUpdate.
	/// </summary>
	public void SetMovement(float x, float y) {
		xMovement = x;
		yMovement = y;
		isMoving = true;
	}

	public void ResetMovement() {
		xMovement = 0;
		yMovement = 0;
	}

	/// Tap Input
	public void OnPressTap() {
		// While disableTap is set a press is ignored, so the following release finds isPressingTap
		// false and makes no sound.
		if (disableTap) return;

		isPressingTap = true;
		tapDownTime = Time.time;
	}

	/// <summary>
	/// Cancels a held tap without producing a sound.
	/// </summary>
	public void OnTapUp() {
		isPressingTap = false;
	}

	public void OnReleaseTap() {
		if (disableTap) return;

		if (isPressingTap) {
			isPressingTap = false;
			// Held time in seconds, for example 0.8 after an 0.8 second hold.
			float tapPower = Time.time - tapDownTime;
			
			// Clamp and norm the tap power to between 0 and 1
	        tapPower = Mathf.Min(maxTapPower, Mathf.Max(minTapPower, tapPower)); // clamping
	        // With min 0.05 and max 1.5, an 0.8 second hold becomes (0.8 - 0.05) / 1.45, about
	        // 0.52; holds under 0.05 map to 0 and over 1.5 map to 1.
	        tapPower -= minTapPower; 
	        tapPower /= (maxTapPower - minTapPower); // normalize so that all tap values are between 0 and 1

			Tap(tapPower);
		}
	}

	/// <summary>
	/// Sets the looping monster sound from engaged small enemies: the closest one sets the volume,
	/// and the average horizontal offset of all of them sets the pan.
	/// </summary>
	void UpdateEnemySound() {
		// pan amount for this frame
		float panAccumulator = 0;
		int activeCount = 0;

		Enemy closestEnemy = null;
		float closestEnemyDistance = float.MaxValue;

		foreach (Enemy e in gameController.level.enemies) {
			if (e.isEngaged && e.IsActive && !e.isBigEnemy) {
				Vector2 diff = e.transform.position - transform.position;

				float enemyDist = diff.magnitude;
				if (enemyDist < closestEnemyDistance) {
					closestEnemy = e;
					closestEnemyDistance = enemyDist;
				}

				// Each enemy pans by horizontal offset over enemyPanWidth, clamped to -1..1; an
				// enemy 50 units to the right with width 100 adds 0.5.
				panAccumulator += Mathf.Clamp(diff.x / enemyPanWidth, -1, 1);
				activeCount++;
			}
		}

		if (activeCount > 0) {
			panAccumulator /= activeCount;
		}

		float volume = 0f;

		if (closestEnemy != null) {
			// Volume falls linearly with distance: at 50 units with radius 200 it is 0.75, and
			// beyond the radius it is 0.
			volume = Mathf.Clamp01(1f - (closestEnemyDistance / enemySoundRadius));
		}

		// Step size per call: about 0.044 when fading in, so full volume takes about 23 frames,
		// and half that when fading out, so fade-outs are twice as slow.
		float fadeTime = 1 / 0.75f / 30;
		if (volume < targetVolume) {
			// Fade Out
			fadeTime = 1 / 0.75f / 60;
		}

		targetVolume = Mathf.MoveTowards(targetVolume, volume, fadeTime);
		targetPan = Mathf.MoveTowards(targetPan, panAccumulator, fadeTime);

		monsterSKSound.Volume = targetVolume;
		monsterSKSound.Pan = targetPan;
	}

	/// Collision
	void CheckCollisions() {
		// Every check uses a rectangle test on the player's position, not physics colliders.
		Vector3 currentPosition = transform.position;

		//check exit points
		foreach (ExitPoint ez in gameController.level.exitPoints) {			
			// Winning disables this component, which stops Update; the loop still finishes its
			// remaining exits.
			if (ez.rect.Contains(currentPosition) && ez.IsActive) {
                gameController.WinLevel();
				enabled = false;
			}
		}

		//Check the traps!
		foreach (Trap trap in gameController.level.traps) {
			// Die ignores repeat calls, so overlapping several traps causes one death.
			if (trap.rect.Contains(currentPosition) && trap.IsActive) {
				Die(DeathType.Trap, trap.gameObject);
			}
		}

		//check rock pickups
		for (int i = 0; i < gameController.level.rockPickups.Count; i++) {
			// After a pickup the index steps back so the same slot is examined again.
			RockPickup pickup = gameController.level.rockPickups[i];
			if (pickup.rect.Contains(currentPosition)) {
				pickup.Pickup(this);
				i--;
			}
		}

		// Water runs each frame so enter and exit transitions are detected from the previous
		// frame's state.
		CheckWaterCollisions(currentPosition);

		// check treasure pickups
		for (int i = 0; i < gameController.level.treasures.Count; i++) {
			// Treasures are checked every frame while overlapping; any single pickup behaviour is
			// left to TreasurePickup.
			TreasurePickup treasure = gameController.level.treasures[i];
			if (treasure.rect.Contains(currentPosition)) {
				treasure.Pickup(this);
			}
		}
	}

	void FixedUpdate () {

		// The death launch force is applied as a single impulse on the first physics step after it
		// is set, then cleared.
		if (isDead) {
			if (deathLaunchForce != Vector2.zero) {
				_rigidbody2D.AddForce(deathLaunchForce, ForceMode2D.Impulse);
				deathLaunchForce = Vector2.zero;
			}
			return;
		}
		
		// add the motion force
		float speed = walkSpeed * movementSpeedPenalty;
		// Force scales with walkSpeed, which water entry halves by default, and input magnitude,
		// e.g. input 0.5 with speed 200 pushes with 100.
		_rigidbody2D.AddForce(new Vector2(xMovement * speed, yMovement * speed));
		
		// Clearing here, before the physics step, lets OnCollisionStay2D gather only this step's
		// contacts.
		avgContactVector = Vector3.zero;
		numContacts = 0;
		movingColliders.Clear();

		// Measured once per fixed step, so the value is per-step displacement rather than
		// per-second velocity.
		lastDeltaPos = (Vector2)transform.position - lastPosition;
		lastPosition = transform.position;
	}

	private FootprintController standLeftFootstep;
	private FootprintController standRightFootstep;

	/// <summary>
	/// Plants the two standing prints with double side offset, the second after about 0.4 to 0.44
	/// seconds; it does not advance footstepCount.
	/// </summary>
	System.Collections.IEnumerator Stand() {
		// Uses the same parity as MakeFootstep, so the stand begins with the foot that would have
		// stepped next.
		bool leftStepFirst = ((footstepCount % 2) == 0);

		ClearNearbyFootprints(transform.position);
		Color footstepColor = gameController.renderOptions.normalLineColor;
		if (isInWater) {
			footstepColor = gameController.renderOptions.waterColor;
		}
		// Dimming nearby prints first leaves the new standing prints at full strength.
		standLeftFootstep = PlantFootstep(leftStepFirst, false, 2f, footstepColor);
		yield return new WaitForSeconds(baseStandFootstepDelay + Random.value * 0.04f);
		standRightFootstep = PlantFootstep(!leftStepFirst, false, 2f, footstepColor);

		// Clearing the handle lets Update know no stand is in progress.
		standCoroutine = null;
	}

	/// Tapping
	void Tap(float power) {
		// Turns a normalized power (0..1) into a visual sound, an audio clip and listener
		// callbacks.
		if (isDead) return;

		AnalyticsTracker.OnTap(power, transform.position);

		// With default ranges, power 0.52 gives a lifetime of about 2.3 seconds and about 66
		// waves, floored at realMinTapLifetime.
		float lifetime = Mathf.Lerp(minTapLifetime, maxTapLifetime, power);
		// Times are less accurate than synchronous. Adjust by the smallest frame time
		lifetime = Mathf.Max(realMinTapLifetime, lifetime);

		gameController.level.MakeSound(transform.position, (int)Mathf.Lerp(minTapWaves, maxTapWaves, power), lifetime, Color.white, GetSoundVelocity(), SoundType.FOOTSTEP);

        int soundIndex = 0;
        // Picks the first band whose cutoff exceeds power; with ascending cutoffs, power above all
        // of them selects the last clip, so tapSounds needs one more entry than tapSoundCutoffs.
        for (; soundIndex < tapSoundCutoffs.Count; soundIndex++) {
            if (power < tapSoundCutoffs[soundIndex]) {
                break;
            }
        }

        AudioClip selectedTapSound = tapSounds[soundIndex];

        float pitch = Random.Range(tapMinPitch, tapMaxPitch);

        // Volume comes from the inspector curve at the same power, and pitch is random within the
        // tap pitch range.
        float volume = tapVolumeCurve.Evaluate(power);
        SoundKit.instance.playSound(selectedTapSound, volume, pitch);

		if (OnTap != null) {
			OnTap (power);
		}

		// Setting the counter to the threshold makes the player stand on the next still frame
		// instead of waiting idleStandDelay.
		if (!isStanding) {
			standingCounter = idleStandDelay;
		}
	}

    /// <summary>
    /// Small movements are damped more: a per-step delta of 0.4 with bonus 0.8 is scaled by 0.5 to
    /// 0.2, then multiplied by the render options' soundSpeed.
    /// </summary>
    Vector2 GetSoundVelocity() {
        Vector2 velocity = lastDeltaPos;
        velocity *= Mathf.Clamp01(velocity.magnitude / playerSoundVelocityBonus);
        velocity *= gameController.renderOptions.soundSpeed;

        return velocity;
    }

	void MakeFootstep() {
		// Even counts step with the left foot, so feet alternate as footstepCount increments at
		// the end.
		bool isLeftFootstep = ((footstepCount % 2) == 0);

		ClearNearbyFootprints(transform.position);

		Color footstepColor = gameController.renderOptions.normalLineColor;
		if (isInWater) {
			footstepColor = gameController.renderOptions.waterColor;
		}
		FootprintController footstep = PlantFootstep(isLeftFootstep, isSneaking, 1f, footstepColor);

		float magnitudeScaler = 1f;
		float lifetimeScaler = 1f;
		SoundType soundType = SoundType.FOOTSTEP;
		Color soundColor = gameController.renderOptions.normalLineColor;
		Vector2 velocity = GetSoundVelocity();
		// In water both modes scale the normal footstep and keep its type, color and velocity;
		// sneaking on dry ground instead replaces the scalers, uses the sneak type and color, and
		// gives the sound no velocity.
		if (isInWater) {
			if (isSneaking) {
				magnitudeScaler *= waterSneakSoundScaler;
				lifetimeScaler *= waterSneakLifetimeScaler;
			} else {
				magnitudeScaler *= waterWalkSoundScaler;
				lifetimeScaler *= waterWalkLifetimeScaler;
			}
		} else if (isSneaking) {
			lifetimeScaler = sneakFootstepLifetimeScaler;
			magnitudeScaler = sneakFootstepWaveScaler;
			soundType = SoundType.SNEAK;
			soundColor = gameController.renderOptions.sneakColor;
			velocity = Vector2.zero;
		}
		// Wave count truncates: 20 waves with a sneak scaler of 0.5 gives 10.
		gameController.level.MakeSound(footstep.transform.position, (int)((float)wavesPerFootstep * magnitudeScaler), footstepWaveLifetime * lifetimeScaler, soundColor, velocity, soundType);

		// For a sneak step on dry ground the chosen clip is null.
		AudioClip audioClip = PickFootstepClip(isLeftFootstep, leftFootstepSounds, rightFootstepSounds, lastFootstepClip);

		// play footstep sound
		float volumeScale = 1f - customFootstepScaler;
		// The default and custom ground clips crossfade: customFootstepScaler 0.3 plays the
		// default at 0.7 and the custom clip at 0.3, both panned to the stepping foot.
		float pan = ((isLeftFootstep) ? -footstepPanAmount : footstepPanAmount);
		if (volumeScale > 0) {
			SoundKit.instance.playSound(audioClip, volumeScale, 1 + Random.Range(-footstepPitchVariety, footstepPitchVariety), pan);
			lastFootstepClip = audioClip;
		}
		
		if (customFootstepScaler > 0) {
			AudioClip customAudioClip = PickFootstepClip(isLeftFootstep, leftCustomFootstepSounds, rightCustomFootstepSounds, lastCustomFootstepClip);

			SoundKit.instance.playSound(customAudioClip, customFootstepScaler, 1 + Random.Range(-footstepPitchVariety, footstepPitchVariety), pan);
			lastCustomFootstepClip = customAudioClip;
		}
		
		// A real step ends the standing pose, letting the standing prints fade normally.
		standLeftFootstep = null;
		standRightFootstep = null;

		footstepCount++;

		if (OnFootstep != null) {
			OnFootstep(isSneaking);
		}

		AnalyticsTracker.OnFootstep(isSneaking);
    }

	/// <summary>
	/// Makes up to ten random draws to avoid repeating lastClip, so a single-clip list still
	/// returns its one clip; the list in use must not be empty.
	/// </summary>
	AudioClip PickFootstepClip(bool isLeftFootstep, List<AudioClip> leftSteps, List<AudioClip> rightSteps, AudioClip lastClip) {
		List<AudioClip> currentFootstepList = isLeftFootstep ? leftSteps : rightSteps;

		// In water one shared list replaces both feet's lists.
		if (isInWater) {
			currentFootstepList = waterFootstepSounds;
		}

		AudioClip clip = null;
		for (var i = 0; i < 10; i++) {
			clip = currentFootstepList[Random.Range(0, currentFootstepList.Count)];
			if (clip != lastClip) {
				break;
			}
		}

		// Sneak steps on dry ground stay silent because no clip is returned.
		if (isSneaking && !isInWater) {
			return null;
		}
		return clip;
	}

	/// <summary>
	/// Dims prints within 4 units of pos by lowering their alpha cap: at 2 units or closer the cap
	/// is 0.15, and at 3 units it is 0.2.
	/// </summary>
	public void ClearNearbyFootprints(Vector3 pos) {
		foreach (FootprintController footstep in footsteps) {
			float dist = Vector2.Distance(footstep.transform.position, pos);
			if (dist < 4) {
				float cap = Mathf.Max((dist - 2f), 0) / 4f;
				footstep.alphaCap = 0.15f + cap * (0.35f - 0.15f);
			}
		}
	}

	/// <summary>
	/// Shortens the lifetime of prints near pos, with the strongest effect inside innerClearDist;
	/// death prints are left untouched.
	/// </summary>
	public void EnemyClearFootprints(Vector3 pos, float clearDist, float innerClearDist) {
		foreach (FootprintController footstep in footsteps) {
			if (footstep.color == gameController.renderOptions.deathColor) {
				continue;
			}
			// could be a little cheaper
			float dist = Vector2.Distance(footstep.transform.position, pos);
			if (dist < clearDist) {
				// With inner 2 and outer 10, a print at 6 units gets ratio 0.5, so its lifetime is
				// capped at half its maxLifetime.
				float ratio = Mathf.InverseLerp(innerClearDist, clearDist, dist); // 1 is farthest

				float newLifetime = Mathf.Min(footstep.lifetime, footstep.maxLifetime * ratio);
				// The lifetime moves toward the cap by enemyFootprintClearSpeed per second instead
				// of dropping at once, and it never increases.
				footstep.lifetime = Mathf.MoveTowards(footstep.lifetime, newLifetime, Time.deltaTime * enemyFootprintClearSpeed);
				footstep.shadowLifetime = 0;
			}
		}
	}

	/// <summary>
	/// Convenience overload that plants a white print.
	/// </summary>
	private FootprintController PlantFootstep(bool isLeftFootstep, bool isSneakFootstep, float offsetScaler = 1) {
		return PlantFootstep(isLeftFootstep, isSneakFootstep, offsetScaler, Color.white);
	}

	// This is some gross shit
	// Plants a footstep based on which foot should be made
	//offsetScaler determines a variable offset for a standing footstep
	private FootprintController PlantFootstep(bool isLeftFootstep, bool isSneakFootstep, float offsetScaler, Color color) {
		float leftOffsetAmount = footstepOffsetAmount * offsetScaler;

		// Unit vector 90 degrees counterclockwise from the heading, scaled by the offset; left
		// prints sit on that side and right prints on the opposite side.
		Vector3 sideOffset = new Vector3(Mathf.Cos(angle + (Mathf.PI / 2)) * leftOffsetAmount, Mathf.Sin(angle + (Mathf.PI / 2)) * leftOffsetAmount);

		Vector3 pos = transform.position + (isLeftFootstep ? sideOffset : -sideOffset);

		FootprintController footstep = gameController.level.footprintPool.GetObject<FootprintController>();
		footstep.Init(gameController.level, footsteps, pos, angle, (isLeftFootstep ? FootprintController.FootprintType.Left : FootprintController.FootprintType.Right), color);

		// Sneak prints get a lower alpha cap, and an immediate Update applies it before the print
		// is first drawn.
		if (isSneakFootstep) {
			footstep.alphaCap = 0.3f;
			footstep.Update();
		}

		footsteps.Add(footstep);

		return footstep;
	}

	/// Different types of sounds!
	[ContextMenu ("Make Test Sound")]
	void TestMakeSound() {
		// Editor menu test that emits a one-wave sound at the player's position.
		gameController.level.MakeSound(transform.position, 1, 10, Color.white, 10, SoundType.FOOTSTEP);
	}

	/// Death
	[ContextMenu ("Die")]
	public void Die(DeathType type, GameObject killerObject) {
		// The isDead guard makes every later call a no-op, including from traps hit again or
		// repeated crush contacts.
		if (isDead) {
			return;
		}

		isDead = true;

		// Hiding pause prevents pausing while the death sequence runs.
		gameController.pauseButton.SetActive(false);

		StartCoroutine(DieSequence(type, killerObject));
	}

	System.Collections.IEnumerator DieSequence(DeathType type, GameObject killerObject) {
		AnalyticsTracker.OnDeath(type, transform.position);
		// The death print takes the next foot in sequence and a lifetime of 100 so it stays
		// visible through the sequence.
		FootprintController footstep = PlantFootstep(footstepCount % 2 == 0, false, 1 , gameController.renderOptions.deathColor);
		footstep.lifetime = 100;

		float loseDelay = 0f;

		// A crush has no delays, so loseDelay stays 0 and the level is lost in this same frame.
		if (type == DeathType.Crushed) {
			// kill immediately

			SoundKit.instance.playSound(crushedSound);
			SoundKit.instance.playSound(crushDeathSound);

			gameController.cameraShaker.Shake(1f, 1.5f);
		} else if (type == DeathType.Trap) {
			// get caught on a trap, die following the properly delayed sequence

			SoundKit.instance.playSound(trapSound);
			gameController.level.MakeSound(transform.position, 30, 1f, gameController.renderOptions.trapColor, 4, SoundType.DEATH);

			gameController.cameraShaker.Shake(trapDeathShakeMagnitude, trapDeathShakeFalloff);
			// The trap killer object must carry a Trap component, whose rectangle centre sets the
			// direction.
			Trap trap = killerObject.GetComponent<Trap>();
			// The launch points toward the trap centre and is applied by FixedUpdate as an
			// impulse.
			Vector2 direction = (trap.rect.center - (Vector2)transform.position).normalized;
			deathLaunchForce = direction * trapDeathLaunchForce;

			// The camera shakes during this wait before the scream plays.
			yield return new WaitForSeconds(trapDeathScreamDelay);

			SoundKit.instance.playSound(trapDeathSound);

			loseDelay = 1f;
		} else if (type == DeathType.Monster) {
			// get caught on a monster, die following the other delayed sequence

			gameController.cameraShaker.Shake(monsterDeathShakeMagnitude, monsterDeathShakeFalloff);

			// Launches toward the killing object, using its transform position.
			Vector2 direction = (Vector2)(killerObject.transform.position - transform.position).normalized;
			deathLaunchForce = direction * monsterDeathLaunchForce;

			yield return new WaitForSeconds(monsterDeathScreamDelay);

			SoundKit.instance.playSound(monsterDeathSound);
			
			loseDelay = 1f;
		}

		// All death types end with one large 200-wave death sound at the player's final position.
		gameController.level.MakeSound(transform.position, 200, 5f, gameController.renderOptions.deathColor, 4, SoundType.DEATH);

		yield return new WaitForSeconds(loseDelay);

		gameController.LoseLevel();
	}

    /// must be one or more, nearly all the time it should be exactly one
	void OnCollisionStay2D(Collision2D c) {
		// add contact point
		foreach (ContactPoint2D cp in c.contacts) {
            // Only the first contact normal of each body is added, so each touching body
            // contributes one unit normal per step.
            avgContactVector += cp.normal;
            numContacts++;
            break; // only take the first one because sometimes unity will give two but if we take both it just give us the zero vector
		}

		// Bodies tagged Mover are remembered as possible crushers for this step.
		if (c.gameObject.CompareTag("Mover")) {
			movingColliders.Add(c.gameObject);
		}


		if (numContacts >= 2) {
			// Normals from opposite sides cancel: (1,0) and (-1,0) average to 0, which is below
			// crushTolerance and means a crush, while (1,0) and (0,1) average to a length of about
			// 0.71 and are safe.
			if ((avgContactVector / (float)numContacts).magnitude < crushTolerance) {
				// is trapped between moving objects
				if (movingColliders.Count > 0) {
					// A crush requires at least one Mover among the contacts; the movers involved
					// are then stopped so they do not keep pushing the body.
					gameController.player.Die(DeathType.Crushed, movingColliders[0]);
					foreach (GameObject obj in movingColliders) {
						ObjectMover mover = obj.GetComponent<ObjectMover>();
						if (mover != null) {
							mover.enabled = false;
						}
					}
				}
			}
		}
	}

	/// Rock stuff
	public void ThrowRock(Vector2 direction) {
		if (isDead) return;

        // No rock is spent or spawned once the count reaches zero.
        if (rockCount <= 0) return;

		rockCount--;

		GameObject rockObj = Instantiate(rockPrefab, transform.position, Quaternion.identity) as GameObject;
		rockObj.SetActive (true);
		Rock r = rockObj.GetComponent<Rock>();
        // The rock starts at the player's position moving at speed 10 along the throw direction.
        r.Init(transform.position, direction.normalized * 10.0f);
        rocks.Add(r);

		SoundKit.instance.playSound(throwSound);

		AnalyticsTracker.OnThrowRock(transform.position, direction);
	}

	public void PickupRocks(int howMany) {
		rockCount += howMany;

		SoundKit.instance.playSound(pickupSound);

		string rockPickupText = "pickup_rocks".Localize();
        // Clearing the tutorial text first makes the pickup message replace anything currently
        // shown.
        gameController.tutorialTextMesh.SetTutorialText(string.Empty, true);
        gameController.tutorialTextMesh.SetTutorialText(rockPickupText, false, 3);
	}

	/// Water
	void CheckWaterCollisions(Vector2 currentPosition) {
		// Water state is recomputed from scratch each frame and compared with the previous frame's
		// state to pick a transition.
		bool wasInWater = isInWater;
		isInWater = false;

		// in water?
		foreach (DeepWater water in gameController.level.deepWaters) {			
			if (water.rect.Contains(currentPosition) && water.IsActive) {
				isInWater = true;
				break;
			}
		}

		// Exactly one handler runs per frame: exit, enter, or staying in water.
		if (wasInWater && !isInWater) {
			OnExitWater();
		} else if (!wasInWater && isInWater) {
			OnEnterWater();
		} else if (isInWater) {
			OnInWater();
		}
	}

	void OnEnterWater() {
		SoundKit.instance.playSound(waterEnterSound);

		// Scaling from the stored originals keeps the effect fixed: with defaults, a walk speed of
		// 200 becomes 100 and a step interval of 10 becomes 15.
		walkSpeed = originalWalkSpeed * waterMovementPenalty;
		sneakSpeed = originalSneakSpeed * waterMovementPenalty;
		distanceBetweenFootsteps = originalDistanceBetweenFootsteps * waterFootstepDistanceScaler;
		distanceBetweenSneakFootsteps = originalDistanceBetweenSneakFootsteps * waterFootstepDistanceScaler;

		gameController.level.MakeSound(transform.position, waterEnterNumWaves, waterEnterLifetime, gameController.renderOptions.normalLineColor, 4, SoundType.WATER);
	}

	void OnExitWater() {
		SoundKit.instance.playSound(waterExitSound);

		// Restores the inspector values captured in Awake.
		walkSpeed = originalWalkSpeed;
		sneakSpeed = originalSneakSpeed;
		distanceBetweenFootsteps = originalDistanceBetweenFootsteps;
		distanceBetweenSneakFootsteps = originalDistanceBetweenSneakFootsteps;

		gameController.level.MakeSound(transform.position, waterExitNumWaves, waterExitLifetime, gameController.renderOptions.normalLineColor, 4, SoundType.WATER);
	}

	void OnInWater() {
	}
}
