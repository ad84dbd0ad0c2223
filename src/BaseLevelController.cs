using UnityEngine;

/// <summary>
/// A level: levelName is its file under Resources/Levels. Scripted levels override Init, which
/// LevelBuilder calls once the level's objects exist.
/// </summary>
public class BaseLevelController : MonoBehaviour
{
	public GameController gameController;
	public string levelName;

	public virtual void Init()
	{
	}
}
