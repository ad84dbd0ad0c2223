// Stand-in for the Unity engine's player loop, which is not here, and its static classes. Engine
// runs for the host (host/) and the tests: the frame loop (Start, FixedUpdate and the physics step,
// Update, coroutines, Invoke, destroys), scenes and their loading, the lifecycle messages (Awake,
// OnEnable, Start, OnDisable, OnDestroy), SendMessage's delivery, Instantiate, and reports of the
// log, played sounds and scene loads. Also here: Time, Input and KeyCode, SystemLanguage,
// Application (the language read from LANG), SleepTimeout, Screen, Debug (to the log), Gizmos
// (drawing nothing) and Camera (orthographic, one pixel a unit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool building, inFrame;
		internal static string pendingScene;
		public static int frameCount;
		public static bool quitRequested;

		public static event Action<string> OnLog;
		public static event Action<AudioSource> OnSound;
		public static event Action<string> OnSceneLoaded;

		internal static void Log(string line) => OnLog?.Invoke(line);
		internal static void Played(AudioSource source) => OnSound?.Invoke(source);

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		/// <summary>Every live component of type T, on active and inactive objects.</summary>
		public static List<T> Find<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list;
		}

		/// <summary>Destroys every object, kept ones too, and starts time, input and randomness afresh.</summary>
		public static void Reset()
		{
			foreach (GameObject o in objects.ToArray()) if (o.transform.parentField == null) DestroyNow(o);
			objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); unstarted.Clear();
			Time.Reset();
			Input.Reset();
			Physics2D.overlaps.Clear();
			Physics2D.colliders.Clear();
			Random.generator = new System.Random(1);
			pendingScene = null;
			quitRequested = false;
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds * 60); i > 0 && !quitRequested; i--) Step();
		}

		/// <summary>One frame: Start, fixed steps with physics, Update, coroutines and Invoke, destroys, scene loads.</summary>
		public static void Step()
		{
			inFrame = true;
			frameCount++;
			Time.Advance();
			StartPhase();
			while (Time.fixedTimeField + Time.fixedDeltaTime <= Time.timeField)
			{
				Time.fixedTimeField += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Broadcast("FixedUpdate");
				Physics2D.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			StartPhase();
			Broadcast("Update");
			RunCoroutines();
			foreach (var call in invokes.ToArray())
			{
				if (call.time > Time.time) continue;
				invokes.Remove(call);
				if (call.owner && call.owner.gameObject.activeInHierarchy) Send(call.owner, call.method, null);
			}
			ProcessDestroys();
			Input.EndFrame();
			inFrame = false;
			if (pendingScene != null) LoadScene();
		}

		static bool Runs(Component c) => c is MonoBehaviour b && !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

		// Start runs before the first FixedUpdate or Update, also for what a Start creates.
		static void StartPhase()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (MonoBehaviour b in unstarted.ToArray())
				{
					if (b.destroyed) unstarted.Remove(b);
					if (!Runs(b)) continue;
					unstarted.Remove(b);
					b.started = any = true;
					Send(b, "Start", null);
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (Component c in components.ToArray())
				if (Runs(c) && ((MonoBehaviour)c).started) Send(c, message, null);
		}

		static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
			return methods[(type, name, args)] = found;
		}

		/// <summary>Calls the named method on the component, or on every MonoBehaviour of the object; true when one had it.</summary>
		internal static bool Send(Object target, string message, object arg)
		{
			if (target is GameObject go)
			{
				bool any = false;
				foreach (Component c in go.components.ToArray()) any |= Send(c, message, arg);
				return any;
			}
			if (!(target is MonoBehaviour) || target.destroyed) return false;
			MethodInfo m = Method(target.GetType(), message, arg == null ? 0 : 1);
			if (m == null) return false;
			try { m.Invoke(target, arg == null ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogError(target.GetType().Name + "." + message + ": " + e.InnerException); }
			return true;
		}

		/// <summary>A component comes alive on an active object: Awake, then OnEnable if it is enabled.</summary>
		internal static void Wake(Component c)
		{
			if (!(c is Behaviour b)) return;
			if (!b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour mb) unstarted.Add(mb);
				Send(b, "Awake", null);
			}
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable", null);
		}

		/// <summary>The object's tree turns active or inactive in the hierarchy.</summary>
		internal static void SetLive(GameObject go, bool live)
		{
			if (building) return;
			foreach (Component c in go.components.ToArray())
			{
				if (live) Wake(c);
				else if (c is Behaviour b && b.awoken)
				{
					if (b.enabled) Send(b, "OnDisable", null);
					coroutines.ForEach(co => { if (co.owner == c) co.done = true; });
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) SetLive(child.gameObject, live);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			if (!co.routine.MoveNext()) { co.done = true; return; }
			co.waitingFor = co.routine.Current;
			co.frame = frameCount;
			if (co.waitingFor is WaitForSeconds w) co.resumeAt = Time.timeField + w.seconds;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (co.frame == frameCount) continue;
				if (co.waitingFor is WaitForSeconds && Time.timeField < co.resumeAt - 1e-6) continue;
				if (co.waitingFor is Coroutine inner && !inner.done) continue;
				try { Advance(co); }
				catch (Exception e) { co.done = true; Debug.LogError("coroutine of " + co.owner.GetType().Name + ": " + e); }
			}
			coroutines.RemoveAll(co => co.done);
		}

		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (!o.destroyed) DestroyNow(o);
			}
		}

		// Every component of the tree gets its OnDisable and OnDestroy before any of them is gone.
		internal static void DestroyNow(Object o)
		{
			var doomed = new List<Component>();
			Collect(o, doomed);
			foreach (Component c in doomed)
			{
				if (!(c is Behaviour b) || !b.awoken) continue;
				if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable", null);
				Send(b, "OnDestroy", null);
			}
			foreach (Component c in doomed)
			{
				c.destroyed = true;
				if (o is GameObject) c.gameObject.destroyed = true;
				c.gameObject.components.Remove(c);
				components.Remove(c);
				if (c is Collider2D col) Physics2D.colliders.Remove(col);
				coroutines.ForEach(co => { if (co.owner == c) co.done = true; });
			}
			if (o is GameObject go)
			{
				go.transform.parentField?.children.Remove(go.transform);
				objects.RemoveAll(x => x.destroyed);
			}
		}

		static void Collect(Object o, List<Component> doomed)
		{
			if (!(o is GameObject go)) { doomed.Add((Component)o); return; }
			foreach (Transform child in go.transform.children) Collect(child.gameObject, doomed);
			doomed.AddRange(go.components);
		}

		internal static void LoadLevel(string name)
		{
			pendingScene = name;
			if (!inFrame) LoadScene();
		}

		static void LoadScene()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject o in objects.ToArray())
				if (o.transform.parentField == null && !o.keep && !o.destroyed) DestroyNow(o);
			Application.loadedLevelName = name;
			int first = objects.Count;
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			foreach (GameObject o in objects.GetRange(first, objects.Count - first))
				if (o.transform.parentField == null && o.activeSelf) SetLive(o, true);
			OnSceneLoaded?.Invoke(name);
		}

		/// <summary>Instantiate: copies the tree, its components field by field, pointing references inside it at the copies.</summary>
		internal static GameObject Clone(GameObject original, Action<Transform> place)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = CopyTree(original, map);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			place?.Invoke(copy.transform);
			if (!building && copy.activeSelf) SetLive(copy, true);
			return copy;
		}

		static GameObject CopyTree(GameObject o, Dictionary<object, object> map)
		{
			var copy = new GameObject(o.name + (map.Count == 0 ? "(Clone)" : "")) { tag = o.tag, layer = o.layer, activeField = o.activeField };
			map[o] = copy;
			map[o.transform] = copy.transform;
			Transform t = copy.transform;
			(t.localPosition, t.localRotation, t.localScale) = (o.transform.localPosition, o.transform.localRotation, o.transform.localScale);
			foreach (Component c in o.components)
				if (!(c is Transform)) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in o.transform.children)
			{
				Transform childCopy = CopyTree(child.gameObject, map).transform;
				childCopy.parentField = t;
				t.children.Add(childCopy);
			}
			return copy;
		}

		// Like Unity's serializer: the public fields of scripts, every field of the engine's own components.
		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			// Scripts get every public field copied whatever its type, delegates included and
			// rebound by Remap, while their private fields are never copied. Unity's serializer
			// leaves delegates and [NonSerialized] fields unset on the clone, and it does copy
			// private fields marked [SerializeField].
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic || t.Assembly == typeof(Engine).Assembly) f.SetValue(to, Remap(f.GetValue(from), map));
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Delegate d)
			{
				Delegate result = null;
				foreach (Delegate part in d.GetInvocationList())
					result = Delegate.Combine(result, part.Target != null && map.TryGetValue(part.Target, out object target)
						? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part);
				return result;
			}
			if (value is IList list && (value is Array || value.GetType().IsGenericType))
			{
				IList copy = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType());
				for (int i = 0; i < list.Count; i++)
					if (value is Array) copy[i] = Remap(list[i], map); else copy.Add(Remap(list[i], map));
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		internal static double timeField, fixedTimeField, realTime;
		internal static bool inFixedStep;
		static float frameDelta;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float time => (float)timeField;
		public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
		public static float realtimeSinceStartup => (float)realTime;

		internal static void Advance()
		{
			// Each frame lasts exactly a sixtieth of a second times timeScale, whatever
			// targetFrameRate holds. In Unity, deltaTime is the measured length of the last frame.
			frameDelta = timeScale / 60f;
			timeField += frameDelta;
			// realtimeSinceStartup counts simulated frames, a sixtieth each, rather than reading
			// the wall clock as Unity does, so real time spent between frames never shows in it.
			realTime += 1 / 60.0;
		}

		internal static void Reset()
		{
			timeField = fixedTimeField = realTime = 0;
			frameDelta = 0;
			timeScale = 1;
		}
	}

	public enum KeyCode { Escape, Space, LeftShift, A, D, R, S, W, UpArrow, DownArrow, LeftArrow, RightArrow }

	/// <summary>Input is state that the host sets between frames; Down and Up hold for one frame.</summary>
	public static class Input
	{
		static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
		const int Mouse = 1000;
		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key) => held.Contains((int)key);
		public static bool GetKeyDown(KeyCode key) => down.Contains((int)key);
		public static bool GetKeyUp(KeyCode key) => up.Contains((int)key);
		public static bool anyKeyDown => down.Count > 0;
		public static bool GetMouseButton(int button) => held.Contains(Mouse + button);
		public static bool GetMouseButtonDown(int button) => down.Contains(Mouse + button);
		public static bool GetMouseButtonUp(int button) => up.Contains(Mouse + button);

		public static void SetKey(KeyCode key, bool pressed) => Set((int)key, pressed);
		public static void SetMouseButton(int button, bool pressed) => Set(Mouse + button, pressed);

		static void Set(int code, bool pressed)
		{
			if (pressed ? held.Add(code) : held.Remove(code)) (pressed ? down : up).Add(code);
		}

		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
	}

	public enum SystemLanguage { English, French, German, Italian, Portuguese, Spanish, Japanese, Unknown }

	public static class Application
	{
		static readonly string[] codes = { "en", "fr", "de", "it", "pt", "es" };
		public static string loadedLevelName;
		public static int targetFrameRate;
		/// <summary>
		/// Both values are fixed here. In Unity, isPlaying is false in the editor outside play
		/// mode, and isEditor is true there.
		/// </summary>
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static void LoadLevel(string name) => Engine.LoadLevel(name);
		public static void Quit() => Engine.quitRequested = true;

		/// <summary>Read from LANG, as "fr_FR.UTF-8"; Unknown for a language the game has no text in.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
				int i = Array.IndexOf(codes, lang.Length >= 2 ? lang.Substring(0, 2) : lang);
				return i < 0 ? SystemLanguage.Unknown : (SystemLanguage)i;
			}
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain fields with a fixed 1024 by 768 default that the stub never updates,
		/// where Unity's read-only properties report the window's real size. sleepTimeout is only
		/// stored and changes nothing.
		/// </summary>
		public static int width = 1024, height = 768;
		public static int sleepTimeout;
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log(message?.ToString());
		/// <summary>
		/// Warnings go to the log exactly like plain messages, with no marker. Unity records them
		/// as a separate warning log type.
		/// </summary>
		public static void LogWarning(object message) => Engine.Log(message?.ToString());
		public static void LogError(object message) => Engine.Log("error: " + message);
		/// <summary>
		/// Draws nothing in this stub. Unity draws the line in the Scene view for the given
		/// duration.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary>Orthographic: one screen pixel is one world unit, the main camera at the screen's centre.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// Takes the first MainCamera-tagged camera on an active object even when its enabled flag
		/// is false. Unity's Camera.main only returns an enabled camera.
		/// </summary>
		public static Camera main => Engine.Find<Camera>().Find(c => c.CompareTag("MainCamera") && c.gameObject.activeInHierarchy);

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(p.x - Screen.width / 2f + c.x, p.y - Screen.height / 2f + c.y, p.z + c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(p.x - c.x + Screen.width / 2f, p.y - c.y + Screen.height / 2f, p.z - c.z);
		}
	}
}
