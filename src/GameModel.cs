using UnityEngine;

/// <summary>
/// The game's progress, kept in PlayerPrefs, the world and level being played, and the way between
/// the scenes. One instance for the whole run.
/// </summary>
public class GameModel
{
	public static readonly GameModel instance = new GameModel();

	public event System.Action OnWorldChange;

	public bool startedFromTitle;
	public int currentLevel;
	public LevelSelectMode levelSelectMode;
	public int levelSelectFrom;
	public int levelSelectTo;

	private WorldType currentWorldType = WorldType.Darkworld;

	private GameModel()
	{
		// The game starts in the system's language.
		LocalizationManager.CurrentLanguage = Application.systemLanguage;
	}

	public WorldType CurrentWorldType
	{
		get { return currentWorldType; }
		set
		{
			if (currentWorldType == value)
			{
				return;
			}
			currentWorldType = value;
			if (OnWorldChange != null)
			{
				OnWorldChange();
			}
		}
	}

	// The highest open level of the dark world; every level below it has been won.
	public int UnlockedLevel
	{
		get { return PlayerPrefs.GetInt("UnlockedLevel"); }
		set { PlayerPrefs.SetInt("UnlockedLevel", value); }
	}

	public int UnlockedLightLevel
	{
		get { return PlayerPrefs.GetInt("UnlockedLightLevel"); }
		set { PlayerPrefs.SetInt("UnlockedLightLevel", value); }
	}

	public bool HasUnlockedRocks
	{
		get { return PlayerPrefs.GetInt("UnlockedRocks") == 1; }
		set { PlayerPrefs.SetInt("UnlockedRocks", value ? 1 : 0); }
	}

	public bool HasCompletedDarkWorld
	{
		get
		{
			// The test level is always open, so it is not one to win.
			LevelDatabase database = LevelDatabase.Get;
			return UnlockedLevel >= database.levels.Count - (database.levels.Contains(database.testLevel) ? 1 : 0);
		}
	}

	public bool IsStarred(int level, WorldType world)
	{
		return PlayerPrefs.GetInt(world + "Star" + level) == 1;
	}

	public void SetStarred(int level, WorldType world)
	{
		PlayerPrefs.SetInt(world + "Star" + level, 1);
	}

	public void GotoGame()
	{
		Application.LoadLevel("Game");
	}

	/// <summary>
	/// In Unlock mode the boxes after from, up to to, play their unlock.
	/// </summary>
	public void GotoLevelSelect(LevelSelectMode mode, int from, int to)
	{
		levelSelectMode = mode;
		levelSelectFrom = from;
		levelSelectTo = to;
		Application.LoadLevel("LevelSelect");
	}
}
