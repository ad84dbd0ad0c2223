/*
 * Applies a custom footstep blend while the player stands inside outerRect. On entry it hands its
 * clip lists to the player and raises the player's custom-ground count. Each frame inside, it sets
 * the player's customFootstepScaler from how far the player has moved toward innerRect. On exit it
 * lowers the count and resets the scaler to 0 only when no ground remains. Overlapping grounds
 * each write the scaler every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ground : MonoBehaviour 
{
    public LevelBuilder level;
    public Rect innerRect;
    public Rect outerRect;

    public float blendScaler = 1f;

    [HideInInspector]
    public List<AudioClip> leftSounds = new List<AudioClip>();
    [HideInInspector]
    public List<AudioClip> rightSounds = new List<AudioClip>();

    private bool playerInside;

    // Start
    void Start()
    {
    }

    // Update
    void Update()
    {
        if (outerRect.Contains(level.gameController.player.transform.position))
        {
            if (!playerInside)
            {
                playerInside = true;
                Update(0f);
                level.gameController.player.leftCustomFootstepSounds = leftSounds;
                level.gameController.player.rightCustomFootstepSounds = rightSounds;
                level.gameController.player.numCustomGrounds++;
            }
            Update(GetDist()*blendScaler);
        }
        else
        {
            if (playerInside)
            {
                level.gameController.player.numCustomGrounds--;
                if (level.gameController.player.numCustomGrounds == 0)
                {
                    Update(0f);
                }
                playerInside = false;
            }
        }
    }

    // Calculates how far the player is into the outer area
    float GetDist()
    {
        Vector3 pos = level.gameController.player.transform.position;

        float xScale = 0f;
        if (pos.x < innerRect.x)
        {
            xScale = Mathf.InverseLerp(outerRect.x, innerRect.x, pos.x);
        }
        else if (pos.x > innerRect.xMax)
        {
            xScale = Mathf.InverseLerp(outerRect.xMax, innerRect.xMax, pos.x);
        }
        else
        {
            xScale = 1f;
        }

        float yScale = 0f;
        if (pos.y < innerRect.y)
        {
            yScale = Mathf.InverseLerp(outerRect.y, innerRect.y, pos.y);
        }
        else if (pos.y > innerRect.yMax)
        {
            yScale = Mathf.InverseLerp(outerRect.yMax, innerRect.yMax, pos.y);
        }
        else
        {
            yScale = 1f;
        }

        xScale = Mathf.Clamp01(xScale);
        yScale = Mathf.Clamp01(yScale);

        return xScale * yScale;
    }

    /// <summary>
    /// This overload is not a Unity message; it only sets the player's blend amount.
    /// </summary>
    void Update(float amt)
    {
        level.gameController.player.customFootstepScaler = amt;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.gray;
        Gizmos.DrawWireCube(innerRect.center, innerRect.size);
        Gizmos.DrawWireCube(outerRect.center, outerRect.size);
    }
}
