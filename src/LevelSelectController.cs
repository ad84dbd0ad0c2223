using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lays out a box per level, joined to the one before, with the level after the last open one
/// hidden behind a faded connector. A drag swipes the row sideways; a tap on an open box plays it.
/// </summary>
public class LevelSelectController : MonoBehaviour
{
	public GameObject levelBoxPrefab;
	public float boxSpacing = 150f;
	public float swipeDamping = 4f;
	public float unlockDuration = 1f;

	private float swipeVX;
	private float lastTouchX;
	private List<LevelBox> boxes = new List<LevelBox>();

	// The speed, in units per second, at which a drag moves the boxes sideways.
	public float SwipeVX
	{
		get { return swipeVX; }
	}

	void Start()
	{
		GameModel model = GameModel.instance;
		bool isLightWorld = model.CurrentWorldType == WorldType.Lightworld;
		int unlocked = isLightWorld ? model.UnlockedLightLevel : model.UnlockedLevel;
		List<string> levels = LevelDatabase.Get.levels;
		Transform previous = null;

		for (int i = 0; i < levels.Count; i++)
		{
			GameObject boxObject = Instantiate(levelBoxPrefab) as GameObject;
			boxObject.name = levels[i];
			boxObject.transform.parent = transform;
			boxObject.transform.localPosition = new Vector3(i * boxSpacing, 0, 0);
			LevelBox box = boxObject.GetComponent<LevelBox>();
			box.levelSelect = this;
			box.connection = previous;
			boxObject.SetActive(true);
			box.Init(levels[i], i, i);

			if (levels[i] == LevelDatabase.Get.testLevel)
			{
				box.MakeTestLevel();
			}
			else
			{
				box.SetLocked(i > model.UnlockedLevel);
				box.SetStarred(model.IsStarred(i, WorldType.Darkworld));
				box.SetLightLocked(!model.HasCompletedDarkWorld || i > model.UnlockedLightLevel);
				box.SetLightStarred(model.IsStarred(i, WorldType.Lightworld));
				if (i == unlocked + 1)
				{
					box.MakeHidden();
					box.UseFadedConnector();
				}
			}
			boxes.Add(box);
			previous = boxObject.transform;
		}

		transform.position = new Vector3(-model.levelSelectTo * boxSpacing, 0, 0);
		if (model.levelSelectMode == LevelSelectMode.Unlock)
		{
			for (int i = model.levelSelectFrom + 1; i <= model.levelSelectTo && i < boxes.Count; i++)
			{
				// The test box is always open and takes no unlock.
				if (levels[i] != LevelDatabase.Get.testLevel)
				{
					StartCoroutine(UnlockSequence(boxes[i], isLightWorld));
				}
			}
		}
	}

	IEnumerator UnlockSequence(LevelBox box, bool isLightWorld)
	{
		if (isLightWorld)
		{
			box.SetLightLocked(true);
			yield return StartCoroutine(box.UnlockSequence(unlockDuration, true));
			box.SetLightLocked(false);
		}
		else
		{
			box.SetLocked(true);
			yield return StartCoroutine(box.UnlockSequence(unlockDuration, false));
			box.SetLocked(false);
		}
	}

	void Update()
	{
		float touchX = Input.mousePosition.x;
		if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && Time.deltaTime > 0)
		{
			swipeVX = (touchX - lastTouchX) / Time.deltaTime;
		}
		else if (!Input.GetMouseButton(0))
		{
			swipeVX = Mathf.Lerp(swipeVX, 0, swipeDamping * Time.deltaTime);
		}
		lastTouchX = touchX;
		transform.position += new Vector3(swipeVX * Time.deltaTime, 0, 0);
	}

	public void OnSelectLevel(int index)
	{
		GameModel.instance.currentLevel = index;
		GameModel.instance.GotoGame();
	}
}
