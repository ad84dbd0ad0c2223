/*
 * Swaps the render options' trap and water colors for this level and swaps them back when the
 * controller is destroyed.
 */
using UnityEngine;

public class WaterTrapLevelController : BaseLevelController 
{
	private Color originalTrapColor;
	private Color originalWaterColor;
	
	
	public override void Init ()
	{
		// Both originals are kept so that the swap and the later restore each read values the swap
		// has not yet changed.
		originalTrapColor = gameController.renderOptions.trapColor;
		originalWaterColor = gameController.renderOptions.waterColor;
		
		gameController.renderOptions.waterColor = originalTrapColor;
		gameController.renderOptions.trapColor = originalWaterColor;
	}
	
	void OnDestroy()
	{
		// Restores only if the controller and its render options still exist at teardown.
		if(gameController != null && gameController.renderOptions != null)
		{
			gameController.renderOptions.waterColor = originalWaterColor;
			gameController.renderOptions.trapColor = originalTrapColor;
		}
	}
}
