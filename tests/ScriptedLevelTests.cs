/*
 * Drives scripted levels through the GameTest harness: each test loads a level with Play, moves
 * the player with Place, advances time with Run or RunUntil, then checks enemies, hidden areas,
 * sound waves, audio and render colours. Named fetches components from objects the level registers
 * by name. Call order matters, because a trigger fires only after the player has been placed and
 * time has run.
 */
using UnityEngine;
using Xunit;

public class ScriptedLevelTests : GameTest
{
	/// <summary>
	/// Looks up the level's object by name and returns its component of type T.
	/// </summary>
	static T Named<T>(string name) => Level.GetNamedObject(name).GetComponent<T>();

	[Fact]
	public void SurroundedSneakLuresTheMonsterWithTheDecoyUntilItEatsItAndRevealsTheExit()
	{
		Play("surrounded");
		Enemy monster = Named<Enemy>("nme");
		Transform decoy = Named<FootstepGenerator>("footsteps").transform;
		Assert.False(monster.IsActive);
		// Entering at x=-20 and running briefly fires the trigger before the player moves on to
		// -40.
		Place(-20, 0);
		Run(0.1f);
		Place(-40, 0);
		Run(5);
		// After five seconds the rubble must still be hidden; it appears only later, while the
		// decoy sits at its first waypoint.
		Assert.False(Named<HiddenArea>("rubble").IsActive);
		Assert.True(RunUntil(() => Named<HiddenArea>("rubble").IsActive, 2));
		Assert.Equal(Level.GetMarkerPos("footsteps_wp1"), decoy.position);
		Assert.Contains(Level.activeSoundWaves, w => w.Type == SoundType.FOOTSTEP);
		Run(0.5f);
		Assert.True(Named<HiddenArea>("rubble").IsActive);

		Assert.True(RunUntil(() => monster.IsActive, 2));
		Vector3 woke = monster.transform.position;
		Run(1);
		// One second after waking, the monster must be closer to nme_wp1 than where it woke.
		Assert.True(Vector3.Distance(monster.transform.position, Level.GetMarkerPos("nme_wp1")) < Vector3.Distance(woke, Level.GetMarkerPos("nme_wp1")));
		Assert.True(RunUntil(() => sounds.Contains("monster_death"), 10));
		Assert.Contains(Level.activeSoundWaves, w => w.Type == SoundType.DEATH);
		Assert.True(RunUntil(() => Named<ExitPoint>("exit").IsActive, 6));
		Run(3.5f);
		Assert.False(monster.IsActive);
		Assert.False(Player.isDead);
	}

	[Fact]
	public void WallChaseWakesTheBigMonsterAtTheSwitchAndSendsItToTheEndMarker()
	{
		Play("wallchase");
		Enemy monster = Level.enemies[0];
		Assert.True(monster.isBigEnemy);
		Assert.False(monster.IsActive);
		Place(-27, 0);
		Run(0.1f);
		Assert.True(monster.IsActive);
		Place(30, 0);
		Run(3);
		Assert.True(monster.transform.position.x > -40);
		Assert.True(Engine.Find<AudioSource>().Find(s => s.clip.name == "big_enemy_loop").volume > 0.5f);
	}

	[Fact]
	public void WaterTrapSwapsTheWaterAndTrapColoursWhileItRunsAndAfterADeath()
	{
		Play("watertrap");
		RenderOptions colours = Scenes.game.renderOptions;
		Assert.Equal(Color.red, colours.waterColor);
		Assert.Equal(Color.blue, colours.trapColor);
		Place(-15, 0);
		Run(0.1f);
		// Expects a sound wave with area 8 and a full red line channel.
		Assert.Contains(Level.activeSoundWaves, w => w.soundArea == 8 && w.lineColor.r == 1);

		Place(14, -20);
		// The player must end up alive with x below -30.
		Assert.True(RunUntil(() => !Player.isDead && Player.transform.position.x < -30, 3));
		Assert.Equal(Color.red, colours.waterColor);
		Scenes.game.levelController.levelName = "test";
		// Reloads as "test" in Darkworld; the water and trap colours are then expected to be
		// swapped.
		Level.LoadLevel(Scenes.game.levelController, WorldType.Darkworld, true);
		Assert.Equal(Color.blue, colours.waterColor);
		Assert.Equal(Color.red, colours.trapColor);
	}

	[Fact]
	public void TheTestLevelsTriggerUnlocksEveryLevel()
	{
		Play("test");
		Place(-15, 0);
		Run(0.1f);
		// Every level counts as unlocked when UnlockedLevel equals the database's level count.
		Assert.Equal(LevelDatabase.Get.levels.Count, GameModel.instance.UnlockedLevel);
		Assert.True(RunUntil(() => Scenes.game.tutorialTextMesh.textMesh.text == "Unlocked all levels.", 3));
	}
}
