using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiniJSON;

// This helper class is useful to find the file for a specific language.
public static class LocalizationHelper
{
	/// <summary>
	/// Native function linked into the iOS build.
	/// </summary>
	[DllImport("__Internal")]
	private static extern string GetLanguageIOS();

	public const string DEFAULT_LANGUAGE_SUFFIX = "en";
	static Dictionary<string, object> localizedStrings;
	private static string localizationFile = string.Empty;
	private static string[] supportedLanguages = new string[] { "en", "es" };
	
	public static string GetLanguage()
	{
		return PreciseLocale.GetLanguage().ToLower();
	}
	
	public static string GetLocalizedString(string key)
	{
		// Loads the bundled file on first call only, so a language change later is not picked up.
		if (localizationFile == string.Empty) {
			localizationFile = GetLocalizedResourceName("localization", "json");
			WWW file = new WWW(Application.streamingAssetsPath+"/Text/"+localizationFile);
			// Busy-waits on the main thread until the streaming-assets file is read.
			while(!file.isDone) {}
			localizedStrings = Json.Deserialize(file.text) as Dictionary<string, object>;
		}

		object localizedString;
		// Unknown keys are returned unchanged.
		if(localizedStrings.TryGetValue(key, out localizedString)) {
			return localizedString.ToString();
		}
		else {
			return key;
		}
	}
	
	/*
	Helper that parses resources & file extension into localized folder name
	it expects an input like ("sample", "txt")
	and then formatted to  sample_en.txt
	*/
	public static string GetLocalizedResourceName(string resource, string extension)
	{
		string language = GetLanguage();
		bool isSupported = false;
		
		// Check if language is (at least) supported by the app
		foreach(string supportedLanguage in supportedLanguages) {
			if (language == supportedLanguage) {
				isSupported = true;
				break;
			}
		}
		
		if(!isSupported) 
			language = DEFAULT_LANGUAGE_SUFFIX;
		
		if(string.IsNullOrEmpty(extension))
		{
			return resource + "_" + language;
		}
		else
		{
			return resource + "_" + language + "." + extension;
		}
	}

	/// <summary>
	/// Replaces every "$1" in the translation with the given value.
	/// </summary>
	public static string GetLocalizedStringWithPlaceholder(string key, string placeholderValue) {
		string localizedString = GetLocalizedString(key);
		return localizedString.Replace("$1", placeholderValue);
	}
}
