/*
 * Lays down footsteps for a moving object. Update counts down distance travelled and calls
 * MakeFootstep each time distPerFootstep is used up. MakeFootstep dims nearby footprints and
 * offsets the step sideways. It then emits a level sound, smaller and tinted when sneaking, plays
 * a panned clip and counts the step. Init copies footstep settings and clip lists from the player
 * and must run before Update so lastPosition and the countdown start from the current position.
 * Die shakes the camera, plays death audio and sends a large burst of death waves.
 */
using UnityEngine;
using System.Collections.Generic;

public class FootstepGenerator : MonoBehaviour, ISwitchable 
{
    public LevelBuilder level;
    public GameController gameController;

    /// <summary>
    /// Position at the previous Update; each frame's travelled distance is measured from it.
    /// </summary>
    private Vector2 lastPosition;
    private bool _isActive = true;

    public bool isSneaking;

    /// <summary>
    /// Its parity alternates feet: even counts are left steps.
    /// </summary>
    public int footstepCount;

    public List<AudioClip> leftFootstepSounds;
    public List<AudioClip> rightFootstepSounds;
    public List<FootprintController> footsteps = new List<FootprintController>(100);

    public float footstepOffsetAmount = 0.5f;
    public float footstepPanAmount = 0.3f;
    public float footstepPitchVariety = 0f;
    public int wavesPerFootstep = 20;
    public float footstepWaveLifetime = 0.5f;
    public float sneakFootstepLifetimeScaler = 0.15f;
    public float sneakFootstepWaveScaler = 0.5f;

    public AudioRange audioRange;

    /// <summary>
    /// Remaining distance before the next step; it stays at 100 until Init sets it to
    /// distPerFootstep.
    /// </summary>
    public float distUntilNextFootstep = 100f;
    public float distPerFootstep = 1f;

    public bool backingUp;

    public bool IsActive
    {
        get { return _isActive; }
        set { _isActive = value; }
    }

    /// <summary>
    /// Last clip played, which PickFootstepClip tries to avoid repeating.
    /// </summary>
    private AudioClip lastFootstepClip;

    public AudioClip deathSound;

    // Awake
    void Awake()
    {
    }

    // Called by GameController
    public void Init()
    {
        lastPosition = transform.position;

        distUntilNextFootstep = distPerFootstep;

        PlayerController player = gameController.player;
        wavesPerFootstep = player.wavesPerFootstep;

        footstepWaveLifetime = player.footstepWaveLifetime;
        sneakFootstepLifetimeScaler = player.sneakFootstepLifetimeScaler;
        sneakFootstepWaveScaler = player.sneakFootstepWaveScaler;
        footstepOffsetAmount = player.footstepOffsetAmount;
        footstepPanAmount = player.footstepPanAmount;
        footstepPitchVariety = player.footstepPitchVariety;
        // The lists are assigned by reference, so they are shared with the player rather than
        // copied.
        leftFootstepSounds = player.leftFootstepSounds;
        rightFootstepSounds = player.rightFootstepSounds;
    }

    // Called every frame
    public void Update()
    {
        Vector2 pos = transform.position;
        Vector2 posDelta = pos - lastPosition;
        // Example: distPerFootstep 1, moving 0.4 per frame → 0.6, 0.2, −0.2, so a step lands on
        // the third frame. The reset to distPerFootstep drops the 0.2 overshoot.
        distUntilNextFootstep -= posDelta.magnitude;
        if (distUntilNextFootstep < 0f)
        {
            // The step faces the direction of this frame's movement.
            float angle = Mathf.Atan2(posDelta.y, posDelta.x);

            MakeFootstep(pos, angle);
            distUntilNextFootstep = distPerFootstep;
        }
        lastPosition = pos;
    }

