/*
 * An enemy that hunts by sound. Each frame Update scans the level's active sound waves: a wave
 * inside its hearing radius can retarget it, and a wave that can reveal enemies is recolored as an
 * enemy wave. FixedUpdate accelerates it toward targetPosition. While it is away from that point
 * it stays engaged: its collider radius grows from idle to engaged, it emits periodic sound bursts
 * and it erases the player's footprints. Touching the player locks the target, calls engaged
 * enemies as reinforcements and runs a coroutine that kills the player and sprays death waves.
 * level is assigned from outside and must be set before the first Update.
 */
using UnityEngine;
using System;
using System.Collections;

public class Enemy : MonoBehaviour, ISwitchable
{
    [HideInInspector] public LevelBuilder level;

    /// <summary>
    /// Point the enemy moves toward. Reaching it exactly ends engagement unless alwaysOn is set.
    /// </summary>
    private Vector3 targetPosition;
    /// <summary>
    /// Start time of the newest alerting wave already followed; waves that started at or before it
    /// don't retarget.
    /// </summary>
    [HideInInspector] public float lastSoundTime;
    /// <summary>
    /// Seconds accumulated since the last burst; it is reset to zero once it passes burstFrequency.
    /// </summary>
    private float footstepCounter;
    public bool isEngaged;
    /// <summary>
    /// Square of the current collider radius, kept in step by UpdateRadius so hearing checks
    /// compare squared distances.
    /// </summary>
    private float radiusSqr;
    public bool ignoreSounds;
    public bool alwaysOn;
    private float currentSpeed;
    /// <summary>
    /// Once set, SetTargetPosition ignores every new target; nothing in this class clears it.
    /// </summary>
    private bool isKillingPlayer;

    public float enemyEatSoundDelay;
    public AudioClip enemyEatSound;
    /// <summary>
    /// Holds the Time.time value at which engagement began, used as the start of radius growth.
    /// </summary>
    float timeSinceEngage;

    public float engagedRadius = 8f;
    public float idleRadius = 4f;
    public float topSpeed = 0.3f;
    public float acceleration = 0.1f;
    public float deceleration = 0.01f;
    public float enemyEatVolume = 1f;
    public float radiusGrowTime = 2f;
    public float randomTargetOffset = 1f;

    CircleCollider2D circleCollider;

    public bool isBigEnemy;
    public AudioClip bigEnemyAudioClip;
    public SoundKit.SKSound bigEnemySound;
    public float bigEnemySoundPitch = 0.85f;

    bool _isActive = true;

    Transform _xform;

    /// <summary>
    /// Switching also toggles the component and its collider. A big enemy restarts from zero speed
    /// on activation, and its loop fades in over 2 s or out over 0.5 s.
    /// </summary>
    public bool IsActive
    {
        get { return _isActive; }
        set
        {
            _isActive = value;
            enabled = value;
            collider2D.enabled = value;

            if (value && isBigEnemy)
            {
                currentSpeed = 0f;
            }

            if (isBigEnemy)
            {
                if (value)
                {
                    bigEnemySound.fadeIn(2f, GoEaseType.Linear);
                }
                else
                {
                    bigEnemySound.fadeOut(0.5f, false);
                }
            }
        }
    }

    // Enemy stats
    public float startOffsetMin;
    public float startOffsetMax;
    /// <summary>
    /// Burst settings passed to MakeSound while engaged; numWaves is a float so tweens can drive
    /// it, and it is truncated to an int when used.
    /// </summary>
    public float waveLifetime = 0.3f;
    public float numWaves = 5f;
    public int maxWaveBounces = 1;
    [Tooltip("Interval between bursts")]
    public float burstFrequency = 0.2f;

    // Pulse animation parameters
    public float pulseLifetimeScaler = 1.5f;
    public float pulseWaveScaler = 1.3f;
    public float pulseDuration = 2f;
    public float pulseOffsetMinScaler = 2f;
    public float pulseOffsetMaxScaler = 2f;

    /// <summary>
    /// Settings for the death spray emitted by KillPlayerSequence.
    /// </summary>
    public AnimationCurve splatterWidthCurve;
    public AnimationCurve splatterDistCurve;
    public float splatterRandomSpread = 20;
    public int splatterNumWaves = 8;
    public float splatterLifetime = 0.3f;
    public float splatterDelay = 0.5f;
    public float splatterWidth = 30f;
    public float splatterTime = 2f;
    public float splatterStartDist = 10f;
    public float splatterEndDist = 35f;

