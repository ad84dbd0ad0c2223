/*
 * Plain data holder for a named point with position and rotation.
 */
using UnityEngine;

public class Marker {
    public Vector2 position;
    public string name;
    public float rotation;
}
