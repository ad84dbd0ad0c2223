using UnityEngine;

/// <summary>
/// Colours of the waves and footprints, shared by the whole scene.
/// </summary>
public class RenderOptions : MonoBehaviour
{
	public Color normalLineColor = Color.white;
	public Color sneakColor = Color.gray;
	public Color waterColor = Color.blue;
	public Color trapColor = Color.red;
	public Color exitColor = new Color(0, 1, 0);
	public Color enemyColor = Color.magenta;
	public Color deathColor = Color.red;

	// Scales the emitter's movement per physics step into the velocity its waves carry.
	public float soundSpeed = 10f;
}
