using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the Game scene: builds the current level, starts the player at its start, shows the
/// level's texts, pauses, and ends the level in a win or starts it again after a death.
/// </summary>
public class GameController : MonoBehaviour
{
	public PlayerController player;
	public LevelBuilder level;
	public BaseLevelController levelController;
	public RenderOptions renderOptions;
	public CameraShaker cameraShaker;
	public GameObject pauseButton;
	public TutorialText tutorialTextMesh;
	public ScreenFlasher screenFlasher;
	public IntroText introText;
	public float winFadeDuration = 1f;

	public bool IsPaused
	{
		get { return Time.timeScale == 0; }
	}

	void Start()
	{
		levelController.levelName = LevelDatabase.Get.levels[GameModel.instance.currentLevel];
		StartLevel();
		StartCoroutine(LevelTextSequence());
	}

	void StartLevel()
	{
		level.LoadLevel(levelController, GameModel.instance.CurrentWorldType, true);
		Marker start = level.markers["start"];
		player.Init(start.position, start.rotation);
		player.rigidbody2D.velocity = Vector2.zero;
		pauseButton.SetActive(true);
		foreach (FootstepGenerator footsteps in level.footstepGenerators)
		{
			footsteps.Init();
		}
	}

	/// <summary>
	/// A level file may carry intro text, shown before the player can move, then tutorial text and
	/// the movement the tutorial hand shows.
	/// </summary>
	IEnumerator LevelTextSequence()
	{
		string intro = level.levelData.GetString("intro", null);
		if (intro != null)
		{
			player.inputEnabled = false;
			yield return StartCoroutine(introText.ShowTextSequence(intro));
			player.inputEnabled = true;
		}
		string tutorial = level.levelData.GetString("tutorial", null);
		if (tutorial != null)
		{
			tutorialTextMesh.SetTutorialText(tutorial, false, level.levelData.GetFloat("tutorialHold", -1));
		}
		if (level.levelData.Contains("hand"))
		{
			List<object> hand = level.levelData.GetList("hand");
			player.tutorialHand.movement = new Vector2(System.Convert.ToSingle(hand[0]), System.Convert.ToSingle(hand[1]));
		}
	}

	// Called by the pause button.
	public void TogglePause()
	{
		Time.timeScale = IsPaused ? 1 : 0;
	}

	/// <summary>
	/// Opens the next level of the current world, keeps the star when treasure was taken, and goes
	/// on to the level select.
	/// </summary>
	public void WinLevel()
	{
		GameModel model = GameModel.instance;
		int index = model.currentLevel;
		bool isLightWorld = model.CurrentWorldType == WorldType.Lightworld;
		int unlocked = isLightWorld ? model.UnlockedLightLevel : model.UnlockedLevel;
		int next = Mathf.Max(unlocked, index + 1);
		if (isLightWorld)
		{
			model.UnlockedLightLevel = next;
		}
		else
		{
			model.UnlockedLevel = next;
		}
		if (player.collectedTreasure)
		{
			model.SetStarred(index, model.CurrentWorldType);
		}
		// Rocks held, or the level's rock pickups taken and thrown, unlock them.
		if (player.rockCount > 0 || level.levelData.Contains("rocks") && level.rockPickups.Count == 0)
		{
			model.HasUnlockedRocks = true;
		}
		StartCoroutine(WinSequence(unlocked, next));
	}

	IEnumerator WinSequence(int from, int to)
	{
		pauseButton.SetActive(false);
		screenFlasher.FadeIn(Color.black, winFadeDuration);
		yield return new WaitForSeconds(winFadeDuration);
		GameModel.instance.GotoLevelSelect(LevelSelectMode.Unlock, from, to);
	}

	/// <summary>
	/// Ends a death with the screen flash and starts the level again.
	/// </summary>
	public void LoseLevel()
	{
		screenFlasher.FlashColor(renderOptions.deathColor);
		StartLevel();
	}
}
