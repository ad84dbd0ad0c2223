/*
 * Switchable area whose IsActive shows or hides the assigned tk2d sprite's renderer; the sprite
 * must be set.
 */
using UnityEngine;

public class HiddenArea : MonoBehaviour, ISwitchable 
{
    public tk2dSprite sprite;

    bool _isActive = true;
    public bool IsActive
    {
        get { return _isActive; }
        set
        {
            _isActive = value;
            sprite.renderer.enabled = value;
        }
    }
}
