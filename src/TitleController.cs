/*
 * Runs the title scene. Awake starts the music and hides everything, and Start launches
 * IntroSequence. On the first visit of the session, that sequence fades a logo splash and a
 * sound-info screen in and out. It then shows the title over a loaded level, with staggered sound
 * bursts from the letters, and fades in the play button. Play fades to black and sends a new
 * player into the game and others to level select.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleController : MonoBehaviour
{
	public tk2dSprite fader;
    public tk2dTextMesh playButtonText;

	public LevelBuilder levelBuilder;
	public BaseLevelController titleLevel;
	public List<TitleSoundGenerator> soundGenerators;

	public GameObject titleObject;
    public GameObject soundInfoObject;
    public GameObject logoSplashObject;

	public TweenSettings splashFadeIn;
	public TweenSettings splashFadeOut;
    public TweenSettings soundInfoFadeIn;
    public TweenSettings soundInfoFadeOut;

	public float delayBetweenLetters = 0.2f;
	public float delayBeforeButton = 3f;

    private bool skipFade;

	public AudioClip backgroundAudioClip;
    /// <summary>
    /// Static, so it survives scene reloads until PlaySequence clears it; later visits skip the
    /// splash screens and the world reset.
    /// </summary>
    private static bool firstTime = true;

	public float continueTimeScaler = 0.5f;
	private int tapCount = 0;
    public float audioFadeInTime = 10f;

	private void Awake()
	{
		Application.targetFrameRate = 60;

		// On the first visit, a player who has finished the dark world starts in the light world.
		if (TitleController.firstTime && GameModel.instance.HasCompletedDarkWorld)
		{
			GameModel.instance.CurrentWorldType = WorldType.Lightworld;
		}

		// Disable the phone's screen saver
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Passing the clip that is already playing only fades it in, so returning here doesn't
		// restart the track.
		BGM.Play(backgroundAudioClip, true, audioFadeInTime);

		soundInfoObject.SetActive(false);
        logoSplashObject.SetActive(false);
        titleObject.SetActive(false);

		foreach (TitleSoundGenerator sg in soundGenerators)
		{
			// Generators stay idle until TitleSequence has given them spawn points and a stagger.
			sg.enabled = false;
		}
	}

    private void Start()
    {
        GameModel.instance.startedFromTitle = true;
        playButtonText.Alpha = 0;

        StartCoroutine(IntroSequence());
    }

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.LogWarning("Exiting");
			Application.Quit();
		}
	}

    public IEnumerator IntroSequence()
	{
		yield return new WaitForSeconds(0.3f);

        if (firstTime)
        {
            //Show logo splash screen
            yield return StartCoroutine(FadeObjectSequence(logoSplashObject, splashFadeIn, splashFadeOut));

            yield return StartCoroutine(FadeObjectSequence(soundInfoObject, soundInfoFadeIn, soundInfoFadeOut));
        }

		//Show the title screen
		yield return StartCoroutine(TitleSequence());
	}

    private IEnumerator FadeObjectSequence(GameObject obj, TweenSettings fadeIn, TweenSettings fadeOut)
	{
        // Reset per object, so skipping the splash doesn't skip the sound-info screen too.
        skipFade = false;

		//Show logo splash
		obj.SetActive(true);

		//Fade logo splash in/out
		obj.FadeOutSprites(0f, GoEaseType.ExpoOut); //Always fade to zero right away
		yield return new WaitForSeconds(fadeIn.delay);
		obj.FadeInSprites(fadeIn.duration, fadeIn.easeType);

		float startTime = Time.time;
		// Holds through the fade-in plus the fade-out delay; e.g. 1 and 2 hold for 3 seconds. A
		// skip hides the object at once, with no fade-out.
		while ((Time.time - startTime) < fadeIn.duration + fadeOut.delay && !skipFade)
		{
			yield return 0;
		}

        if (!skipFade)
        {
		    obj.FadeOutSprites(fadeOut.duration, fadeOut.easeType);
		    yield return new WaitForSeconds(fadeOut.duration);
        }		

		//Hide logo splash
		obj.SetActive(false);
	}

    public void SkipSplashScreen()
    {
        skipFade = true;      
    }

	public IEnumerator TitleSequence()
	{
		InitSocial();

		//Show the title content
		titleObject.SetActive(true);

		fader.Alpha = 0;
		fader.gameObject.SetActive(true);

		//Load the level
		levelBuilder.LoadLevel(titleLevel, WorldType.Darkworld, false);

		// The button ignores taps until it has faded in.
		playButtonText.collider.enabled = false;
		yield return new WaitForSeconds(1f);

		for (var i = 0; i < soundGenerators.Count; i++)
		{
			TitleSoundGenerator sg = soundGenerators[i];

			//Show soundwaves that spawn waves from the title letters
			sg.enabled = true;
			// Looks up objects named prefix plus 0 to 19; missing numbers are skipped.
			for (var j = 0; j < 20; j++)
			{
				if (levelBuilder.HasNamedObject(sg.prefix + j))
				{
					GameObject go = levelBuilder.GetNamedObject(sg.prefix + j);
					sg.SpawnPoints.Add(go.transform);
				}
			}

			// Adds a stagger per generator; with 0.2, the third generator gets 0.4 seconds more.
			sg.timeUntilBurst += delayBetweenLetters * i;
		}

		yield return new WaitForSeconds(delayBeforeButton);

		playButtonText.TweenAlpha(1, 3f, GoEaseType.CubicInOut);
		playButtonText.collider.enabled = true;
	}


	public void Play()
	{
        StartCoroutine(PlaySequence());
    }

	private IEnumerator PlaySequence()
	{
		playButtonText.collider.enabled = false;
        // Stops any running fade-in tween on the button text.
        Go.killAllTweensWithTarget(playButtonText);

		//Disable the soundwaves
		foreach (TitleSoundGenerator sg in soundGenerators)
		{
			sg.gameObject.SetActive(false);
		}

		fader.gameObject.SetActive(true);
		fader.TweenAlpha(1, 2f, GoEaseType.CubicOut);
		// Music fades only for a brand-new player; others keep it playing into level select.
		if (GameModel.instance.UnlockedLevel == 0)
		{
			BGM.FadeOut(2);
		}

        yield return new WaitForSeconds(2f);

        firstTime = false;

        if (GameModel.instance.UnlockedLevel == 0 )
		{
			GameModel.instance.GotoGame();
		}
		else
		{
			if (GameModel.instance.HasCompletedDarkWorld)
			{
				// Level select opens with light-world progress once the dark world is complete.
				GameModel.instance.GotoLevelSelect(LevelSelectMode.Select, 0, GameModel.instance.UnlockedLightLevel);
			}
			else
			{
				GameModel.instance.GotoLevelSelect(LevelSelectMode.Select, 0, GameModel.instance.UnlockedLevel);
			}
		}
	}

	private void SkipSoundCheck()
	{
        skipFade = true;
	}

	private void OnTapCheat()
	{
		tapCount++;

		if (tapCount == 5)
		{
		}
	}



	private void InitSocial()
	{
	}
}
