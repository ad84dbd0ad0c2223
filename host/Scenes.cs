// The part of the Unity editor: the scenes Title, Game and LevelSelect and their prefabs, built as
// the editor would hold them, with the fields it would set. Art is blank; sounds are named
// placeholder clips.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Builders set game, level and title, and nothing here clears them, so after a later scene loads
/// they still point at what an earlier builder made. State reads them.
/// </summary>
public static class Scenes
{
	public const int PlayerLayer = 9;
	/// <summary>
	/// Filled on demand by Clip and never cleared, so it outlives scene loads.
	/// </summary>
	static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Roots made by Prefab. IsPrefab checks an object and each of its parents against this set,
	/// which is never cleared.
	/// </summary>
	static readonly HashSet<GameObject> prefabs = new HashSet<GameObject>();
	public static GameController game;
	public static LevelBuilder level;
	public static TitleController title;

	/// <summary>
	/// Main checks the command-line scene against these keys, and Register hands each pair to the
	/// engine.
	/// </summary>
	public static readonly Dictionary<string, System.Action> builders = new Dictionary<string, System.Action>
	{
		["Title"] = BuildTitle, ["Game"] = BuildGame, ["LevelSelect"] = BuildLevelSelect,
	};

	public static void Register()
	{
		foreach (KeyValuePair<string, System.Action> scene in builders) Engine.RegisterScene(scene.Key, scene.Value);
	}

	// The same name gives the same clip in every scene, as one asset would.
	public static AudioClip Clip(string name, float seconds = 0.5f)
	{
		// The first request for a name fixes its length: seconds × 44100 mono samples at 44100 Hz.
		// Clip("title_pulse") gives 22050 samples and Clip("title_music", 60) gives 2,646,000. A
		// later call with other seconds returns the first clip.
		if (!clips.TryGetValue(name, out AudioClip clip)) clips[name] = clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		return clip;
	}

	/// <summary>
	/// One clip per name, in the order given, through Clip's cache.
	/// </summary>
	static List<AudioClip> Clips(params string[] names) => new List<string>(names).ConvertAll(n => Clip(n));

