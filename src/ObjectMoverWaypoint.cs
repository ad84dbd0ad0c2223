using UnityEngine;

/// <summary>
/// Waypoint data: target position, travel speed toward it, and an optional object name to toggle.
/// </summary>
public class ObjectMoverWaypoint {
  public float speed;
  public Vector2 position = new Vector2();
  public string triggerName;
}
