/*
 * Wraps a string-keyed dictionary, the shape Json.Deserialize gives for a JSON object, with typed
 * getters and setters that read and write straight through to it. The struct holds only a
 * reference, so copies of a JsonObject share one dictionary, and a wrapper from GetObject edits
 * the nested dictionary inside its parent. FromJSON builds a wrapper from text, and ToJSON
 * serializes the current dictionary back out.
 */
using System;
using System.Collections.Generic;

namespace MiniJSON {

	/// <summary>
	/// JSON Object class. Use instead of Dictionary<string, object> and call FromJSON(json) to create one from JSON text.
	/// </summary>
	public struct JsonObject {
		public Dictionary<string, object> dictionary;

		public JsonObject (Dictionary<string, object> dictionary) {
			this.dictionary = dictionary;
		}

		/// <summary>
		/// The as cast leaves dictionary null when the value is not a Dictionary&lt;string,
		/// object&gt;, such as a number taken from a list, and any later call then throws
		/// NullReferenceException.
		/// </summary>
		public JsonObject (object dictionary) {
			this.dictionary = dictionary as Dictionary<string, object>;
		}

		public bool Contains (string name) {
			return dictionary.ContainsKey(name);
		}

		/// <summary>
		/// Convert.ToInt32 accepts any convertible number, such as a parsed long or double, and
		/// rounds a double like 2.5 to 2. A missing key throws KeyNotFoundException.
		/// </summary>
		public int GetInt (string name) {
			return System.Convert.ToInt32(dictionary[name]);
		}

		/// <summary>
		/// The default is used only when the key is absent, so a key holding null returns 0.
		/// </summary>
		public int GetInt (string name, int defaultValue) {
			return dictionary.ContainsKey(name) ? GetInt(name) : defaultValue;
		}

		public void SetInt (string name, int val) {
			dictionary[name] = val;
		}

		/// <summary>
		/// This is a direct cast, so a stored value that is not a bool throws InvalidCastException.
		/// </summary>
		public bool GetBool (string name) {
			return (bool)dictionary[name];
		}

		public bool GetBool (string name, bool defaultValue) {
			return dictionary.ContainsKey(name) ? GetBool(name) : defaultValue;
		}

		public void SetBool (string name, bool val) {
			dictionary[name] = val;
		}

		public float GetFloat (string name) {
			return System.Convert.ToSingle(dictionary[name]);
		}

		public float GetFloat (string name, float defaultValue) {
			return dictionary.ContainsKey(name) ? GetFloat(name) : defaultValue;
		}

		public void SetFloat (string name, float val) {
			dictionary[name] = val;
		}

		/// <summary>
		/// The as cast returns null for a value that is not a string instead of throwing.
		/// </summary>
		public string GetString (string name) {
			return dictionary[name] as string;
		}

		public string GetString (string name, string defaultValue) {
			return dictionary.ContainsKey(name) ? GetString(name) : defaultValue;
		}

		public void SetString (string name, string val) {
			dictionary[name] = val;
		}

		public JsonObject GetObject (string name) {
			return new JsonObject (dictionary[name] as Dictionary<string, object>);
		}

		/// <summary>
		/// With create set, an empty dictionary is inserted first, so writes through the returned
		/// wrapper land in this object. Without create, a missing key throws.
		/// </summary>
		public JsonObject GetObject (string name, bool create) {
			if (!Contains(name) && create) {
				dictionary[name] = new Dictionary<string, object>();
			}
			return GetObject(name);
		}

		public void SetObject (string name, JsonObject val) {
			// Stores the same dictionary instance, so later edits made through val also appear
			// here.
			dictionary[name] = val.dictionary;
		}

		public List<object> GetList (string name) {
			return dictionary[name] as List<object>;
		}

		// Allocates a new list on every call; do not use it repeatedly every frame.
		public List<JsonObject> GetObjectListAlloc (string name) {
			List<JsonObject> list = new List<JsonObject>();
			// loop through list
			foreach (object l in GetList(name)) {
				list.Add(new JsonObject(l));
			}
			return list;
		}

		public void SetList (string name, List<object> val) {
			dictionary[name] = val;
		}

		public bool Remove (string name) {
			if (dictionary.ContainsKey(name)) {
				dictionary.Remove(name);
				return true;
			}
			return false;
		}

		// Convert back to JSON
		public string ToJSON () {
			return Json.Serialize(dictionary);
		}

		// Deserialize from JSON
		public static JsonObject FromJSON (string json) {
			// A JSON root that is not an object gives a wrapper whose dictionary is null.
			return new JsonObject(Json.Deserialize (json) as Dictionary<string, object>);
		}

	}

}
