/*
 * Rectangular sound area that reports area type 1. IsActive only stores the flag without touching
 * the component, and the rect draws as a white gizmo.
 */
using UnityEngine;

public class ExitPoint : MonoBehaviour, ISwitchable, ISoundArea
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
    }
  }

  public uint AreaType
  {
    get
    {
      return 1;
    }
  }

  private void OnDrawGizmosSelected()
  {
    Gizmos.color = Color.white;
    Gizmos.DrawWireCube((Vector3) this.rect.center, (Vector3) this.rect.size);
  }
}
