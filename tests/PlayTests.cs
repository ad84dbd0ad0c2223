/*
 * Plays real levels and drives the player through key holds, taps, drags and direct placement,
 * checking sound waves, played sounds, deaths, progress and the tutorial. Most tests load a level
 * with Play, jump the player with Place to a spot in that level, and run the engine for the time
 * an effect takes. Standing on the exit at (45, 0) wins a level. The player starts at (-40, 0) and
 * the camera rests at (0, 0, -10), so positions and camera shakes are read against these.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	[Fact]
	public void WalkingLeavesFootprintsAndWavesSneakingFewerShorterOnesAndStandingStillAPair()
	{
		Play("test");
		Input.SetKey(KeyCode.RightArrow, true);
		// 0.4 s of walking right is expected to leave 20 footstep waves.
		Run(0.4f);
		float walkSpeed = Player.rigidbody2D.velocity.magnitude;
		List<SoundWave> walk = Level.activeSoundWaves.FindAll(w => w.Type == SoundType.FOOTSTEP);
		// Shift held while still moving right switches to sneaking for 0.62 s, which should leave
		// 10 sneak waves.
		Input.SetKey(KeyCode.LeftShift, true);
		Run(0.62f);
		float sneakSpeed = Player.rigidbody2D.velocity.magnitude;
		List<SoundWave> sneak = Level.activeSoundWaves.FindAll(w => w.Type == SoundType.SNEAK);
		Input.SetKey(KeyCode.RightArrow, false);
		Input.SetKey(KeyCode.LeftShift, false);

		Assert.Equal(20, walk.Count);
		Assert.Equal(10, sneak.Count);
		// Each sneak wave lives shorter than a walking one, and the sneak speed lies between 4 and
		// 60% of the walk speed.
		Assert.True(sneak[0].maxLifetime < walk[0].maxLifetime);
		Assert.InRange(sneakSpeed, 4, walkSpeed * 0.6f);
		// Two footprints while moving; standing still for 2 s adds a pair, making 4.
		Assert.Equal(2, Player.footsteps.Count);
		Run(2);
		Assert.Equal(4, Player.footsteps.Count);
	}

	[Fact]
	public void ALongerTapSendsMoreAndLongerWavesWithTheSoundOfItsCutoff()
	{
		Play("test");
		Key(KeyCode.Space, 0.1f);
		// A copy is kept because the level's list changes as waves live and die; hard below is the
		// live list, read right after its tap.
		List<SoundWave> soft = new List<SoundWave>(Level.activeSoundWaves);
		Run(1);
		Key(KeyCode.Space, 1.2f);
		List<SoundWave> hard = Level.activeSoundWaves;

		// The 1.2 s tap must send over 40 more waves than the 0.1 s tap, each living over 4 times
		// as long, and the two play tap_soft then tap_hard.
		Assert.True(hard.Count > soft.Count + 40);
		Assert.True(hard[0].maxLifetime > soft[0].maxLifetime * 4);
		Assert.Equal(new[] { "tap_soft", "tap_hard" }, sounds.FindAll(s => s.StartsWith("tap")));
	}

	[Fact]
	public void WavesBounceOffWallsKeepTheExitColourAfterCrossingItFadeAndDieAtTheirLifetime()
	{
		Play("test");
		// From (44, 14), next to the exit, a 0.2 s tap sends waves that reach walls and the exit
		// within 0.26 s.
		Place(44, 14);
		Key(KeyCode.Space, 0.2f);
		Run(0.26f);
		Color exit = Level.renderOptions.exitColor;
		Rect exitRect = Level.exitPoints[0].rect;

		// Some wave has bounced at least once (fewer than 4 bounces left) and is back left of x 50
		// and below y 30.
		Assert.Contains(Level.activeSoundWaves, w => w.bouncesLeft < 4 && w.currentPosition.x < 50 && w.currentPosition.y < 30);
		SoundWave crossing = Level.activeSoundWaves.Find(w => exitRect.Contains(w.currentPosition));
		// A wave inside the exit rect is mid-fade.
		Assert.InRange(crossing.lineColor.a, 0.01f, 0.9f);
		Assert.True(RunUntil(() => !exitRect.Contains(crossing.currentPosition), 0.3f));
		Assert.Contains(crossing, Level.activeSoundWaves);
		// After it leaves the rect it is still alive and keeps the exit's colour, compared on red,
		// green and blue only, since alpha goes on fading.
		Assert.Equal((exit.r, exit.g, exit.b), (crossing.lineColor.r, crossing.lineColor.g, crossing.lineColor.b));
		// 0.5 s more ends every wave's lifetime.
		Run(0.5f);
		Assert.Empty(Level.activeSoundWaves);
	}

	[Fact]
	public void ATrapKillsAndShakesTheLevelStartsAgainWithAFlashAndTheExitNeedsTheTreasureAgainForAStar()
	{
		Play("level2");
		Place(3, 23);
		Run(0.05f);
		// The treasure at (3, 23) is taken first, then the player steps onto the trap at (14, 0).
		Place(14, 0);
		Run(0.1f);
		// Death hides the pause button, sends a death wave and shakes the camera off its rest
		// place.
		Assert.True(Player.isDead);
		Assert.False(Scenes.game.pauseButton.activeSelf);
		Assert.Contains(Level.activeSoundWaves, w => w.Type == SoundType.DEATH);
		Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);
		Run(1.6f);

		Assert.Equal(new[] { "trap", "trap_death" }, sounds.FindAll(s => s.StartsWith("trap")));
		Assert.False(Player.isDead);
		// 1.6 s later the level has restarted with the player at (-40, 0), the pause button back
		// and the flash still strong.
		Assert.Equal(new Vector3(-40, 0, 0), Player.transform.position);
		Assert.True(Scenes.game.pauseButton.activeSelf);
		Assert.InRange(Scenes.game.screenFlasher.renderer.sharedMaterial.color.a, 0.5f, 1);
		Run(2);
		// 2 s on, the flash is gone and the camera is at rest again.
		Assert.False(Scenes.game.screenFlasher.renderer.enabled);
		Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);

		// The win still opens the next level, but gives no star: the treasure taken before the
		// death doesn't count after the restart.
		Place(45, 0);
		Run(1.5f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		Assert.Equal(2, GameModel.instance.UnlockedLevel);
		Assert.False(GameModel.instance.IsStarred(1, WorldType.Darkworld));
	}

	[Fact]
	public void AMonsterWalksToAnAlertingSoundKillsOnContactAndTheLevelStartsAgainAsANewOne()
	{
		Play("level3");
		Enemy monster = Level.enemies[0];
		// From (-20, -13) a 1 s tap is loud enough to engage the monster within 2 s.
		Place(-20, -13);
		Key(KeyCode.Space, 1);
		Assert.True(RunUntil(() => monster.isEngaged, 2));
		Run(0.5f);
		// Half a second later the monster has moved left of x 25, toward the sound, and the player
		// stands in water on one custom ground.
		Assert.True(monster.transform.position.x < 25);
		Assert.True(Player.isInWater && Player.numCustomGrounds == 1);

		// Contact kills within 8 s, with the monster's loop audible.
		Assert.True(RunUntil(() => Player.isDead, 8));
		Assert.True(Engine.Find<AudioSource>().Find(s => s.clip.name == "monster_loop").volume > 0);
		Run(0.6f);
		Assert.Contains("enemy_eat", sounds);
		Assert.Contains(Level.activeSoundWaves, w => w.Type == SoundType.DEATH);

		Assert.True(RunUntil(() => !Player.isDead, 2));
		// The restart builds the level anew: the old monster is destroyed, which Unity's == null
		// reports, and the name lookup finds the new one.
		Assert.True(monster == null);
		Assert.Same(Level.enemies[0].gameObject, Level.GetNamedObject("monster"));
		sounds.Clear();
		// After the restart the player is out of the water: walking up at speed 200 plays plain
		// steps, no gravel or water sounds, and exactly one mover loop plays.
		Key(KeyCode.UpArrow, 0.5f);
		Assert.Equal(200, Player.walkSpeed);
		Assert.Contains(sounds, s => s.StartsWith("step_"));
		Assert.DoesNotContain(sounds, s => s.StartsWith("gravel") || s.StartsWith("water"));
		Assert.Single(Engine.Find<AudioSource>(), s => s.clip.name == "mover_loop" && s.isPlaying);

		// With true a missing name gives null without a log; without it the miss is logged.
		Assert.Null(Level.GetNamedObject("nothing", true));
		Assert.DoesNotContain(logs, l => l.Contains("nothing"));
		Assert.Null(Level.GetNamedObject("nothing"));
		Assert.Contains(logs, l => l.Contains("no object named nothing"));
	}

	[Fact]
	public void PickedUpRocksAreThrownLandWithAWaveAndStayUnlockedAfterAWin()
	{
		Play("level2");
		// Walking right for 0.5 s reaches the pickup: one rock and no pickup left.
		Key(KeyCode.RightArrow, 0.5f);
		Assert.Equal(1, Player.rockCount);
		Assert.Empty(Level.rockPickups);
		Run(1);
		Vector3 from = Player.transform.position;
		// R throws the rock; within 2.5 s it lands with rock_hit and a wave that alerts enemies,
		// more than 5 units right of the throw.
		Key(KeyCode.R, 0.02f);
		Assert.Equal(0, Player.rockCount);
		Run(2.5f);
		Assert.Contains("rock_hit", sounds);
		Assert.Contains(Level.activeSoundWaves, w => w.shouldAlertEnemy && w.originalPosition.x > from.x + 5);

		Place(45, 0);
		Run(1.5f);
		// Having won level2, level3 starts with 100 rocks, so rocks stay unlocked.
		Play("level3");
		Assert.Equal(100, Player.rockCount);
	}

	[Fact]
	public void WaterSlowsThePlayerAndLeavingItRestoresTheSpeed()
	{
		Play("level2");
		// (-15, 10) lies in water, which halves the speed from 200 to 100 and sends a water wave;
		// (-5, 10) is out of it again.
		Place(-15, 10);
		Run(0.1f);
		Assert.True(Player.isInWater);
		Assert.Equal(100, Player.walkSpeed);
		Assert.Contains(Level.activeSoundWaves, w => w.Type == SoundType.WATER);
		Place(-5, 10);
		Run(0.1f);
		Assert.Equal(200, Player.walkSpeed);
		Assert.Equal(new[] { "water_enter", "water_exit" }, sounds.FindAll(s => s.StartsWith("water")));
	}

	[Fact]
	public void AMoverTogglesItsNamedObjectAtAWaypointAndCrushesThePlayer()
	{
		Play("level3");
		HiddenArea door = Level.GetNamedObject("door").GetComponent<HiddenArea>();
		AudioSource loop = Engine.Find<AudioSource>().Find(s => s.clip.name == "mover_loop");
		GameObject still = new GameObject("still");
		// A mover with no waypoints must run without logging an error.
		still.AddComponent<ObjectMover>().Init(new ObjectMoverWaypoint[0], Level, still.transform);
		Run(0.1f);
		Assert.DoesNotContain(logs, l => l.StartsWith("error"));
		// The loop starts silent; with the player at (12, 23) it is heard at 0.5 to 1 after 4.9 s.
		Assert.Equal(0, loop.volume);
		Place(12, 23);
		Run(4.9f);
		Assert.InRange(loop.volume, 0.5f, 1);
		Run(0.2f);
		// By 5.1 s the mover has passed the waypoint that turns the door off.
		Assert.False(door.IsActive);
		Run(1.3f);
		// (5, 28) is on the mover's path, and it crushes the player within 9 s.
		Place(5, 28);
		Assert.True(RunUntil(() => Player.isDead, 9));
		Assert.Contains("crushed", sounds);
	}

	[Fact]
	public void EnteringASwitchTogglesEverySwitchableItTargets()
	{
		Play("switchsneak");
		T Get<T>(string name) => Level.GetNamedObject(name).GetComponent<T>();
		HiddenArea rubble = Get<HiddenArea>("rubble");
		// Before the switch the rubble is hidden and the guard's collider is off.
		Assert.False(rubble.sprite.renderer.enabled);
		Assert.False(Get<Enemy>("guard").collider2D.enabled);
		// Stepping onto the switch at (-17, 0) flips each target: hidden ones come on, active ones
		// go off, and the screen shaker starts.
		Place(-17, 0);
		Run(0.1f);

		Assert.True(rubble.IsActive);
		Assert.True(rubble.sprite.renderer.enabled);
		Assert.True(Get<Enemy>("guard").collider2D.enabled);
		Assert.False(Get<Trap>("gate").IsActive);
		Assert.False(Get<DeepWater>("pool").IsActive);
		Assert.False(Get<ObjectMover>("slider").enabled);
		Assert.False(Get<FootstepGenerator>("steps").IsActive);
		Assert.True(Get<ExitPoint>("exit").IsActive);
		Assert.True(Get<ScreenShaker>("shake").IsActive);
		Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);
		Assert.Contains("switch", sounds);
	}

	[Fact]
	public void AGroundBlendsItsFootstepsInFromItsOuterToItsInnerRect()
	{
		Play("level3");
		Place(-33, 0);
		Run(0.05f);
		// (-33, 0) lies between the ground's outer and inner rects, so the scaler is 0.5; walking
		// right from (-20, 0) is fully inside, with a scaler of 1 and gravel in place of plain
		// steps; at (-45, 0) it drops to 0 with no custom ground.
		Assert.Equal(0.5f, Player.customFootstepScaler, 3);
		Place(-20, 0);
		Key(KeyCode.RightArrow, 0.4f);
		Assert.Equal(1, Player.customFootstepScaler);
		Assert.Contains(sounds, s => s.StartsWith("gravel"));
		Assert.DoesNotContain(sounds, s => s.StartsWith("step"));
		Place(-45, 0);
		Run(0.05f);
		Assert.Equal(0, Player.customFootstepScaler);
		Assert.Equal(0, Player.numCustomGrounds);
	}

	[Fact]
	public void TreasureIsPickedUpAndGivesTheLevelItsStar()
	{
		Play("level2");
		// (3, 23) is the treasure; taking it and then winning stars level2, index 1.
		Place(3, 23);
		Run(0.05f);
		Assert.True(Player.collectedTreasure);
		Assert.Empty(Level.treasures);
		Assert.Contains("treasure", sounds);
		Place(45, 0);
		Run(1.5f);
		Assert.True(GameModel.instance.IsStarred(1, WorldType.Darkworld));
	}

	[Fact]
	public void PauseStopsGameTimeAndInput()
	{
		Play("test");
		// (480, 350) is expected to hit the pause button: while paused, game time stands still and
		// the right arrow leaves the player at x -40; a second tap resumes.
		Touch(480, 350);
		Assert.True(Scenes.game.IsPaused);
		float time = Time.time;
		Key(KeyCode.RightArrow, 0.5f);
		Assert.Equal(time, Time.time);
		Assert.Equal(-40, Player.transform.position.x);
		Touch(480, 350);
		Assert.False(Scenes.game.IsPaused);
		Key(KeyCode.RightArrow, 0.5f);
		Assert.True(Player.transform.position.x > -38);
	}

	[Fact]
	public void ATouchTapsADragWalksTheWayOfTheDragAndAFlickThrowsARock()
	{
		// Rocks are unlocked, so the flick below has one to throw.
		GameModel.instance.HasUnlockedRocks = true;
		Play("test");
		void Drag(float dy, float seconds)
		{
			Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.zero);
			Input.SetMouseButton(0, true);
			Run(0.02f);
			Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, dy, 0));
			Run(seconds);
			Input.SetMouseButton(0, false);
			Run(0.02f);
		}

		// A tap sends a soft tap sound and a footstep wave.
		Touch(0, 0);
		Assert.Contains("tap_soft", sounds);
		Assert.Contains(Level.activeSoundWaves, w => w.Type == SoundType.FOOTSTEP);
		Run(1);
		// A slow 10-unit drag up held for 1 s walks the player above y 5 while x stays within 1 of
		// -40.
		Drag(10, 1);
		Assert.True(Player.transform.position.y > 5);
		Assert.InRange(Player.transform.position.x, -41, -39);
		// A quick 10-unit drag down in 0.1 s is a flick: a rock is thrown, 100 to 99, with the
		// throw sound.
		Drag(-10, 0.1f);
		Assert.Equal(99, Player.rockCount);
		Assert.Contains("throw", sounds);
	}

	[Fact]
	public void TheTutorialHandWalksThePlayerTowardTheExitAfterTheIntroUntilTheFirstKey()
	{
		Play("level1");
		// For the first second the intro holds the player at x -40; then the hand walks them past
		// x -30 within 15 s.
		Run(1);
		Assert.Equal(-40, Player.transform.position.x);
		Assert.True(RunUntil(() => Player.transform.position.x > -30, 15));
		// The first key ends the walk, and the player then stays put over a second, to 2 decimals.
		Key(KeyCode.Space, 0.02f);
		Run(1);
		float stoppedAt = Player.transform.position.x;
		Run(1);
		Assert.Equal(stoppedAt, Player.transform.position.x, 2);
	}

	[Fact]
	public void TutorialTextClearsAfterItsHoldAndATapShowsAllTheIntroLetters()
	{
		Play("level1");
		Run(1);
		List<tk2dTextMesh> lines = new List<tk2dTextMesh>(Scenes.game.introText.GetComponentsInChildren<tk2dTextMesh>());
		Assert.Equal(2, lines.Count);
		// The intro shows two lines still revealing their letters, so some last letter is below
		// full alpha.
		Assert.Contains(lines, l => l.GetAlphaForCharacter(l.NumTotalCharacters() - 1) < 1);
		// A tap shows every letter at once and sends no wave.
		Touch(0, 0);
		Run(0.4f);
		Assert.All(lines, l => Assert.Equal(1, l.GetAlphaForCharacter(l.NumTotalCharacters() - 1)));
		Assert.Empty(Level.activeSoundWaves);

		// A second sequence replaces the old lines, starts its letters at once and holds as long.
		Assert.True(RunUntil(() => Player.inputEnabled, 15));
		IntroText intro = Scenes.game.introText;
		// Started by hand once input is back, 0.4 s in it has one line with its first letter at
		// full alpha, and holdTime is 3.
		intro.StartCoroutine(intro.ShowTextSequence("a b"));
		Run(0.4f);
		tk2dTextMesh line = Assert.Single(intro.GetComponentsInChildren<tk2dTextMesh>());
		Assert.Equal(1, line.GetAlphaForCharacter(0));
		Assert.Equal(3, intro.holdTime);

		Play("level2");
		// After picking up rocks in level2, the rocks tip shows within 2.5 s and is cleared 4 s
		// later.
		Key(KeyCode.RightArrow, 0.5f);
		Run(2.5f);
		Assert.StartsWith("Rocks!", Scenes.game.tutorialTextMesh.textMesh.text);
		Run(4);
		Assert.Equal("", Scenes.game.tutorialTextMesh.textMesh.text);

		// New text during another text's hold is not cleared by it.
		TutorialText tutorial = Scenes.game.tutorialTextMesh;
		tutorial.SetTutorialText("a", false, 1);
		Run(1.5f);
		tutorial.SetTutorialText("b");
		Run(3);
		Assert.Equal("b", tutorial.textMesh.text);
	}

	[Fact]
	public void SneakWavesRevealAMonsterWithoutAlertingItAndOtherRevealingWavesAreCut()
	{
		Play("level3");
		Enemy monster = Level.enemies[0];
		Color enemy = Level.renderOptions.enemyColor;
		// A sneak sound at (20, 20) reaches the monster: it shows as an enemy-coloured wave 0.5 to
		// 1 s old, but the monster isn't engaged.
		Level.MakeSound(new Vector3(20, 20, 0), 20, 1, Color.white, Vector2.zero, SoundType.SNEAK);
		Run(0.1f);
		Assert.False(monster.isEngaged);
		SoundWave revealed = Level.activeSoundWaves.Find(w => w.Type == SoundType.ENEMY);
		Assert.InRange(revealed.lifetime, 0.5f, 1);
		Assert.Equal((enemy.r, enemy.g, enemy.b), (revealed.lineColor.r, revealed.lineColor.g, revealed.lineColor.b));

		// The same sound as a footstep engages it; the reveal found there is a fresh enemy wave
		// with a lifetime of 1, under 0.2 s old.
		Level.MakeSound(new Vector3(20, 20, 0), 20, 1, Color.white, Vector2.zero, SoundType.FOOTSTEP);
		Run(0.1f);
		Assert.True(monster.isEngaged);
		Assert.Contains(Level.activeSoundWaves, w => w.Type == SoundType.ENEMY && w.maxLifetime == 1 && w.lifetime < 0.2f);
	}

	[Fact]
	public void FootprintsFadeUnderTheirCapThenGoBackToThePool()
	{
		Play("test");
		Input.SetKey(KeyCode.LeftShift, true);
		// Sneaking right for 0.65 s leaves prints at alpha 0.3; 2.5 s later they have faded to 0.1
		// to 0.25, and 3 s after that the first is gone, inactive and back in the footprint pool.
		Key(KeyCode.RightArrow, 0.65f);
		Input.SetKey(KeyCode.LeftShift, false);
		FootprintController print = Player.footsteps[0];
		Assert.Equal(0.3f, print.sprite.Alpha, 2);
		Run(2.5f);
		Assert.InRange(print.sprite.Alpha, 0.1f, 0.25f);
		Run(3);
		Assert.DoesNotContain(print, Player.footsteps);
		Assert.False(print.gameObject.activeSelf);
		Assert.Contains(print.gameObject, Level.footprintPool.PooledObjects);
	}

	[Fact]
	public void WinningAnOlderLevelKeepsProgressAndTheLightWorldCountsItsOwn()
	{
		// With level 5 unlocked, winning level2 leaves it at 5.
		GameModel.instance.UnlockedLevel = 5;
		Play("level2");
		Place(45, 0);
		Run(1.5f);
		Assert.Equal(5, GameModel.instance.UnlockedLevel);

		// In the light world the same win raises only UnlockedLightLevel, to 2.
		GameModel.instance.CurrentWorldType = WorldType.Lightworld;
		Play("level2");
		Place(45, 0);
		Run(1.5f);
		Assert.Equal(2, GameModel.instance.UnlockedLightLevel);
		Assert.Equal(5, GameModel.instance.UnlockedLevel);
	}
}
