// Replacement for NGUI 3.6: Localization, the key -> text dictionary of the current language.
// Only the "one dictionary per language" form is supported (no Localization.csv): a language is selected
// with Set(name, dictionary), or loaded on first use from the TextAsset Resources/<language> holding
// "key = value" lines. The language name is remembered in PlayerPrefs "Language", as NGUI does.

using System.Collections.Generic;
using UnityEngine;

static public class Localization
{
	static bool localizationHasBeenSet = false;
	static string mLanguage;
	static Dictionary<string, string> mOldDictionary = new Dictionary<string, string>();

	/// <summary>The current language. Setting a new one loads Resources/&lt;language&gt; if present.</summary>
	static public string language
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage))
			{
				mLanguage = PlayerPrefs.GetString("Language", "English");
				LoadAndSelect(mLanguage);
			}
			return mLanguage;
		}
		set
		{
			if (mLanguage != value)
			{
				mLanguage = value;
				LoadAndSelect(value);
			}
		}
	}

	static bool LoadAndSelect (string value)
	{
		localizationHasBeenSet = true;
		if (string.IsNullOrEmpty(value)) return false;

		TextAsset asset = Resources.Load<TextAsset>(value);
		if (asset != null)
		{
			Set(value, asset.bytes);
			return true;
		}
		// Keep the dictionary that was there (NGUI keeps an old-style dictionary when the file is missing).
		return mOldDictionary.Count > 0;
	}

	/// <summary>Selects the language from "key = value" text.</summary>
	static public void Set (string languageName, byte[] bytes)
	{
		ByteReader reader = new ByteReader(bytes);
		Set(languageName, reader.ReadDictionary());
	}

	/// <summary>Selects the language with its dictionary.</summary>
	static public void Set (string languageName, Dictionary<string, string> dictionary)
	{
		mLanguage = languageName;
		PlayerPrefs.SetString("Language", mLanguage);
		mOldDictionary = dictionary ?? new Dictionary<string, string>();
		localizationHasBeenSet = true;
	}

	/// <summary>The text for the key in the current language, or the key itself when there is none.</summary>
	static public string Get (string key)
	{
		if (!localizationHasBeenSet) language = PlayerPrefs.GetString("Language", "English");
		if (key == null) return null;

		string val;
		if (mOldDictionary.TryGetValue(key, out val)) return val;
		return key;
	}

	[System.Obsolete("Use Localization.Get instead")]
	static public string Localize (string key) { return Get(key); }
}
