/*
 * Moves a target transform through a list of waypoints with a kinematic Rigidbody2D, wrapping
 * around the list. Init must be called first: it sets the target, adds the rigidbody, starts the
 * first waypoint and starts a silent looped sound. Each FixedUpdate advances a 0–1 progress toward
 * the current waypoint; reaching it moves to the next index. Starting a waypoint can toggle a
 * named object. Each Update sets the loop's volume and pan from where a line from the player first
 * hits the mover.
 */
using UnityEngine;

public class ObjectMover : MonoBehaviour, ISwitchable {

  /// <summary>
  /// One-element buffer reused by the linecast, so only the first hit is read.
  /// </summary>
  private UnityEngine.RaycastHit2D[] raycastResults = new RaycastHit2D[1];
  public ObjectMoverWaypoint[] waypoints;
  public bool isDeadly;

  /// <summary>
  /// Set whenever a waypoint is reached; only SetWaypoint(Vector3, float) clears it.
  /// </summary>
  [HideInInspector] public bool hasReachedTarget;

  private LevelBuilder level;
  private GameObject _gameObject;
  private Transform _xform;
  private Transform _playerTransform;
  private Rigidbody2D _rigidbody;

  private Vector2 startPosition;
  private ObjectMoverWaypoint nextWaypoint;

  private float progress;
  private float distToNext;
  private AudioRange audioRange;
  private SoundKit.SKSound sound;
  private int originalLayer;
  private int currentWaypointIndex;

  /// <summary>
  /// True when the moved object is not this one, in which case this transform is moved along with
  /// it.
  /// </summary>
  private bool hasOwnObject;

  private bool _isActive = true;

  public bool IsActive
  {
    get { return _isActive; }
    set
    {
      _isActive = value;
      enabled = value;

      if (!value && sound != null)
      {
        sound.Volume = 0f;
      }
    }
  }

  void Awake()
  {
    _gameObject = gameObject;
    originalLayer = _gameObject.layer;
    _xform = transform;
    gameObject.tag = "Mover";
  }

  // Initialize with our known waypoints, or none at all
  public void Init(ObjectMoverWaypoint[] waypoints, LevelBuilder level, Transform targetTransform)
  {
    this.waypoints = waypoints;

    this.level = level;

    _xform = targetTransform;
    hasOwnObject = targetTransform != transform;
    // Kinematic with no gravity, so only MovePosition drives it.
    _rigidbody = targetTransform.gameObject.AddComponent<Rigidbody2D>();
    _rigidbody.isKinematic = true;
    _rigidbody.gravityScale = 0f;

    audioRange = level.options.movingObjectAudioRange;
    _playerTransform = level.gameController.player.transform;

    progress = 0f;
    currentWaypointIndex = 0;
    StartWaypoint();

    sound = SoundKit.instance.playSoundLooped(level.options.movingObjectSound);
    if (sound != null)
    {
      sound.Volume = 0f;
      // Starts the loop at a random point within the clip.
      sound.audioSource.time = UnityEngine.Random.value*level.options.movingObjectSound.length;
    }
  }

  void OnDestroy()
  {
    if (sound != null && sound.audioSource != null)
    {
      sound.setLoop(false);
      sound.stop();
    }
  }

  public void SetWaypoint(ObjectMoverWaypoint waypoint) {
    this.waypoints = new ObjectMoverWaypoint[] { waypoint };
    StartWaypoint();
  }

  public void SetWaypoint(Vector3 position, float speed = 10f) {
    ObjectMoverWaypoint wp = new ObjectMoverWaypoint();
    wp.position = position;
    wp.speed = speed;
    SetWaypoint(wp);
    hasReachedTarget = false;
  }

  void Update()
  {
    if (sound != null)
    {
      float volume = 0f;
      float pan = 0f;

      if (_isActive)
      {     

        // Puts this object alone on the SingleObject layer for the linecast from the player, then
        // restores its original layer.
        _gameObject.layer = Layers.SingleObject_int;
        Vector2 vecToPlayer = _playerTransform.position;

        if (Physics2D.LinecastNonAlloc(vecToPlayer, _xform.position, raycastResults, 1 << Layers.SingleObject_int) > 0)
        {
          Vector2 hitPos = raycastResults[0].point;
          // Pan comes from the hit point's x offset from the player, volume from its distance.
          float panPos = hitPos.x - vecToPlayer.x;
          float distToMover = Vector2.Distance(vecToPlayer, hitPos);

          volume = audioRange.GetVolume(distToMover);
          pan = audioRange.GetPan(panPos);
        }
        _gameObject.layer = originalLayer;
      }

      sound.Pan = pan;
      sound.Volume = volume;
    }
  }

  void FixedUpdate()
  {
    // With no waypoints there is nothing to move toward.
    if (nextWaypoint == null) {
      return;
    }
    // speed / distToNext turns units per second into progress per second. Example: speed 10 over 5
    // units → 2 per second, arriving in 0.5 s. A zero distance gives infinite progress, so the
    // waypoint counts as reached on that step.
    float distThisFrame = Time.fixedDeltaTime * (nextWaypoint.speed / distToNext);
    progress += distThisFrame;

    // Lerp clamps progress, so an overshoot lands exactly on the waypoint.
    Vector2 nextPos = Vector2.Lerp(startPosition, nextWaypoint.position, progress);
    _rigidbody.MovePosition(nextPos);

    //The objects parents are often not part of the rigidbody
    if (hasOwnObject)
    {
      transform.position = nextPos;
    }

    // The overshoot past 1 is dropped, since StartWaypoint resets progress and starts from the
    // current position.
    if (progress >= 1) {
      hasReachedTarget = true;
      currentWaypointIndex++;
      StartWaypoint();
    }
  }

  // Start tracking to the next waypoint
  void StartWaypoint()
  {
    startPosition = _xform.position;
    // With an empty list nextWaypoint keeps its old value, which is null after Init, so
    // FixedUpdate does nothing.
    if (waypoints.Length == 0) {
      return;
    }
    // The modulo wraps the path into a loop; with a single waypoint the mover restarts at it on
    // every step once it arrives, toggling any trigger each time.
    nextWaypoint = waypoints[currentWaypointIndex % waypoints.Length];
    distToNext = Vector2.Distance(startPosition, nextWaypoint.position);
    // The named object is toggled through its Switch component if it has one, otherwise through
    // Switch.ToggleObject.
    if (nextWaypoint.triggerName != null)
    {
      GameObject triggeredGO = level.GetNamedObject(nextWaypoint.triggerName, true);
      if (triggeredGO != null) {
        if (triggeredGO.GetComponent<Switch>() != null)
        {
          triggeredGO.GetComponent<Switch>().Toggle();
        }
        else
        {
          Switch.ToggleObject(triggeredGO);
        }
      }
    }
    progress = 0;
  }

  void OnDrawGizmosSelected() {
  }
}
