/*
 * Gives the player rockCount rocks on pickup, removes itself from the level's pickup list and
 * destroys its object; its rect draws gray when selected.
 */
using UnityEngine;

public class RockPickup : MonoBehaviour
{
    public GameController gameController;
    public Rect rect;

    public int rockCount = 1;

    public void Pickup(PlayerController player)
    {
      player.PickupRocks(rockCount);        
      gameController.level.rockPickups.Remove(this);
      Destroy(gameObject);
    }

    private void OnDrawGizmosSelected()
    {
      Gizmos.color = Color.gray;
      Gizmos.DrawWireCube(this.rect.center, this.rect.size);
    }
}
