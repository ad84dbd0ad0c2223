using UnityEngine;

/// <summary>
/// Treasure; picking it up earns the level's star when the level is won.
/// </summary>
public class TreasurePickup : MonoBehaviour
{
	public GameController gameController;
	public Rect rect;

	public void Pickup(PlayerController player)
	{
		player.collectedTreasure = true;
		SoundKit.instance.playSound(player.treasureSound);
		gameController.level.treasures.Remove(this);
		Destroy(gameObject);
	}
}
