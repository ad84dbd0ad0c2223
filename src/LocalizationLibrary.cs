using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every text of the game in every supported language; the Resources asset "LocalizationLibrary".
/// </summary>
public class LocalizationLibrary : ScriptableObject
{
	[System.Serializable]
	public class Entry
	{
		public string key;
		public SystemLanguage language;
		public string value;
	}

	public List<Entry> entries = new List<Entry>();

	/// <summary>
	/// A key with no text in the language gives the key itself.
	/// </summary>
	public string GetValue(string key, SystemLanguage language)
	{
		foreach (Entry entry in entries)
		{
			if (entry.key == key && entry.language == language)
			{
				return entry.value;
			}
		}
		return key;
	}
}
