// Stand-in for GoKit: Go.to tweens named fields and properties of any object by reflection, eased,
// advanced every frame in scaled time.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// This stub has only these five ease types, while GoKit defines many more.
/// </summary>
public enum GoEaseType { Linear, ExpoIn, ExpoOut, CubicOut, CubicInOut }

public class GoTweenConfig
{
	internal readonly List<(string name, object value, bool relative)> properties = new List<(string, object, bool)>();
	internal GoEaseType easeType;
	internal float delay;
	internal Action<GoTween> complete;

	public GoTweenConfig floatProp(string name, float value, bool isRelative = false) { properties.Add((name, value, isRelative)); return this; }
	public GoTweenConfig vector3Prop(string name, Vector3 value, bool isRelative = false) { properties.Add((name, value, isRelative)); return this; }
	public GoTweenConfig setEaseType(GoEaseType ease) { easeType = ease; return this; }
	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig onComplete(Action<GoTween> action) { complete = action; return this; }
}

public class GoTween
{
	internal object target;
	internal float duration, elapsed;
	internal GoTweenConfig config;
	internal bool done;
	object[] from;

	public void destroy() => done = true;

	static float Ease(GoEaseType ease, float t) => ease switch
	{
		GoEaseType.ExpoIn => t == 0 ? 0 : MathF.Pow(2, 10 * (t - 1)),
		GoEaseType.ExpoOut => t == 1 ? 1 : 1 - MathF.Pow(2, -10 * t),
		GoEaseType.CubicOut => 1 - MathF.Pow(1 - t, 3),
		GoEaseType.CubicInOut => t < 0.5f ? 4 * t * t * t : 1 - MathF.Pow(-2 * t + 2, 3) / 2,
		_ => t
	};

	object Get(string name) => target.GetType().GetProperty(name) is PropertyInfo p ? p.GetValue(target) : target.GetType().GetField(name).GetValue(target);

	void Set(string name, object value)
	{
		if (target.GetType().GetProperty(name) is PropertyInfo p) p.SetValue(target, value);
		else target.GetType().GetField(name).SetValue(target, value);
	}

	internal void Tick(float dt)
	{
		elapsed += dt;
		if (elapsed < config.delay) return;
		if (from == null) from = config.properties.ConvertAll(p => Get(p.name)).ToArray();
		float t = duration > 0 ? Mathf.Clamp01((elapsed - config.delay) / duration) : 1, e = Ease(config.easeType, t);
		for (int i = 0; i < from.Length; i++)
		{
			var (name, value, relative) = config.properties[i];
			if (value is float f) Set(name, Mathf.Lerp((float)from[i], relative ? (float)from[i] + f : f, e));
			else Set(name, Vector3.Lerp((Vector3)from[i], relative ? (Vector3)from[i] + (Vector3)value : (Vector3)value, e));
		}
		if (t < 1) return;
		done = true;
		config.complete?.Invoke(this);
	}
}

public class Go : MonoBehaviour
{
	static Go instance;
	readonly List<GoTween> tweens = new List<GoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (instance == null)
		{
			instance = new GameObject("Go").AddComponent<Go>();
			DontDestroyOnLoad(instance);
		}
		var tween = new GoTween { target = target, duration = duration, config = config };
		instance.tweens.Add(tween);
		return tween;
	}

	public static void killAllTweensWithTarget(object target) => instance?.tweens.ForEach(t => { if (t.target == target) t.done = true; });

	void Update()
	{
		foreach (GoTween tween in tweens.ToArray())
		{
			if (tween.target is UnityEngine.Object o && o == null) tween.done = true;
			if (!tween.done) tween.Tick(Time.deltaTime);
		}
		tweens.RemoveAll(t => t.done);
	}
}
