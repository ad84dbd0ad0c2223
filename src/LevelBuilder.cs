/*
 * Builds a level from its JSON text asset. Each section of the file becomes child objects under a
 * new root, with components added and recorded in the public lists, the markers and the name table
 * that game and level scripts look up. LoadLevel first clears the previous level. It ends by
 * wiring up the level controller, which may be a type the file names, and can initialise it. The
 * builder also sends sound waves out evenly around a point, lets every enemy check each new wave
 * at once, and each frame advances the active waves, dropping those whose Update returns false.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Turns a level file (Resources/Levels) into the level's objects, keeps the lists the game reads,
/// and makes and moves the sound waves.
/// </summary>
public class LevelBuilder : MonoBehaviour
{
	/// <summary>
	/// Handed to pickups, triggers, switches and footstep generators. Footstep generators also read
	/// gameController.player, so it must be set before a level with footsteps loads.
	/// </summary>
	public GameController gameController;
	/// <summary>
	/// Given to every wave that MakeSound makes.
	/// </summary>
	public RenderOptions renderOptions;
	/// <summary>
	/// Supplies maxBounces, lineWidth and waveSpeed to MakeSound, and footstepAudioRange to
	/// footstep generators.
	/// </summary>
	public LevelOptions options = new LevelOptions();
	/// <summary>
	/// CreateEnemy picks a prefab from here by its GameObject name.
	/// </summary>
	public List<GameObject> enemyPrefabs = new List<GameObject>();
	public ObjectPool footprintPool;
	/// <summary>
	/// Level files name ground clips, and Clips finds them here by clip name.
	/// </summary>
	public List<AudioClip> groundSounds = new List<AudioClip>();

	[HideInInspector] public string levelName;
	[HideInInspector] public JsonObject levelData;

	/// <summary>
	/// Each LoadLevel refills these lists and Clear empties them.
	/// </summary>
	[HideInInspector] public List<Enemy> enemies = new List<Enemy>();
	[HideInInspector] public List<ExitPoint> exitPoints = new List<ExitPoint>();
	[HideInInspector] public List<Trap> traps = new List<Trap>();
	[HideInInspector] public List<RockPickup> rockPickups = new List<RockPickup>();
	[HideInInspector] public List<TreasurePickup> treasures = new List<TreasurePickup>();
	[HideInInspector] public List<DeepWater> deepWaters = new List<DeepWater>();
	[HideInInspector] public List<FootstepGenerator> footstepGenerators = new List<FootstepGenerator>();
	/// <summary>
	/// Update advances these waves and removes the finished ones.
	/// </summary>
	[HideInInspector] public List<SoundWave> activeSoundWaves = new List<SoundWave>();
	/// <summary>
	/// Filled from the file's markers by name. GameController looks up "start" here.
	/// </summary>
	[HideInInspector] public Dictionary<string, Marker> markers = new Dictionary<string, Marker>();

	/// <summary>
	/// Every placed object with a name in the file, enemies included. A later object with the same
	/// name replaces the earlier entry.
	/// </summary>
	private Dictionary<string, GameObject> namedObjects = new Dictionary<string, GameObject>();
	/// <summary>
	/// Everything LoadLevel builds sits under this root, so Clear removes a level by destroying it.
	/// </summary>
	private Transform levelRoot;

	/// <summary>
	/// Clears the last level and builds the one named by the controller. A level file that names its
	/// own controller gets that one instead. With initController the controller is initialised.
	/// </summary>
	public void LoadLevel(BaseLevelController levelController, WorldType worldType, bool initController)
	{
		// Clear runs first, so the lists and tables hold only this level's objects.
		Clear();
		levelName = levelController.levelName;
		// Reads Resources/Levels/<levelName>. If no such text asset exists, the cast gives null
		// and reading .text throws.
		levelData = JsonObject.FromJSON((Resources.Load("Levels/" + levelName) as TextAsset).text);
		levelRoot = new GameObject(levelName).transform;
		// A child of this builder, so the level goes when the builder goes.
		levelRoot.parent = transform;

		foreach (JsonObject data in List("walls"))
		{
			// Place has already centred the object on the rect. A rect [0, 0, 4, 2] gives an
			// object at (2, 1) with a 4 × 2 box.
			Place(data, "wall").AddComponent<BoxCollider2D>().size = ReadRect(data, "rect").size;
		}
		foreach (JsonObject data in List("exits"))
		{
			// Exits, traps and water keep their rect in world units for GetSoundArea's Contains
			// checks.
			Add(data, "exit", exitPoints).rect = ReadRect(data, "rect");
		}
		foreach (JsonObject data in List("traps"))
		{
			Add(data, "trap", traps).rect = ReadRect(data, "rect");
		}
		foreach (JsonObject data in List("water"))
		{
			Add(data, "water", deepWaters).rect = ReadRect(data, "rect");
		}
		foreach (JsonObject data in List("rocks"))
		{
			RockPickup pickup = Add(data, "rocks", rockPickups);
			pickup.rect = ReadRect(data, "rect");
			pickup.gameController = gameController;
		}
		foreach (JsonObject data in List("treasure"))
		{
			TreasurePickup treasure = Add(data, "treasure", treasures);
			treasure.rect = ReadRect(data, "rect");
			treasure.gameController = gameController;
		}
		foreach (JsonObject data in List("hidden"))
		{
			GameObject obj = Place(data, "hidden");
			obj.AddComponent<MeshRenderer>();
			obj.AddComponent<HiddenArea>().sprite = obj.AddComponent<tk2dSprite>();
		}
		foreach (JsonObject data in List("triggers"))
		{
			ScriptTrigger trigger = Place(data, "trigger").AddComponent<ScriptTrigger>();
			trigger.rect = ReadRect(data, "rect");
			trigger.gameController = gameController;
		}
		foreach (JsonObject data in List("switches"))
		{
			Switch levelSwitch = Place(data, "switch").AddComponent<Switch>();
			levelSwitch.rect = ReadRect(data, "rect");
			levelSwitch.gameController = gameController;
			foreach (object target in data.GetList("targets"))
			{
				// Targets are kept as name strings.
				levelSwitch.targets.Add((string)target);
			}
		}
		foreach (JsonObject data in List("grounds"))
		{
			Ground ground = Place(data, "ground").AddComponent<Ground>();
			ground.level = this;
			ground.innerRect = ReadRect(data, "inner");
			ground.outerRect = ReadRect(data, "outer");
			// Each named clip is looked up in groundSounds, and a name that isn't there becomes a
			// null entry.
			ground.leftSounds = Clips(data.GetList("left"));
			ground.rightSounds = Clips(data.GetList("right"));
		}
		foreach (JsonObject data in List("shakers"))
		{
			ScreenShaker shaker = Place(data, "shaker").AddComponent<ScreenShaker>();
			shaker.level = this;
			shaker.magnitude = data.GetFloat("magnitude");
			shaker.falloff = data.GetFloat("falloff");
		}
		foreach (JsonObject data in List("footsteps"))
		{
			FootstepGenerator footsteps = Add(data, "footsteps", footstepGenerators);
			footsteps.level = this;
			footsteps.gameController = gameController;
			footsteps.audioRange = options.footstepAudioRange;
			// Reads the player's clip, so gameController.player must be set here.
			footsteps.deathSound = gameController.player.monsterDeathSound;
		}
		foreach (JsonObject data in List("markers"))
		{
			Marker marker = new Marker();
			marker.name = data.GetString("name");
			marker.position = new Vector2(data.GetFloat("x"), data.GetFloat("y"));
			marker.rotation = data.GetFloat("rotation", 0);
			// A marker with a repeated name replaces the earlier one. Rotation defaults to 0.
			markers[marker.name] = marker;
		}
		foreach (JsonObject data in List("objects"))
		{
			Place(data, "object");
		}
		foreach (JsonObject data in List("enemies"))
		{
			// Defaults: prefab "Enemy", with alwaysOn and big both false.
			Enemy enemy = CreateEnemy(data.GetFloat("x"), data.GetFloat("y"), data.GetString("prefab", "Enemy"), data.GetBool("alwaysOn", false), data.GetBool("big", false));
			if (data.Contains("name"))
			{
				enemy.name = data.GetString("name");
				namedObjects[enemy.name] = enemy.gameObject;
			}
		}
		// Movers come last: starting their first waypoint may toggle another named object.
		foreach (JsonObject data in List("movers"))
		{
			GameObject obj = Place(data, "mover");
			obj.AddComponent<BoxCollider2D>().size = ReadRect(data, "rect").size;
			// Each waypoint needs x, y and speed. Its trigger is optional and is null when absent.
			List<JsonObject> points = data.GetObjectListAlloc("waypoints");
			ObjectMoverWaypoint[] waypoints = new ObjectMoverWaypoint[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				waypoints[i] = new ObjectMoverWaypoint();
				waypoints[i].position = new Vector2(points[i].GetFloat("x"), points[i].GetFloat("y"));
				waypoints[i].speed = points[i].GetFloat("speed");
				waypoints[i].triggerName = points[i].GetString("trigger", null);
			}
			obj.AddComponent<ObjectMover>().Init(waypoints, this, obj.transform);
		}
		// The objects named in "off" are toggled once, after every object exists. A name that
		// isn't found logs a warning through GetNamedObject.
		if (levelData.Contains("off"))
		{
			foreach (object name in levelData.GetList("off"))
			{
				Switch.ToggleObject(GetNamedObject((string)name));
			}
		}

		if (levelData.Contains("controller"))
		{
			GameObject obj = new GameObject("controller");
			obj.transform.parent = levelRoot;
			// The type is found by name with Type.GetType. The new controller takes the place of
			// the one passed in for the rest of this call, and it sits under levelRoot, so the
			// next Clear destroys it.
			levelController = obj.AddComponent(System.Type.GetType(levelData.GetString("controller"))) as BaseLevelController;
			levelController.levelName = levelName;
		}
		// Whichever controller is in use gets the game controller, even when Init is skipped.
		levelController.gameController = gameController;
		if (initController)
		{
			levelController.Init();
		}
	}

	// At once, so that the last level's controller is gone before the next one starts.
	void Clear()
	{
		// levelRoot is null before the first load.
		if (levelRoot != null)
		{
			DestroyImmediate(levelRoot.gameObject);
		}
		enemies.Clear();
		exitPoints.Clear();
		traps.Clear();
		rockPickups.Clear();
		treasures.Clear();
		deepWaters.Clear();
		footstepGenerators.Clear();
		activeSoundWaves.Clear();
		markers.Clear();
		namedObjects.Clear();
	}

	List<JsonObject> List(string kind)
	{
		// A missing section reads as an empty list, so every loop in LoadLevel runs without a
		// check.
		return levelData.Contains(kind) ? levelData.GetObjectListAlloc(kind) : new List<JsonObject>();
	}

	static Rect ReadRect(JsonObject data, string name)
	{
		List<object> r = data.GetList(name);
		// The rect is [x, y, width, height]. Convert.ToSingle accepts whatever numeric type the
		// parser produced.
		return new Rect(System.Convert.ToSingle(r[0]), System.Convert.ToSingle(r[1]), System.Convert.ToSingle(r[2]), System.Convert.ToSingle(r[3]));
	}

	List<AudioClip> Clips(List<object> names)
	{
		List<AudioClip> clips = new List<AudioClip>();
		foreach (object clipName in names)
		{
			// An unknown name adds null, so positions in the list still match the file's order.
			clips.Add(groundSounds.Find(clip => clip.name == (string)clipName));
		}
		return clips;
	}

	// A level object at its rect's centre, or at x and y; a named one can be found by its name.
	GameObject Place(JsonObject data, string kind)
	{
		// Named by the file's "name", or by the kind when it has none.
		GameObject obj = new GameObject(data.GetString("name", kind));
		obj.transform.parent = levelRoot;
		// A rect wins over x and y. With neither, the object goes to the origin.
		obj.transform.position = data.Contains("rect") ? (Vector3)ReadRect(data, "rect").center : new Vector3(data.GetFloat("x", 0), data.GetFloat("y", 0), 0);
		if (data.Contains("name"))
		{
			namedObjects[obj.name] = obj;
		}
		return obj;
	}

	T Add<T>(JsonObject data, string kind, List<T> list) where T : Component
	{
		T component = Place(data, kind).AddComponent<T>();
		list.Add(component);
		return component;
	}

	public Enemy CreateEnemy(float x, float y, string prefabName, bool alwaysOn, bool isBigEnemy)
	{
		// Find returns null when no prefab has the given name.
		GameObject obj = Instantiate(enemyPrefabs.Find(prefab => prefab.name == prefabName), new Vector3(x, y, 0), Quaternion.identity) as GameObject;
		obj.transform.parent = levelRoot;
		Enemy enemy = obj.GetComponent<Enemy>();
		enemy.level = this;
		enemy.alwaysOn = alwaysOn;
		enemy.isBigEnemy = isBigEnemy;
		// Copies of the inactive prefab start inactive. The copy is activated only after level,
		// alwaysOn and isBigEnemy are set.
		obj.SetActive(true);
		enemies.Add(enemy);
		return enemy;
	}

	public GameObject GetNamedObject(string name)
	{
		return GetNamedObject(name, false);
	}

	/// <summary>
	/// Null when the level has no such object, with a warning unless it may be missing.
	/// </summary>
	public GameObject GetNamedObject(string name, bool mayBeMissing)
	{
		GameObject obj;
		// A missing name always returns null. mayBeMissing only turns off the warning.
		if (!namedObjects.TryGetValue(name, out obj) && !mayBeMissing)
		{
			Debug.LogWarning("Level " + levelName + " has no object named " + name);
		}
		return obj;
	}

	public bool HasNamedObject(string name)
	{
		return namedObjects.ContainsKey(name);
	}

	public Vector3 GetMarkerPos(string name)
	{
		return markers[name].position;
	}

	public ScriptTrigger GetTrigger(string name)
	{
		return GetNamedObject(name).GetComponent<ScriptTrigger>();
	}

	/// <summary>
	/// The bits of the active exits, traps and deep water at the position.
	/// </summary>
	public uint GetSoundArea(Vector2 position)
	{
		// Bits of overlapping areas combine: if an exit's bit were 1 and a water bit 4, a point in
		// both gives 5. Inactive areas add nothing.
		uint area = 0;
		foreach (ExitPoint exit in exitPoints)
		{
			if (exit.IsActive && exit.rect.Contains(position)) area |= exit.AreaType;
		}
		foreach (Trap trap in traps)
		{
			if (trap.IsActive && trap.rect.Contains(position)) area |= trap.AreaType;
		}
		foreach (DeepWater water in deepWaters)
		{
			if (water.IsActive && water.rect.Contains(position)) area |= water.AreaType;
		}
		return area;
	}

	public void MakeSound(Vector3 position, int numWaves, float lifetime, Color color, Vector2 velocity, SoundType type)
	{
		// These overloads fill in what they leave out: lineWidth and maxBounces from options, zero
		// velocity and zero start offset.
		MakeSound(position, numWaves, lifetime, color, velocity, options.maxBounces, type, options.lineWidth, 0, 0);
	}

	public void MakeSound(Vector3 position, int numWaves, float lifetime, Color color, int maxBounces, SoundType type)
	{
		MakeSound(position, numWaves, lifetime, color, Vector2.zero, maxBounces, type, options.lineWidth, 0, 0);
	}

	public void MakeSound(Vector3 position, int numWaves, float lifetime, Color color, int maxBounces, SoundType type, float lineWidth)
	{
		MakeSound(position, numWaves, lifetime, color, Vector2.zero, maxBounces, type, lineWidth, 0, 0);
	}

	public void MakeSound(Vector3 position, int numWaves, float lifetime, Color color, int maxBounces, SoundType type, float startOffsetMin, float startOffsetMax)
	{
		MakeSound(position, numWaves, lifetime, color, Vector2.zero, maxBounces, type, options.lineWidth, startOffsetMin, startOffsetMax);
	}

	/// <summary>
	/// Sends the waves out evenly around the position, each starting between the two offsets from
	/// it and carrying the emitter's velocity. Monsters hear each new wave at once.
	/// </summary>
	void MakeSound(Vector3 position, int numWaves, float lifetime, Color color, Vector2 velocity, int maxBounces, SoundType type, float lineWidth, float startOffsetMin, float startOffsetMax)
	{
		// A random starting angle, so the fan of waves is turned differently on each call.
		float startAngle = Random.value * Mathf.PI * 2f;
		for (int i = 0; i < numWaves; i++)
		{
			// Evenly spaced: with 4 waves they leave at the start angle and at +90°, +180° and
			// +270°. numWaves 0 makes no waves.
			float angle = startAngle + i * Mathf.PI * 2f / numWaves;
			Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
			SoundWave wave = new SoundWave();
			wave.originalPosition = position;
			// With both offsets 0, the wave starts exactly at the position.
			wave.currentPosition = position + (Vector3)(direction * Random.Range(startOffsetMin, startOffsetMax));
			// The emitter's velocity is added to the outward speed.
			wave.velocity = direction * options.waveSpeed + velocity;
			wave.startTime = Time.time;
			wave.lifetime = wave.maxLifetime = lifetime;
			wave.bouncesLeft = maxBounces;
			wave.lineWidth = wave.originalLineWidth = lineWidth;
			wave.color = wave.lineColor = color;
			wave.renderOptions = renderOptions;
			wave.Type = type;
			activeSoundWaves.Add(wave);
			foreach (Enemy enemy in enemies)
			{
				enemy.CheckSoundCollision(wave);
			}
		}
	}

	void Update()
	{
		// Goes backwards, so that RemoveAt doesn't skip the wave that moves into the freed index.
		for (int i = activeSoundWaves.Count - 1; i >= 0; i--)
		{
			if (!activeSoundWaves[i].Update(this))
			{
				activeSoundWaves.RemoveAt(i);
			}
		}
	}
}