    // Awake
    void Awake()
    {
        _xform = transform;
        // UpdateRadius needs this to be a CircleCollider2D; the as-cast yields null for any other
        // collider type.
        circleCollider = collider2D as CircleCollider2D;

        targetPosition = transform.position;
        // Starting at the idle radius gives radiusSqr a valid value before the first hearing
        // check.
        UpdateRadius(idleRadius);

        if (isBigEnemy)
        {
            // Big enemies start their looped sound at zero volume; IsActive fades it in.
            bigEnemySound = SoundKit.instance.playSoundLooped(bigEnemyAudioClip);
            bigEnemySound.Pitch = bigEnemySoundPitch;
            bigEnemySound.Volume = 0f;
        }
    }

    void OnDestroy()
    {
        // Guarded so teardown skips stopping when the sound or its audio source is gone.
        if (bigEnemySound != null && bigEnemySound.audioSource != null)
        {
            bigEnemySound.stop();
        }
    }

    // Property getters/setters for tween animations
    public float StartOffsetMin
    {
        get { return startOffsetMin; }
        set { startOffsetMin = value; }
    }

    public float StartOffsetMax
    {
        get { return startOffsetMax; }
        set { startOffsetMax = value; }
    }

    public float WaveLifetime
    {
        get { return waveLifetime; }
        set { waveLifetime = value; }
    }

    public float NumWaves
    {
        get { return numWaves; }
        set { numWaves = value; }
    }

    // Called by LevelBuilder
    public void CheckSoundCollision(SoundWave sw)
    {
        if (!_isActive)
        {
            return;
        }

        float engagedRadiusSqr = engagedRadius * engagedRadius;
        float curRadiusSqr = radiusSqr;
        float comparisonEngagedRadiusSqr = sw.shouldAlertEnemy ? engagedRadiusSqr : curRadiusSqr;
        Vector3 pos = _xform.position;

        if (Vector2.SqrMagnitude(sw.currentPosition - pos) < comparisonEngagedRadiusSqr)
        {
            OnSoundWaveCollision(sw);
        }
    }

    /// <summary>
    /// Drops numWaves to 0 and tweens it back to its previous value, so bursts start with no waves
    /// (truncation) and build up.
    /// </summary>
    public void WakeUpAnim(float duration = 2f)
    {
        float endWaveCount = numWaves;
        numWaves = 0;
        Go.to(this, duration, new GoTweenConfig().floatProp("NumWaves", endWaveCount));
    }

    /// <summary>
    /// Zeroing both radii stops the enemy hearing anything, even while engaged, and the tween
    /// shrinks bursts to zero waves.
    /// </summary>
    public void FadeOutAnim(float duration = 4f)
    {
        engagedRadius = 0f;
        idleRadius = 0f;
        UpdateRadius(0);
        Go.to(this, duration, new GoTweenConfig().floatProp("NumWaves", 0f));
    }

    /// <summary>
    /// Scales the burst settings up at once, then tweens each back to its value at call time over
    /// pulseDuration. Example: numWaves 5 × 1.3 = 6.5, easing back to 5. A second call during a
    /// pulse takes the partly scaled values as its end values.
    /// </summary>
    public void PulseAnim()
    {
        // Set the end values
        float endStartOffsetMin = startOffsetMin;
        float endStartOffsetMax = startOffsetMax;
        float endWaveLifetime = waveLifetime;
        float endNumWaves = numWaves;

        StartOffsetMin *= pulseOffsetMinScaler;
        StartOffsetMax *= pulseOffsetMaxScaler;
        waveLifetime *= pulseLifetimeScaler;
        numWaves *= pulseWaveScaler;

        // Start the tweens
        Go.to(this, pulseDuration, new GoTweenConfig().floatProp("StartOffsetMin", endStartOffsetMin));
        Go.to(this, pulseDuration, new GoTweenConfig().floatProp("StartOffsetMax", endStartOffsetMax));
        Go.to(this, pulseDuration, new GoTweenConfig().floatProp("WaveLifetime", endWaveLifetime));
        Go.to(this, pulseDuration, new GoTweenConfig().floatProp("NumWaves", endNumWaves).setEaseType(GoEaseType.ExpoIn));
    }

    /// <summary>
    /// Editor context-menu entry that runs PulseAnim one second later through Invoke by method
    /// name.
    /// </summary>
    [ContextMenu("Pulse")]
    void PulseTest()
    {
        Invoke("PulseAnimTest", 1f);
    }

    void PulseAnimTest()
    {
        PulseAnim();
    }

