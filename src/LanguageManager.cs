/*
 * Detects the display language once from the Android system locale and exposes it through a
 * persistent singleton, with a debug override; other managers read SystemLanguage to choose
 * strings and sprites.
 */
using UnityEngine;
using System;

public class LanguageManager : MonoBehaviour 
{
    private Language systemLanguage;
	public Language SystemLanguage
	{
		get
		{
			if (DebugOptions.ForceLanguage)
			{
				return DebugOptions.Language;
			}
			else
			{
				return systemLanguage;
			}
		}
	}
	
	// LanguageManager is a singleton
    private static LanguageManager _instance;

    public static LanguageManager Instance
    {
        get
        {
            // Lazily finds a scene object named LanguageManager; this stays null when none exists.
            if (_instance == null)
            {
                GameObject go = GameObject.Find(typeof(LanguageManager).Name);
                if (go != null)
                    _instance = go.GetComponent<LanguageManager>();
            }

            return _instance;
        }
        private set
        {
			_instance = value;
        }
    }
	
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		DontDestroyOnLoad(this.gameObject);
		
		ExtractLanguage();
	}
	
	private void ExtractLanguage()
	{
		string localeId = null;
		try
		{
			AndroidJavaObject languageExtractor = new AndroidJavaObject("velvezo.LanguageExtractor");
			localeId = languageExtractor.Call<String>("GetSystemLanguage");
			
		    // Example: "zh_TW" gives "zh", so Simplified, then matches "tw" and becomes
		    // Traditional; "en_US" gives English. Any exception, such as a missing Java class or a
		    // null locale, falls back to English.
		    string[] localeIdComponents = localeId.Split('_');
		    
		    if (localeIdComponents[0].ToLower().Equals("zh"))
		    {
		    	systemLanguage = Language.ChineseSimplified;
		    	
		    	// Substring checks on the whole lowercased id cover both script and region tags.
		    	if (localeId.ToLower().Contains("hant") || localeId.ToLower().Contains("hk") || localeId.ToLower().Contains("mo") || localeId.ToLower().Contains("tw"))
		    	{
		    		systemLanguage = Language.ChineseTraditional;
		    	}
		    }
		    else
		    {
		    	systemLanguage = Language.English;
		    }
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error extracting System Language! Defaulting to English: " + e.Message);
			systemLanguage = Language.English;
		}
	}
}
