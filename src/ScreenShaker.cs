/*
 * Switchable that shakes the camera. It always reports active, and setting IsActive to false
 * triggers a shake instead of disabling it.
 */
using UnityEngine;

public class ScreenShaker : MonoBehaviour, ISwitchable {
    public LevelBuilder level;
    public float magnitude;
    public float falloff;

    public bool IsActive {
        get { return true; }
        set { if (!value) { Activate(); } }
    }

    [ContextMenu("Activate")]
    public void Activate()
    {
        level.gameController.cameraShaker.Shake(magnitude, falloff);
    }
}
