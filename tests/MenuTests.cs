/*
 * Drives the title screen and the level select through simulated taps, keys and drags, starting
 * from the progress each test writes into GameModel. OpenTitle sets the private static firstTime
 * flag by reflection, so each test chooses whether the splash screens show. PressPlay waits out
 * the title's fade-in, then taps play and gives the scene change 2.1 s. The tests check which
 * scene loads next and what the level boxes show for a given unlocked level and world.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	static TitleController Title => Scenes.title;

	// The splash screens show only on the run's first visit to the title.
	static void OpenTitle(bool firstVisit)
	{
		typeof(TitleController).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, firstVisit);
		Application.LoadLevel("Title");
	}

	static void PressPlay()
	{
		// The title and its play text fade in over time, and the play collider is only on once the
		// text shows; 20 s covers this.
		Assert.True(RunUntil(() => Title.titleObject.activeSelf && Title.playButtonText.Alpha > 0, 20));
		Assert.True(Title.playButtonText.collider.enabled);
		// The tap at (0, -200) is expected to land on the play text.
		Touch(0, -200);
		Run(2.1f);
	}

	[Fact]
	public void TheTitleFadesItsSplashScreensUntilATapThenItsLettersPulseAndPlayComesUp()
	{
		OpenTitle(true);
		Run(0.8f);
		Assert.Contains("title_music", sounds);
		Assert.True(Title.logoSplashObject.activeSelf);
		float alpha = Title.logoSplashObject.GetComponentsInChildren<tk2dSprite>()[0].Alpha;
		// 0.8 s into the first splash its sprite is mid-fade, with alpha between 0.1 and 0.99.
		Assert.InRange(alpha, 0.1f, 0.99f);
		// A tap cuts the splash short at once; the sound notice comes next, and a second tap
		// clears it.
		Touch(0, 0);
		Assert.False(Title.logoSplashObject.activeSelf);
		Assert.True(RunUntil(() => Title.soundInfoObject.activeSelf, 1));
		Touch(0, 0);
		Assert.True(RunUntil(() => !Title.soundInfoObject.activeSelf, 0.3f));

		Run(0.1f);
		Assert.True(Title.titleObject.activeSelf);
		// The play collider stays off while the text is hidden, so a tap can't press a button that
		// isn't shown.
		Assert.False(Title.playButtonText.collider.enabled);
		// The title letters pulse by sending sound waves through the title's level builder, each
		// pulse with its own sound.
		Assert.True(RunUntil(() => Title.levelBuilder.activeSoundWaves.Count > 0, 3));
		Assert.Contains("title_pulse", sounds);
		Assert.True(RunUntil(() => Title.playButtonText.Alpha > 0, 4));
		Assert.True(Title.playButtonText.collider.enabled);
		Run(3.1f);
		Assert.Equal(1, Title.playButtonText.Alpha);

		// Escape on the title asks the engine to quit.
		Key(KeyCode.Escape, 0.02f);
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void PlayStartsTheFirstLevelWithNoProgressAndOpensTheLevelSelectWithSome()
	{
		// With the fresh progress from the constructor, Play goes straight into level1 with the
		// music faded to 0.
		OpenTitle(false);
		PressPlay();
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal("level1", Level.levelName);
		Assert.Equal(0, SoundKit.instance.backgroundSound.Volume);

		// With level 2 unlocked, Play opens the level select aimed at level 2 instead and keeps
		// the music up.
		GameModel.instance.UnlockedLevel = 2;
		OpenTitle(false);
		PressPlay();
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		Assert.Equal(2, GameModel.instance.levelSelectTo);
		Assert.True(SoundKit.instance.backgroundSound.Volume > 0.5f);
	}

	[Fact]
	public void LockedBoxesStayShutATapOnAnOpenOnePlaysItAndAWinPlaysTheUnlock()
	{
		GameModel.instance.UnlockedLevel = 1;
		GameModel.instance.SetStarred(0, WorldType.Darkworld);
		// Level 1 (index 0) is won and starred, and the select opens in unlock mode from 0 to 1,
		// so box 1 starts locked and the animation opens it.
		GameModel.instance.GotoLevelSelect(LevelSelectMode.Unlock, 0, 1);
		Run(0.05f);
		List<LevelBox> boxes = Engine.Find<LevelBox>().FindAll(b => b.gameObject.activeSelf);
		Assert.Equal(LevelDatabase.Get.levels.Count, boxes.Count);
		Assert.True(boxes[0].starIcon.gameObject.activeSelf);
		Assert.True(boxes[1].isLocked);
		// Box 2 is the next to open: its lock is half shown and its connector line drawn, unlike
		// box 3 further on.
		Assert.Equal(0.5f, boxes[2].lockIcon.Alpha);
		Assert.True(boxes[2].connectorLineFade.gameObject.activeSelf);
		Assert.True(boxes[3].isLocked);
		Assert.False(boxes[3].connectorLineFade.gameObject.activeSelf);
		Assert.True(boxes[boxes.Count - 1].testLevelIcon.activeSelf);

		// A tap during the unlock animation must not start a level.
		Touch(0, 0);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		Run(2.1f);
		Assert.False(boxes[1].isLocked);
		Assert.Equal(0, boxes[1].lockIcon.Alpha);
		// A tap at (150, 0) is also expected to leave the level select in place.
		Touch(150, 0);
		Assert.Equal("LevelSelect", Application.loadedLevelName);

		// A 100-unit drag up scrolls the boxes with the finger, moving box 0 more than 50 up, and
		// the release after it is not taken as a tap on a box.
		Vector3 start = boxes[0].transform.position;
		Input.mousePosition = Camera.main.WorldToScreenPoint(start);
		Input.SetMouseButton(0, true);
		Run(0.1f);
		Input.mousePosition = Camera.main.WorldToScreenPoint(start + new Vector3(0, 100, 0));
		Run(0.5f);
		Input.SetMouseButton(0, false);
		Run(0.05f);
		Assert.True(boxes[0].transform.position.y > start.y + 50);
		Assert.Equal("LevelSelect", Application.loadedLevelName);

		// A tap on the now open box 1 loads the game on level2, index 1.
		Touch(boxes[1].transform.position.x, boxes[1].transform.position.y);
		Run(0.05f);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal("level2", Level.levelName);
	}

	[Fact]
	public void WinningTheLastLevelTurnsTheTitleToTheLightWorldAndItsInversionQuadTweensIn()
	{
		GameModel.instance.UnlockedLevel = 6;
		GameModel.instance.UnlockedLightLevel = 1;
		// With 6 dark levels and 1 light level open, watertrap is won by standing on its exit at
		// (45, 0).
		Play("watertrap");
		Place(45, 0);
		Run(3.6f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		LevelBox testBox = Engine.Find<LevelBox>().FindLast(b => b.gameObject.activeSelf);
		Assert.True(testBox.testLevelIcon.activeSelf);
		Assert.False(testBox.starIcon.gameObject.activeSelf || testBox.lockIcon.gameObject.activeSelf);

		// The next first visit finds the light world; the inversion quad starts above its rest
		// place and tweens to zero within 1.1 s.
		OpenTitle(true);
		Run(0.05f);
		Assert.Equal(WorldType.Lightworld, GameModel.instance.CurrentWorldType);
		InversionQuad quad = Engine.Find<InversionQuad>()[0];
		Assert.True(quad.targetRenderer.enabled);
		Assert.True(quad.targetTransform.localPosition.y > 1);
		Run(1.1f);
		Assert.Equal(Vector3.zero, quad.targetTransform.localPosition);

		// Two taps skip the two splash screens before PressPlay.
		Touch(0, 0);
		Run(0.1f);
		Touch(0, 0);
		PressPlay();
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		List<LevelBox> boxes = Engine.Find<LevelBox>().FindAll(b => b.gameObject.activeSelf);
		// In the light world box 1 is open, while box 2 is open in the dark world but
		// light-locked, since UnlockedLightLevel is 1.
		Assert.False(boxes[1].isLocked || boxes[1].isLightLocked);
		Assert.False(boxes[2].isLocked);
		Assert.True(boxes[2].isLightLocked);
	}
}
