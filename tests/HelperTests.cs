/*
 * Checks the game's small helpers: localized text and its language fallback, the object pool,
 * bounds anchoring, followers and constant movers, real-time waits, distance-based audio, the JSON
 * wrapper and background music fades. Several tests build their objects by hand instead of loading
 * a scene. Each then runs the engine so that each component's frame code has taken effect before
 * the asserts.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using Xunit;

public class HelperTests : GameTest
{
	/// <summary>
	/// Returns the added component, not the object; the object is named after the type and placed
	/// at (x, y, 0).
	/// </summary>
	static T Make<T>(float x = 0, float y = 0) where T : Component
	{
		var o = new GameObject(typeof(T).Name);
		o.transform.position = new Vector3(x, y, 0);
		return o.AddComponent<T>();
	}

	[Fact]
	public void TextsComeInTheCurrentLanguageAndAnUnsupportedOneFallsBackToEnglish()
	{
		LocalizationManager.CurrentLanguage = SystemLanguage.French;
		Assert.Equal("Des pierres ! Lance-les pour faire du bruit au loin.", "pickup_rocks".Localize());

		// Japanese is expected to be refused: English stays current, a "not supported" line is
		// logged, and the lookup gives the English text.
		LocalizationManager.CurrentLanguage = SystemLanguage.Japanese;
		Assert.Equal(SystemLanguage.English, LocalizationManager.CurrentLanguage);
		Assert.StartsWith("Rocks!", "pickup_rocks".Localize());
		Assert.Contains(logs, l => l.Contains("not supported"));
	}

	[Fact]
	public void ObjectPoolReusesWhatIsPutBackAndGrowsWhenEmpty()
	{
		var prefab = new GameObject("Bullet");
		prefab.SetActive(false);
		var holder = new GameObject("Pool");
		// The holder stays inactive until prefab and size are set, so the pool already has its
		// size of 2 when it starts up on activation.
		holder.SetActive(false);
		var pool = holder.AddComponent<ObjectPool>();
		(pool.prefab, pool.initialPoolSize) = (prefab, 2);
		holder.SetActive(true);
		Assert.Equal(2, pool.currentPoolSize);

		GameObject first = pool.GetObject();
		Assert.True(first.activeSelf);
		pool.GetObject();
		// Only two objects were pooled, so the third GetObject finds the pool empty and makes a
		// new clone, the third made, hence the suffix 3.
		GameObject third = pool.GetObject();
		Assert.Equal("Bullet(Clone) 3", third.name);
		Assert.Equal(0, pool.currentPoolSize);

		// A returned object is deactivated and handed out again before any new clone is made.
		pool.PutObject(first);
		Assert.False(first.activeSelf);
		Assert.Same(first, pool.GetObject());
	}

	[Fact]
	public void AnchorToBoundsPlacesItselfOnTheRenderersBoundsOnlyWhenAllowedAtRuntime()
	{
		var a = Make<MeshRenderer>(0, 0);
		var b = Make<MeshRenderer>(10, 4);
		var anchor = Make<AnchorToBounds>(-5, -5);
		anchor.objects = new List<GameObject> { a.gameObject, b.gameObject };
		anchor.offset = new Vector3(0, 1, 0);
		// While onlyInEditor keeps its initial value, the anchor must stay at (-5, -5) as the game
		// runs.
		Run(0.1f);
		Assert.Equal(new Vector3(-5, -5, 0), anchor.transform.position);

		anchor.onlyInEditor = false;
		Run(0.1f);
		// x 5 lies midway between the renderers at x 0 and x 10, and y 1 is the offset of 1 above
		// the lower renderer at y 0.
		Assert.Equal(new Vector3(5, 1, 0), anchor.transform.position);
	}

	[Fact]
	public void CopyPositionFollowsItsTargetAndConstantMovementMovesPerSecond()
	{
		var mover = Make<ConstantMovement>();
		mover.movement = new Vector3(3, 0, 0);
		var follower = new GameObject("Follower").AddComponent<CopyPosition>();
		follower.target = mover.transform;
		Run(2);
		// At 3 units a second for 2 seconds x reaches 6; the range allows for frame steps.
		Assert.InRange(mover.transform.position.x, 5.9f, 6.1f);
		Assert.Equal(mover.transform.position, follower.transform.position);
	}

	[Fact]
	public void RealTimeWaitFinishesWhileTimeIsStopped()
	{
		var host = Make<ConstantMovement>();
		bool done = false;
		host.StartCoroutine(Wait(CoroutineUtil.WaitForRealSeconds(1), () => done = true));
		// Game time is stopped, so only a wait counted in real seconds can finish: not yet at 0.9
		// s, done by 1.1 s, while Time.time stays 0.
		Time.timeScale = 0;
		Run(0.9f);
		Assert.False(done);
		Run(0.2f);
		Assert.True(done);
		Assert.Equal(0, Time.time);
	}

	/// <summary>
	/// Steps the inner wait to its end, passing on what it yields, and only then runs the callback,
	/// so done marks the moment the wait finished.
	/// </summary>
	static IEnumerator Wait(IEnumerator wait, System.Action then)
	{
		while (wait.MoveNext()) yield return wait.Current;
		then();
	}

	[Fact]
	public void AudioRangeGivesVolumeByDistanceAndPanBySide()
	{
		var range = new AudioRange(10, 30);
		// Full volume is expected up to 10 and none past 30; 20 lies halfway between them and
		// gives 0.5.
		Assert.Equal(1, range.GetVolume(5));
		Assert.Equal(0.5f, range.GetVolume(20));
		Assert.Equal(0, range.GetVolume(40));
		Assert.Equal(-0.5f, range.GetPan(-20));
		Assert.Equal(0, range.GetPan(5));
	}

	[Fact]
	public void JsonObjectRoundTripsThroughTextWithDefaultsForMissingKeys()
	{
		var json = new JsonObject(new Dictionary<string, object>());
		json.SetInt("count", 3);
		json.SetFloat("speed", 1.5f);
		json.SetBool("on", true);
		json.SetString("name", "rock");
		// GetObject with true creates the missing child, so its key survives the trip through
		// text.
		json.GetObject("child", true).SetInt("depth", 2);

		JsonObject back = JsonObject.FromJSON(json.ToJSON());
		Assert.Equal(3, back.GetInt("count"));
		Assert.Equal(1.5f, back.GetFloat("speed"));
		Assert.True(back.GetBool("on"));
		Assert.Equal("rock", back.GetString("name"));
		Assert.Equal(2, back.GetObject("child").GetInt("depth"));
		// Absent keys give the default passed in, but GetObject with false throws instead of
		// creating the child.
		Assert.Equal(7, back.GetInt("missing", 7));
		Assert.Equal("none", back.GetString("missing", "none"));
		Assert.Throws<KeyNotFoundException>(() => back.GetObject("missing", false));
		// Text whose top level is an array, not an object, leaves dictionary null.
		Assert.Null(JsonObject.FromJSON("[1, 2]").dictionary);
	}

	[Fact]
	public void BackgroundMusicFadesTheSameClipInAndANullClipOut()
	{
		Make<SoundKit>();
		// The short run lets the new SoundKit finish its start-up before BGM uses it.
		Run(0.02f);
		AudioClip music = Scenes.Clip("bgm_test");
		BGM.Play(music, true, 1);
		Run(1.1f);
		SoundKit.SKSound sound = SoundKit.instance.backgroundSound;
		Assert.Equal(1, sound.Volume);

		BGM.FadeOut(1);
		Run(1.1f);
		Assert.Equal(0, sound.Volume);
		// Playing the same clip again after a fade-out fades it back in without starting it anew,
		// so it counts as started only once.
		BGM.Play(music, true, 1);
		Run(1.1f);
		Assert.Single(sounds, "bgm_test");
		Assert.Equal(1, sound.Volume);

		// A null clip fades the music out and drops it, leaving HasMusic false.
		BGM.Play(null);
		Run(2.1f);
		Assert.False(BGM.HasMusic);
		Assert.Equal(0, sound.Volume);

		BGM.Play(music, false);
		// FadeOut with true drops the music at once, so the next Play starts the clip again: three
		// starts in all.
		BGM.FadeOut(1, true);
		Assert.False(BGM.HasMusic);
		BGM.Play(music, false);
		Assert.Equal(3, sounds.FindAll(s => s == "bgm_test").Count);
	}
}