	/// <summary>
	/// With a null parent the local position is the world position. z is always 0.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		var o = new GameObject(name);
		o.transform.parent = parent;
		o.transform.localPosition = new Vector3(x, y, 0);
		return o;
	}

	// A sprite or text mesh, with the MeshRenderer that tk2d draws with.
	static T Visual<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
	{
		GameObject o = Obj(name, parent, x, y);
		o.AddComponent<MeshRenderer>();
		return o.AddComponent<T>();
	}

	// A prefab is an inactive object that the scene's scripts copy.
	static GameObject Prefab(string name)
	{
		GameObject o = Obj(name);
		// Copies made from an inactive object start inactive too, so whoever copies a prefab must
		// activate the copy, as CreateEnemy does.
		o.SetActive(false);
		prefabs.Add(o);
		return o;
	}

	public static bool IsPrefab(GameObject o)
	{
		// Walks up from the object through its parents, so children of a prefab, such as a
		// LevelBox's icons, count too. Copies made from a prefab are not in the set, so Main lists
		// their buttons.
		for (Transform t = o.transform; t != null; t = t.parent) if (prefabs.Contains(t.gameObject)) return true;
		return false;
	}

	static tk2dUIItem Button(GameObject o, float width, float height)
	{
		// The box collider and the tk2dUIItem go on the same object. Callers subscribe to the
		// returned item's events.
		o.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		return o.AddComponent<tk2dUIItem>();
	}

	static TweenSettings Tween(float duration, GoEaseType ease, float delay) => new TweenSettings { duration = duration, easeType = ease, delay = delay };

	// Sound, touch, the camera and the light world's inversion quad, which every scene has.
	static Transform Basics()
	{
		Obj("SoundKit").AddComponent<SoundKit>();
		Obj("tk2dUIManager").AddComponent<tk2dUIManager>();
		GameObject camera = Obj("Main Camera");
		// The tag is what lets Camera.main find this camera. Program's touch command converts
		// through Camera.main.
		camera.tag = "MainCamera";
		// At z = -10 the camera looks onto the z = 0 plane where Obj puts everything.
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
		var quad = Obj("InversionQuad", camera.transform, 0, 0).AddComponent<InversionQuad>();
		quad.offTransform = Obj("Off", quad.transform, 0, Screen.height).transform;
		quad.targetTransform = Obj("Quad", quad.transform).transform;
		quad.targetRenderer = quad.targetTransform.gameObject.AddComponent<MeshRenderer>();
		// Returned so that BuildGame can parent screen-fixed objects to the camera.
		return camera.transform;
	}

	static LevelBuilder Level(string name)
	{
		GameObject o = Obj(name);
		// Each call replaces the static level with this builder. State reads that field.
		o.tag = Tags.Level;
		level = o.AddComponent<LevelBuilder>();
		level.renderOptions = o.AddComponent<RenderOptions>();
		// The same two-second mover_loop clip is used in every scene.
		level.options.movingObjectSound = Clip("mover_loop", 2);
		return level;
	}

	static void BuildTitle()
	{
		Basics();
		LevelBuilder builder = Level("TitleLevel");
		title = Obj("TitleController").AddComponent<TitleController>();
		title.levelBuilder = builder;
		// The title level's controller sits on the builder's own object. Its levelName "title"
		// names the file under Resources/Levels.
		title.titleLevel = builder.gameObject.AddComponent<BaseLevelController>();
		title.titleLevel.levelName = "title";
		title.backgroundAudioClip = Clip("title_music", 60);
		title.fader = Visual<tk2dSprite>("Fader");
		title.fader.gameObject.SetActive(false);

		title.logoSplashObject = Obj("LogoSplash");
		title.soundInfoObject = Obj("SoundInfo");
		// Both splash objects get a button the size of the screen, so a touch anywhere calls
		// SkipSplashScreen.
		foreach (GameObject splash in new[] { title.logoSplashObject, title.soundInfoObject })
		{
			Visual<tk2dSprite>("Image", splash.transform);
			Button(splash, Screen.width, Screen.height).OnClick += title.SkipSplashScreen;
		}
		title.splashFadeIn = title.soundInfoFadeIn = Tween(1, GoEaseType.CubicOut, 0.2f);
		title.splashFadeOut = title.soundInfoFadeOut = Tween(1, GoEaseType.CubicInOut, 1.5f);

		title.titleObject = Obj("Title");
		Visual<tk2dSprite>("Logo", title.titleObject.transform);
		// The Play text sits 200 units below the title's origin. Its 120 × 40 button calls
		// title.Play.
		title.playButtonText = Visual<tk2dTextMesh>("Play", title.titleObject.transform, 0, -200);
		title.playButtonText.text = "Play";
		Button(title.playButtonText.gameObject, 120, 40).OnClick += title.Play;

		title.soundGenerators = new List<TitleSoundGenerator>();
		// Makes Letter0 to Letter2 with prefixes letter0_ to letter2_. All three play the same
		// title_pulse clip after an initial random delay of up to 0.5.
		for (int i = 0; i < 3; i++)
		{
			var generator = Obj("Letter" + i, title.titleObject.transform).AddComponent<TitleSoundGenerator>();
			generator.level = builder;
			generator.prefix = "letter" + i + "_";
			generator.clipToPlay = Clip("title_pulse");
			generator.initialRandomDelay = 0.5f;
			title.soundGenerators.Add(generator);
		}
	}

	/// <summary>
	/// Both enemy prefabs share their clips and speed. Only the big one gets the larger radii and
	/// the wave count. CreateEnemy sets isBigEnemy again from the level file, so in copies the
	/// value set here is overwritten.
	/// </summary>
	static GameObject EnemyPrefab(string name, bool isBigEnemy)
	{
		GameObject o = Prefab(name);
		o.AddComponent<CircleCollider2D>().isTrigger = true;
		var enemy = o.AddComponent<Enemy>();
		enemy.isBigEnemy = isBigEnemy;
		enemy.enemyEatSound = Clip("enemy_eat");
		enemy.bigEnemyAudioClip = Clip("big_enemy_loop", 3);
		enemy.topSpeed = 0.15f;
		// Linear curves: width runs from 0.2 at 0 to 1 at 1, so at 0.5 it gives 0.6. Distance runs
		// straight from 0 to 1.
		enemy.splatterWidthCurve = AnimationCurve.Linear(0, 0.2f, 1, 1);
		enemy.splatterDistCurve = AnimationCurve.Linear(0, 0, 1, 1);
		if (isBigEnemy)
		{
			enemy.engagedRadius = 12;
			enemy.idleRadius = 6;
			enemy.numWaves = 10;
		}
		return o;
	}

	static void BuildGame()
	{
		Transform camera = Basics();
		Obj("Music").AddComponent<BackgroundMusic>();
		// On the camera, so GameController's shakes move the camera around the local position it
		// had at Awake.
		var shaker = camera.gameObject.AddComponent<CameraShaker>();

		GameObject controller = Obj("GameController");
		game = controller.AddComponent<GameController>();
		game.renderOptions = controller.AddComponent<RenderOptions>();
		game.cameraShaker = shaker;
		game.level = Level("Level");
		// Replaces the RenderOptions that Level added, so the level's waves and the game
		// controller share one set.
		game.level.renderOptions = game.renderOptions;
		game.level.gameController = game;
		// A plain BaseLevelController. LoadLevel puts the file's own controller type in its place
		// when the file names one.
		game.levelController = game.level.gameObject.AddComponent<BaseLevelController>();
		// The names matter: CreateEnemy looks prefabs up by name, and "Enemy" is the level file's
		// default.
		game.level.enemyPrefabs.Add(EnemyPrefab("Enemy", false));
		game.level.enemyPrefabs.Add(EnemyPrefab("BigEnemy", true));
		// LevelBuilder.Clips looks ground clips up by name in this list, so level files must use
		// these names.
		game.level.groundSounds = Clips("gravel_left", "gravel_right");

		GameObject footprint = Prefab("Footprint");
		footprint.AddComponent<MeshRenderer>();
		footprint.AddComponent<FootprintController>().sprite = footprint.AddComponent<tk2dSprite>();
		// Twenty Footprint copies are made up front. Each FootprintController hands itself back
		// through level.footprintPool.
		var pool = Obj("FootprintPool").AddComponent<ObjectPool>();
		pool.prefab = footprint;
		pool.initialPoolSize = 20;
		game.level.footprintPool = pool;

		// A child of the camera, 480 right and 350 up from its centre, so it stays at the same
		// place on the screen.
		game.pauseButton = Visual<tk2dSprite>("PauseButton", camera, 480, 350).gameObject;
		Button(game.pauseButton, 40, 40).OnClick += game.TogglePause;
		game.tutorialTextMesh = Obj("TutorialText", camera, 0, -300).AddComponent<TutorialText>();
		game.tutorialTextMesh.gameObject.AddComponent<MeshRenderer>();
		game.tutorialTextMesh.textMesh = game.tutorialTextMesh.gameObject.AddComponent<tk2dTextMesh>();
		game.screenFlasher = Visual<ScreenFlasher>("ScreenFlasher", camera);
		game.screenFlasher.enabled = false;
		game.introText = Obj("IntroText", camera).AddComponent<IntroText>();
		// The TextLine child is the template for each line. Lines are spaced 40 units downward.
		game.introText.textLinePrefab = Visual<tk2dTextMesh>("TextLine", game.introText.transform).gameObject;
		game.introText.lineYSpacing = -40;
		game.introText.characterTweenSettings = Tween(0.3f, GoEaseType.Linear, 0);
		game.introText.characterOutTweenSettings = Tween(0.3f, GoEaseType.Linear, 0);

		GameObject rock = Prefab("Rock");
		rock.AddComponent<Rock>().hitSound = Clip("rock_hit");

		GameObject playerObject = Obj("Player");
		playerObject.tag = Tags.Player;
		playerObject.layer = PlayerLayer;
		// A drag of 20 makes the player's body slow down fast once no force pushes it.
		playerObject.AddComponent<Rigidbody2D>().drag = 20;
		playerObject.AddComponent<CircleCollider2D>().radius = 1;
		var player = game.player = playerObject.AddComponent<PlayerController>();
		player.gameController = game;
		player.rockPrefab = rock;
		player.distanceBetweenFootsteps = 0.35f;
		player.distanceBetweenSneakFootsteps = 0.6f;
		player.tapVolumeCurve = AnimationCurve.Linear(0, 0.3f, 1, 1);
		player.tapSounds = Clips("tap_soft", "tap_medium", "tap_hard");
		player.tapSoundCutoffs = new List<float> { 0.3f, 0.7f };
		player.leftFootstepSounds = Clips("step_left_1", "step_left_2");
		player.rightFootstepSounds = Clips("step_right_1", "step_right_2");
		player.waterFootstepSounds = Clips("water_step_1", "water_step_2");
		(player.throwSound, player.pickupSound, player.trapSound, player.switchSound) = (Clip("throw"), Clip("pickup"), Clip("trap"), Clip("switch"));
		(player.crushDeathSound, player.trapDeathSound, player.monsterDeathSound) = (Clip("crush_death"), Clip("trap_death"), Clip("monster_death"));
		(player.crushedSound, player.monsterSound, player.rockThrowSound) = (Clip("crushed"), Clip("monster_loop", 2), Clip("rock_throw"));
		(player.waterEnterSound, player.waterExitSound, player.treasureSound) = (Clip("water_enter"), Clip("water_exit"), Clip("treasure"));
		player.touchInput = playerObject.AddComponent<PlayerTouchInput>();
		// Each input component is given the player it drives.
		player.touchInput.player = player;
		player.controllerInput = playerObject.AddComponent<PlayerControllerInput>();
		player.controllerInput.player = player;
		player.tutorialHand = Visual<TutorialHand>("TutorialHand", camera);
		player.tutorialHand.player = player;
	}

	/// <summary>
	/// The LevelBox gets its rigidbody, with drag 5, and both spring joints. The UI item's press,
	/// click and release events go to its handlers.
	/// </summary>
	static GameObject LevelBoxPrefab()
	{
		GameObject o = Prefab("LevelBox");
		o.AddComponent<Rigidbody2D>().drag = 5;
		tk2dUIItem item = Button(o, 100, 100);
		var box = o.AddComponent<LevelBox>();
		item.OnDown += box.OnPress;
		item.OnClick += box.OnClick;
		item.OnRelease += box.OnRelease;
		box._rigidbody = o.GetComponent<Rigidbody2D>();
		box.uiItem = item;
		box.leftJoint = o.AddComponent<SpringJoint2D>();
		box.rightJoint = o.AddComponent<SpringJoint2D>();
		box.connectorLine = Visual<tk2dSprite>("Connector", o.transform);
		box.connectorLineFade = Visual<tk2dSprite>("ConnectorFade", o.transform);
		box.background = Visual<tk2dSprite>("Background", o.transform);
		box.outline = Visual<tk2dSlicedSprite>("Outline", o.transform);
		// A 4-unit border on every side of the sliced outline.
		box.outline.SetBorder(4, 4, 4, 4);
		box.lockIcon = Visual<tk2dSprite>("Lock", o.transform);
		box.starIcon = Visual<tk2dSprite>("Star", o.transform);
		box.lightLockIcon = Visual<tk2dSprite>("LightLock", o.transform);
		box.lightStarIcon = Visual<tk2dSprite>("LightStar", o.transform);
		box.titleText = Visual<tk2dTextMesh>("Title", o.transform);
		box.lightTitleText = Visual<tk2dTextMesh>("LightTitle", o.transform);
		box.testLevelIcon = Visual<tk2dSprite>("TestLevelIcon", o.transform).gameObject;
		return o;
	}

	static void BuildLevelSelect()
	{
		Basics();
		Obj("Music").AddComponent<BackgroundMusic>().audioClip = Clip("title_music", 60);
		// The level select makes its boxes from this prefab.
		Obj("LevelSelect").AddComponent<LevelSelectController>().levelBoxPrefab = LevelBoxPrefab();
	}

	/// <summary>One line: time, scene, level, player, waves, footprints, enemies, progress, world, pause and tutorial text.</summary>
	public static string State()
	{
		// Time is shown to two decimals and positions to one.
		var s = new StringBuilder($"t={Time.time:F2} scene={Application.loadedLevelName}");
		// Present only once a Title or Game scene has been built. waves is the count of the
		// builder's live sound waves.
		if (level != null) s.Append($" level={level.levelName} waves={level.activeSoundWaves.Count}");
		if (game != null)
		{
			PlayerController p = game.player;
			s.Append($" player=({p.transform.position.x:F1},{p.transform.position.y:F1}) dead={p.isDead} rocks={p.rockCount} footprints={p.footsteps.Count} enemies=[");
			foreach (Enemy e in level.enemies) s.Append($"({e.transform.position.x:F1},{e.transform.position.y:F1}{(e.isEngaged ? " engaged" : "")})");
			// Newlines in the tutorial text become spaces, so the state stays on one line.
			s.Append($"] paused={game.IsPaused} tutorial=\"{game.tutorialTextMesh.textMesh.text.Replace("\n", " ")}\"");
		}
		GameModel model = GameModel.instance;
		// Progress is read from PlayerPrefs through GameModel, which exists in every scene.
		return s.Append($" unlocked={model.UnlockedLevel} light={model.UnlockedLightLevel} world={model.CurrentWorldType}").ToString();
	}
}