    // Make a footstep at the position and angle provided
    public void MakeFootstep(Vector3 position, float angle)
    {
        bool isLeftFootstep = footstepCount%2==0;

        ClearNearbyFootprints(position);
        Color color = Color.white;
        Vector3 footPosition = PlantFootstep(position, angle, isLeftFootstep, isSneaking, 1f, color);

        // Only emit a sound wave for a few footsteps
        float waveCountScaler = 1f;
        float waveLifetimeScaler = 1f;
        SoundType soundType = SoundType.FOOTSTEP;

        Color lineColor = gameController.renderOptions.normalLineColor;
        Vector2 forward = Vector2.zero;
        // Sneaking scales wave count and lifetime and changes the type and color; forward is zero
        // either way.
        if (isSneaking)
        {
            waveLifetimeScaler = sneakFootstepLifetimeScaler;
            waveCountScaler = sneakFootstepWaveScaler;
            soundType = SoundType.SNEAK;
            lineColor = gameController.renderOptions.sneakColor;
            forward = Vector2.zero;
        }

        // Example: 20 waves × 0.5 sneak scaler → 10 waves, truncated to an int.
        gameController.level.MakeSound(footPosition, (int)(wavesPerFootstep*waveCountScaler), footstepWaveLifetime*waveLifetimeScaler, lineColor, forward, soundType);

        // Play a sound
        AudioClip footstepClip = PickFootstepClip(isLeftFootstep);

        // This object's offset from the player gives pan from x and volume from distance; for the
        // player's own generator the offset is zero.
        Vector2 soundOffset = (Vector2)transform.position - (Vector2) gameController.player.transform.position;
        float pan = audioRange.GetPan(soundOffset.x);
        float volume = audioRange.GetVolume(soundOffset.magnitude);

        SoundKit.instance.playSound(footstepClip, volume, 1f + UnityEngine.Random.Range(-footstepPitchVariety, footstepPitchVariety), pan);

        lastFootstepClip = footstepClip;
        footstepCount++;

        AnalyticsTracker.OnFootstep(isSneaking);
    }

    /// <summary>
    /// Makes up to 10 random picks from the side's list to avoid repeating the last clip, and keeps
    /// a repeat if every pick matches. The list must be non-empty. When sneaking it still picks,
    /// then returns null.
    /// </summary>
    private AudioClip PickFootstepClip(bool isLeftFootstep)
    {
        List<AudioClip> sounds = isLeftFootstep ? leftFootstepSounds : rightFootstepSounds;
        AudioClip result = null;

        for (int i = 0; i < 10; i++)
        {
            result = sounds[UnityEngine.Random.Range(0, sounds.Count)];
            if (result != lastFootstepClip)
            {
                break;
            }
        }

        if (isSneaking)
        {
            return null;
        }

        return result;
    }

    // Clear nearby footprints so we don't see horrible textures
    public void ClearNearbyFootprints(Vector3 pos)
    {
        const float clearRadius = 2f;
        const float blendDist = 2f;

        foreach (FootprintController footstep in footsteps)
        {
            float dist = Vector2.Distance(footstep.transform.position, pos);
            if (dist < (clearRadius + blendDist))
            {
                float val = Mathf.Max(dist - clearRadius, 0f) / (clearRadius + blendDist);
                footstep.alphaCap = 0.15f + (val * 0.2f);
            }
        }
    }

    // Play a footstep animation
    public Vector3 PlantFootstep(Vector3 pos, float angle, bool isLeftFootstep, bool isSneakFootstep, float offsetScaler = 1f)
    {
        return PlantFootstep(pos, angle, isLeftFootstep, isSneakFootstep, offsetScaler, Color.white);
    }

    public Vector3 PlantFootstep(Vector3 pos, float angle, bool isLeftFootstep, bool isSneakFootstep, float offsetScaler, Color color)
    {
        // Shifts the step perpendicular to its heading, positive for the left foot and negative
        // for the right. Example: angle 0, offset 0.5 → left (0, 0.5), right (0, −0.5). Backing up
        // turns the angle by π, which also swaps the sides.
        float offset = footstepOffsetAmount*offsetScaler;

        if (backingUp)
        {
            angle += Mathf.PI;
        }

        Vector3 offsetVector = new Vector3(Mathf.Cos(angle + Mathf.PI/2f)*offset, Mathf.Sin(angle + Mathf.PI/2f)*offset);
        pos += isLeftFootstep ? offsetVector : -offsetVector;

        return pos;
    }

    ///////////////////
    /// Death stuff ///
    ///////////////////
    public void Die()
    {
        gameController.cameraShaker.Shake(2f, 2f);

        SoundKit.instance.playSound(deathSound);
        SoundKit.instance.playSound(gameController.level.enemies[0].enemyEatSound);

        // Emit some death waves
        gameController.level.MakeSound(transform.position, 200, 5f, gameController.renderOptions.deathColor, 4, SoundType.DEATH);
    }
}
