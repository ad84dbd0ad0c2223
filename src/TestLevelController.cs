/*
 * Test level: entering "levelsTrigger" sets the unlocked level to the database's level count and
 * shows a confirmation message.
 */
using UnityEngine;

public class TestLevelController : BaseLevelController 
{
	public override void Init ()
	{
		base.Init ();
		gameController.level.GetTrigger("levelsTrigger").OnEnterTrigger += (ScriptTrigger obj) => 
			{
				GameModel.instance.UnlockedLevel = LevelDatabase.Get.levels.Count;
				gameController.tutorialTextMesh.SetTutorialText("Unlocked all levels.", false);
			};
	}
}