    // Called every frame
    void Update()
    {
        Vector3 pos = _xform.position;
        // Despite its name this is the vector to targetPosition, not to the player.
        Vector3 vecToPlayer = targetPosition - pos;

        float engagedRadiusSqr = engagedRadius*engagedRadius;
        float curRadiusSqr = radiusSqr;
        float comparisonEngagedRadiusSqr;

        // Check the player's sound waves
        for (int i = 0; i < level.activeSoundWaves.Count; i++)
        {
            SoundWave sw = level.activeSoundWaves[i];
            comparisonEngagedRadiusSqr = sw.shouldAlertEnemy ? engagedRadiusSqr : curRadiusSqr;
            if (Vector2.SqrMagnitude(sw.currentPosition - pos) < comparisonEngagedRadiusSqr)
            {
                OnSoundWaveCollision(sw);
            }
        }

        // Deactivate if we reached our goal
        if (vecToPlayer == Vector3.zero && !alwaysOn)
        {
            if (!level.gameController.player.isDead)
            {
                // The radius shrinks back to idle only on the engaged-to-idle transition.
                if (isEngaged)
                {
                    UpdateRadius(idleRadius);
                }

                isEngaged = false;
            }
        }
        else
        {
            if (!isEngaged)
            {
                // Recorded only on the idle-to-engaged transition, so radius growth starts from
                // then.
                timeSinceEngage = Time.time;
            }

            isEngaged = true;
            
        }

        if (isEngaged)
        {
            // Radius grows linearly over radiusGrowTime. Example: idle 4, engaged 8, grow time 2
            // s, 1 s in → 4 + 4 × 0.5 = 6.
            if (Time.time - timeSinceEngage < radiusGrowTime)
            {
                float engageScale = (Time.time-timeSinceEngage)/radiusGrowTime;
                UpdateRadius(idleRadius + (engagedRadius-idleRadius)*engageScale);
            }

            // Periodically lay out noisy footsteps if actively engaged
            footstepCounter += Time.deltaTime;
            if (footstepCounter > burstFrequency)
            {
                // Resetting to zero discards the overshoot past burstFrequency.
                footstepCounter = 0f;
                level.MakeSound(_xform.position, (int)numWaves, waveLifetime, level.renderOptions.enemyColor, maxWaveBounces, SoundType.ENEMY, startOffsetMin, startOffsetMax);
            }

            // Erase footprints near enemy
            level.gameController.player.EnemyClearFootprints(_xform.position, engagedRadius*0.9f, engagedRadius*0.7f);
        }
    }

    // Update the radius on the trigger volume component
    public void UpdateRadius(float newRadius)
    {
        // radiusSqr and the collider radius are always set together here.
        radiusSqr = newRadius*newRadius;
        circleCollider.radius = newRadius;
    }

    // Called once per physics step
    void FixedUpdate()
    {
        Vector3 pos = _xform.position;
        Vector3 vecToTarget = targetPosition - pos;

        // Not moving
        if (vecToTarget == Vector3.zero)
        {
            // At the target the enemy only slows down, by deceleration per second.
            currentSpeed = Mathf.MoveTowards(currentSpeed, 0f, deceleration * Time.fixedDeltaTime);
            return;
        }

        // Accelerate to desired speed
        currentSpeed = Mathf.MoveTowards(currentSpeed, topSpeed, acceleration*Time.fixedDeltaTime);

        float angleToTarget = Mathf.Atan2(vecToTarget.y, vecToTarget.x);
        float distToTarget = vecToTarget.magnitude;
        // currentSpeed / (1 / dt) × 50 equals currentSpeed × dt × 50, so speed reads as units per
        // step at 50 steps per second. Example: 0.3 at dt 0.02 → 0.3 per step. The move is clamped
        // to the remaining distance.
        float distToMove = Mathf.Min(currentSpeed/(1f/Time.fixedDeltaTime)*50f, distToTarget);

        _xform.Translate(Mathf.Cos(angleToTarget)*distToMove, Mathf.Sin(angleToTarget)*distToMove, 0f);
    }

    private void OnSoundWaveCollision(SoundWave sw)
    {
        // Update the target position
        if (sw.shouldAlertEnemy && sw.startTime > lastSoundTime && !ignoreSounds)
        {
            lastSoundTime = sw.startTime;
            SetTargetPosition(sw.originalPosition);
        }

        // Reveal the enemy
        if (sw.canRevealEnemies)
        {
            if (sw.Type != SoundType.SNEAK)
            {
                sw.lifetime = 0.2f;
            }
            sw.lineWidth = sw.originalLineWidth;
            sw.Type = SoundType.ENEMY;
            sw.soundArea = 0;
            sw.UpdateAreaColor();
            sw.scaleColor = true;
            sw.ChangeLineColor(level.gameController.renderOptions.enemyColor);
        }
    }

    public void SetTargetPosition(Vector3 position, bool random = true)
    {
        // Once the enemy is killing the player, every new target is ignored.
        if (isKillingPlayer)
        {
            return;
        }
        // Add a little noise
        if (random)
        {
            position += (Vector3) GetRandomOffset(position, randomTargetOffset);
        }
        targetPosition = position;
    }

