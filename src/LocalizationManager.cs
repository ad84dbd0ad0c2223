/*
 * Static access to localized strings: the LocalizationLibrary asset is loaded from Resources on
 * first use, and GetValue looks a key up in the current language, which defaults to English.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationManager
{
    private const SystemLanguage DEFAULT_LANGUAGE = SystemLanguage.English;

    private static SystemLanguage currentLanguage = DEFAULT_LANGUAGE;

    /// <summary>
    /// Only these languages pass the CurrentLanguage setter.
    /// </summary>
    public static List<SystemLanguage> supportedLanguages = new List<SystemLanguage>
    {
        SystemLanguage.English,
        SystemLanguage.French,
        SystemLanguage.German,
        SystemLanguage.Italian,
        SystemLanguage.Portuguese,
        SystemLanguage.Spanish,
    };

	public static List<string> supportedLanguageCodes = new List<string>
	{
		"en", // English
		"es", // Spanish
		"fr", // French
		"de", // German
		"pt", // Portugese
		"it", // Italian
	};

	private static LocalizationLibrary _library;
	public static LocalizationLibrary Library
	{
		get
		{
			if (_library == null)
			{
				// If the asset is missing or of another type, the result is null and the next
				// access tries the load again.
				_library = Resources.Load("LocalizationLibrary") as LocalizationLibrary;
			}
			return _library;
		}
	}

	public static string GetValue(string key)
	{
		return Library.GetValue(key, currentLanguage);
	}

    public static SystemLanguage CurrentLanguage
    {
        get { return currentLanguage; }
        set
        {
            // Unsupported languages, such as Japanese, log a warning and select English.
            if (supportedLanguages.Contains(value))
            {
                currentLanguage = value;
            }
            else
            {
                Debug.LogWarning("language '" + value + "' not supported. falling back to english.");
                currentLanguage = SystemLanguage.English;
            }

        }
    }
}
