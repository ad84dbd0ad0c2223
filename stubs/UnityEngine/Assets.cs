// Stand-in for UnityEngine's audio, rendering, Resources and PlayerPrefs. There is no sound device
// and nothing is drawn: a played sound is reported to the host, renderers only keep their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		/// <summary>A blank placeholder clip of the given length.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, pan, time;
		public bool loop;
		bool playing;
		double startedAt;

		/// <summary>
		/// After Play, a source with no clip counts as playing in this stub, while Unity plays
		/// nothing and reports false.
		/// </summary>
		public bool isPlaying => playing && (loop || clip == null ||
			(Time.realtimeSinceStartup - startedAt) * Mathf.Abs(pitch) + time < clip.length);

		public void Play()
		{
			playing = true;
			startedAt = Time.realtimeSinceStartup;
			Engine.Played(this);
		}

		public void Stop() => playing = false;
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public Material sharedMaterial = new Material();
		/// <summary>
		/// These bounds are an empty box at the transform's position, unlike Unity, where they
		/// enclose what the renderer draws in world space.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class MeshRenderer : Renderer { }

	public static class Resources
	{
		/// <summary>A file under Resources/ beside the program: ".asset" is a ScriptableObject as JSON, anything else a TextAsset.</summary>
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
			if (files.Length == 0) return null;
			string text = File.ReadAllText(files[0]);
			if (!files[0].EndsWith(".asset")) return new TextAsset { name = path, text = text };
			JsonElement root = JsonDocument.Parse(text).RootElement;
			string script = root.GetProperty("m_Script").GetString();
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				if (assembly.GetType(script) is Type type) return (Object)Read(root, type);
			return null;
		}

		static object Read(JsonElement e, Type t)
		{
			if (t == typeof(string)) return e.GetString();
			if (t == typeof(bool)) return e.GetBoolean();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt32());
			if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
			if (typeof(IList).IsAssignableFrom(t))
			{
				Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
				foreach (JsonElement i in e.EnumerateArray()) list.Add(Read(i, item));
				if (!t.IsArray) return list;
				Array array = Array.CreateInstance(item, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			object o = Activator.CreateInstance(t);
			foreach (JsonProperty p in e.EnumerateObject())
				t.GetField(p.Name)?.SetValue(o, Read(p.Value, t.GetField(p.Name).FieldType));
			return o;
		}
	}

	/// <summary>Kept in PlayerPrefs.json in the working folder, so a later run goes on from here.</summary>
	public static class PlayerPrefs
	{
		const string File = "PlayerPrefs.json";
		static Dictionary<string, int> values;

		static Dictionary<string, int> Values => values ??= System.IO.File.Exists(File)
			? JsonSerializer.Deserialize<Dictionary<string, int>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			// Each change is written to the file at once, unlike Unity, which writes PlayerPrefs
			// to disk on Save or when the application quits.
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
	}
}
