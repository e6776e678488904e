/*
 * Parses every language TextAsset into a key/value dictionary at Start, then gives Localization
 * the dictionary matching curruntLanguage, swapping it when a popup selection changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetupLocalization : MonoBehaviour
{
	public TextAsset[] languages;
	[HideInInspector] public string curruntLanguage;
	private Dictionary<string, string>[] _cachedLangDictionary;

	void Start()
	{
		_cachedLangDictionary = new Dictionary<string, string>[languages.Length];
		for(int i = 0; i < languages.Length;i++)
		{
			ByteReader reader = new ByteReader( languages[i] );
			_cachedLangDictionary[i] = reader.ReadDictionary();
		}
			
		// An empty or unmatched name falls back to index 0, so the first asset's strings load
		// under that name.
		Localization.Set(curruntLanguage,_cachedLangDictionary[this.GetLangIndex(curruntLanguage)]);
	}
	
	public void OnLanguageChanged()
	{
		// current is only set during a UIPopupList callback.
		if (UIPopupList.current != null)
		{
			curruntLanguage = UIPopupList.current.value;
			Localization.Set(curruntLanguage,_cachedLangDictionary[this.GetLangIndex(curruntLanguage)]);
		}
	}

	private int GetLangIndex( string langName )
	{
		if( string.IsNullOrEmpty(langName) )
		{
			return 0;
		}
		
		// Matching is exact and case-sensitive on asset name; null slots are skipped.
		for( int i = 0; i < languages.Length; ++i )
		{
			TextAsset lang = languages[i];
			if( lang == null )
			{
				continue;
			}
					
				if( langName.Equals(lang.name) )
				{
					return i;
				}				
			}		
	
		return 0;
	}
}
