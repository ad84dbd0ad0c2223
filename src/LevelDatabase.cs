using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's levels in order, by their file names; the Resources asset "LevelDatabase".
/// </summary>
public class LevelDatabase : ScriptableObject
{
	public List<string> levels = new List<string>();
	public string testLevel;

	private static LevelDatabase database;

	public static LevelDatabase Get
	{
		get
		{
			if (database == null)
			{
				database = Resources.Load("LevelDatabase") as LevelDatabase;
			}
			return database;
		}
	}
}
