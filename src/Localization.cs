/*
 * Loads a nine-column CSV dictionary from a server URL or a bundled text asset, and returns
 * translated strings by ID for the selected language. Awake takes the language from saved
 * preferences or from the system language, then calls Load. Load fills the shared word table
 * through ParseText and ParseLocalizator, which notify OnLanguageChanged listeners. Update watches
 * the language field for changes, raises the same event and saves the choice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Localization : MonoBehaviour
{
	public static Localization instance = null;
	
	[Tooltip("Use this parameter to change game language")]
	public Language language;
	[Tooltip("Set *.CSV file here, it will use offline.")]
	public TextAsset localizatorFile;
	
	
	
	/// <summary>
	/// Static, so every GetWord call reads the same table; it stays null until a dictionary has
	/// been parsed.
	/// </summary>
	private static Word[] langWords;
	private Language oldLang;
	
	[Tooltip("Check this if you want use online dictionary from your server.")]
	public bool onlineDictionary = true;
	
	[Tooltip("Set URL of your *.CSV file here.")]
	public string serverDictionaryURL = string.Empty;
	
	private bool isDebug;
	private bool isInitialized;
	
	[Space(6)]
	[Tooltip("Check this if you want use system language by default.")]
	public bool systemLanguageDefault = true;

	public delegate void LanguageChangedEvent();	
	public static event LanguageChangedEvent OnLanguageChanged;
	
	private Localizator localizator =  new Localizator();


    void Awake()
    {
	    isInitialized = false;
	    CreateSingleton();
		// -1 means no language was saved; any stored value is cast straight to Language.
		int tempLang = PlayerPrefs.GetInt("Language",-1);
		if(tempLang >= 0)
		{
			language = (Language)tempLang;
		}
		else
		{
			if(systemLanguageDefault)
			{
				DefineSystemLang();
			}
		}
		// Set before loading so the first Update does not treat the startup language as a change.
		oldLang = language;
		Load();
    }

	private void DefineSystemLang()
	{
		switch(Application.systemLanguage)
		{
			case SystemLanguage.English: 	language = Language.English; 	break;
			case SystemLanguage.Russian: 	language = Language.Russuan; 	break;
			case SystemLanguage.Chinese: 	language = Language.Chinese; 	break;
			case SystemLanguage.Korean: 	language = Language.Korean; 	break;
			case SystemLanguage.Japanese: 	language = Language.Japanese; 	break;
			case SystemLanguage.Spanish: 	language = Language.Spanish; 	break;
			case SystemLanguage.French: 	language = Language.French; 	break;
			case SystemLanguage.German: 	language = Language.German; 	break;
			default:						language = Language.English;	break;
			
		}
	}
	
	void CreateSingleton()
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy (this);
		}
	}
	
	void Load()
	{
		if(onlineDictionary)
		{
			StartCoroutine("LoadFromServer");	
		}
		else
		{
			ParseText(localizatorFile.text);
		}
		// On the online path this is set while the download is still pending, so GetWord does not
		// start a second load.
		isInitialized = true;
	}
	
	public void Save()
	{
		PlayerPrefs.SetInt("Language",(int)language);
	}
	
	IEnumerator LoadFromServer()
	{
		WWW download = new WWW(serverDictionaryURL);
	 	yield return download;
	 	if (download.text == null || download.text == string.Empty)
		{
			Log("Connection failed, try to read local dictionary.");
			ParseText(localizatorFile.text);
			yield break;
		}
		Log("Online dictionary was loaded.");
		ParseText(download.text);
	}
	
	public void ParseText(string text)
	{
		
		string[] lines = text.Split ('\n');
		InitLocalizator();
		// Starts at 1 to skip the header row; parsing stops at the first row that does not split
		// into exactly nine fields, such as a trailing blank line.
		for (int index = 1; index < lines.Length; index++)
		{
			string[] arr = lines[index].Split(',');
			if(arr.Length != 9)
			{ 
				break; 
			}
			localizator.ID.Add(arr[0]);
			localizator.ENG.Add(arr[1]);	
			localizator.RUS.Add(arr[2]);	
			localizator.CHN.Add(arr[3]);	
			localizator.KOR.Add(arr[4]);	
			localizator.JPN.Add(arr[5]);	
			localizator.ESP.Add(arr[6]);	
			localizator.FRA.Add(arr[7]);	
			localizator.GER.Add(arr[8]);	
		}
		ParseLocalizator();
	}
	
	void ParseLocalizator()
	{
		// An empty dictionary is only logged; an empty table is still built and listeners are
		// still notified.
		if(localizator == null || localizator.ID.Count == 0)
		{
			Log("Dictionary is Empty");
		}
		int length = localizator.ID.Count; 
		langWords =  new Word[length];
		for (int i = 0; i < length; i++)
		{
			langWords[i] = new Word();
			langWords[i].ID = localizator.ID[i];
			// The order of these adds fixes each column's index, English 0 and Russian 1 through
			// German 7, which GetWord reads by the language value.
			langWords[i].words.Add(localizator.ENG[i]);
			langWords[i].words.Add(localizator.RUS[i]);
			langWords[i].words.Add(localizator.CHN[i]);
			langWords[i].words.Add(localizator.KOR[i]);
			langWords[i].words.Add(localizator.JPN[i]);
			langWords[i].words.Add(localizator.ESP[i]);
			langWords[i].words.Add(localizator.FRA[i]);
			langWords[i].words.Add(localizator.GER[i]);
		}
		if(OnLanguageChanged!=null)
		{
			OnLanguageChanged();
		}
	}
	
	void InitLocalizator()
	{
		localizator.ID = new List<string>();
		localizator.ENG = new List<string>();
		localizator.RUS = new List<string>();
		localizator.CHN = new List<string>();
		localizator.KOR = new List<string>();
		localizator.JPN = new List<string>();
		localizator.ESP = new List<string>();
		localizator.FRA = new List<string>();
		localizator.GER = new List<string>();
	}
	
	public string GetWord(string ID)
	{
		// Covers calls made before Awake has run.
		if(langWords == null && !isInitialized)
		{
			Load();
		}
		// While an online download is still running there are no words yet, so the ID comes back.
		int length = langWords == null ? 0 : langWords.Length; 
		for (int i = 0; i < length; i++)
		{
			if(ID == langWords[i].ID)
			{
				// Linear search where the first matching ID wins, and the language comes from the
				// singleton instance.
				return langWords[i].words[(int)instance.language];
			}
		}
		Debug.Log("There is no lines with ID " + ID);
		return ID;
	}
	
	void Update()
	{
		// Picks up later changes to the public language field, notifies listeners, then saves the
		// choice.
		if(oldLang != language)
		{
			oldLang = language;
			if(OnLanguageChanged!=null)
			{
				OnLanguageChanged();
			}
			Save();
		}
	}
	
	void Log(string line)
	{
		if(isDebug)
		{
			Debug.Log(line);
		}
	}

}
