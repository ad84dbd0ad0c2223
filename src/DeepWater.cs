/*
 * Rectangular switchable sound area that reports area type 8. Switching it also toggles the
 * component's enabled flag, and its rect draws as a blue gizmo when selected.
 */
using UnityEngine;

public class DeepWater : MonoBehaviour, ISwitchable, ISoundArea
{
  private bool _isActive = true;
  public Rect rect;

  public bool IsActive
  {
    get
    {
      return this._isActive;
    }
    set
    {
      this._isActive = value;
      this.enabled = value;
    }
  }

  public uint AreaType
  {
    get
    {
      return 8;
    }
  }

  private void OnDrawGizmosSelected()
  {
    Gizmos.color = Color.blue;
    Gizmos.DrawWireCube((Vector3) this.rect.center, (Vector3) this.rect.size);
  }
}
