using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the engine afresh with no saved progress and plays the scenes the host builds.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly List<string> sounds = new List<string>();
	protected readonly List<string> logs = new List<string>();

	protected GameTest()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		Scenes.Register();
		GameModel.instance.CurrentWorldType = WorldType.Darkworld;
		GameModel.instance.levelSelectMode = LevelSelectMode.Select;
		GameModel.instance.currentLevel = 0;
		LocalizationManager.CurrentLanguage = SystemLanguage.English;
		Engine.OnSound += OnSound;
		Engine.OnLog += logs.Add;
	}

	public void Dispose()
	{
		Engine.OnSound -= OnSound;
		Engine.OnLog -= logs.Add;
		Engine.Reset();
	}

	void OnSound(AudioSource source) => sounds.Add(source.clip.name);

	protected static PlayerController Player => Scenes.game.player;
	protected static LevelBuilder Level => Scenes.level;

	protected static void Run(float seconds) => Engine.Run(seconds);

	// Runs frames until the condition holds, for at most the given time.
	protected static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (int frames = (int)(seconds * 60); frames > 0 && !condition(); frames--) Engine.Step();
		return condition();
	}

	protected static void Play(string levelName)
	{
		GameModel.instance.currentLevel = LevelDatabase.Get.levels.IndexOf(levelName);
		Application.LoadLevel("Game");
		Run(0.05f);
	}

	protected static void Place(float x, float y) => Player.transform.position = new Vector3(x, y, 0);

	protected static void Key(KeyCode key, float seconds)
	{
		Input.SetKey(key, true);
		Run(seconds);
		Input.SetKey(key, false);
		Run(0.02f);
	}

	// A tap of mouse button 0 at a world point.
	protected static void Touch(float x, float y)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
		Input.SetMouseButton(0, true);
		Run(0.02f);
		Input.SetMouseButton(0, false);
		Run(0.02f);
	}
}