    // Picks a random offset that doesn't cross any walls
    public Vector2 GetRandomOffset(Vector3 fromPosition, float amount)
    {
        Vector2 randomOffset = new Vector3(UnityEngine.Random.Range(-amount, amount), UnityEngine.Random.Range(-amount, amount));
        bool hit = Physics2D.Raycast(fromPosition, randomOffset.normalized, randomOffset.magnitude, 1 << Layers.Default_int).collider != null;
        if (hit)
        {
            randomOffset = Vector2.zero;
        }

        return randomOffset;

    }

    /// <summary>
    /// If the segment hits the Default layer, the result is the hit point pulled back 1 unit toward
    /// fromPosition; otherwise it is toPosition.
    /// </summary>
    public Vector2 GetProjectedPoint(Vector3 fromPosition, Vector3 toPosition)
    {
        Vector2 offset = toPosition - fromPosition;
        RaycastHit2D hit = Physics2D.Raycast(fromPosition, offset, offset.magnitude, 1 << Layers.Default_int);
        if (hit.collider != null)
        {
            return hit.point + offset.normalized*-1f;
        }
        else
        {
            return toPosition;
        }
    }

    public void PlayerDeathReinforcement(Vector3 pos)
    {
        // Only the first call counts: the target is set and then locked.
        if (!isKillingPlayer)
        {
            SetTargetPosition(pos);
            isKillingPlayer = true;
        }
    }

    // Check if we collided with the player. When this happens they were detected, and so should be on alert for a bit
    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Reacts only to the Player tag, only once, and only while the player is alive; only
        // enemies that are already engaged get reinforcement calls.
        if (collider.CompareTag("Player"))
        {
            if (!isKillingPlayer && !level.gameController.player.isDead)
            {
                Vector3 playerPos = level.gameController.player.transform.position;
                if (!isEngaged)
                {
                    isEngaged = true;
                }

                SetTargetPosition(playerPos);
                isKillingPlayer = true;

                // Alert other nearby enemies
                foreach (Enemy enemy in level.enemies)
                {
                    if (enemy.isEngaged && enemy != this)
                    {
                        enemy.PlayerDeathReinforcement(playerPos);
                    }
                }

                StartCoroutine(KillPlayerSequence());
            }
        }
    }

    // Player death stuff
    IEnumerator KillPlayerSequence()
    {
        // direction points from the enemy to the player, and otherDirection is it rotated by −90°
        // for sideways spread.
        Vector3 direction = (level.gameController.player.transform.position-_xform.position).normalized;
        Vector3 otherDirection = new Vector3(direction.y, -direction.x, direction.z);

        // Set the enemy target position to the midpoint; SetTargetPosition ignores it while killing
        targetPosition = (level.gameController.player.transform.position+_xform.position)*0.5f;

        level.gameController.player.Die(PlayerController.DeathType.Monster, gameObject);

        yield return new WaitForSeconds(enemyEatSoundDelay);
        SoundKit.instance.playSound(enemyEatSound, enemyEatVolume);

        // Enter splatter loop
        yield return new WaitForSeconds(splatterDelay);

        float startTime = Time.time;

        // Runs for splatterTime seconds of Time.time. Frames with timeScale at or below zero spawn
        // nothing.
        while ((Time.time - startTime) < splatterTime)
        {
            if (Time.timeScale <= 0)
            {
                yield return 0;
                continue;
            }

            // Normalized 0–1 progress through the spray, used to sample both curves.
            float time = (Time.time - startTime) / splatterTime;

            float splatterDist = Mathf.Lerp(splatterStartDist, splatterEndDist, splatterDistCurve.Evaluate(time));
            Vector3 offsetPos = direction * splatterDist;

            // Distribute some footstep lines to the sides
            float coneWidth = splatterWidthCurve.Evaluate(time) * splatterWidth;
            offsetPos += UnityEngine.Random.Range(-coneWidth, coneWidth) * otherDirection;

            // Randomize the offset position
            offsetPos.x += UnityEngine.Random.Range(-splatterRandomSpread, splatterRandomSpread);
            offsetPos.y += UnityEngine.Random.Range(-splatterRandomSpread, splatterRandomSpread);

            // Projected from the midpoint target so each spray point stops 1 unit short of any
            // Default-layer collider in the way.
            offsetPos = GetProjectedPoint(targetPosition, targetPosition + offsetPos);

            // Each frame emits one death sound with splatterNumWaves waves and 4 bounces.
            level.MakeSound(offsetPos, splatterNumWaves, splatterLifetime, level.renderOptions.deathColor, 4, SoundType.DEATH);
            yield return 0;
        }
    }
}
