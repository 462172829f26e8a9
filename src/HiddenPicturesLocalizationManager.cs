/*
 * Keeps a downloaded word list for localizing text. Start registers the shared instance and, only
 * when a connection is available, requests the JSON for the stored version, writes any new file to
 * persistent storage and saves its version to player prefs. GetLocalizedWord loads the file's
 * "words" table on first use and returns the key itself when no version is stored, the file can't
 * be read, or the key or current language is missing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using MiniJSON;

public class HiddenPicturesLocalizationManager : MonoBehaviour
{ 
	private const string LOCALIZATION_JSON_NAME = "hp_localizations.json";
	private const string KEY_LOCALIZATION_JSON_VERSION = "LOCALIZATION_JSON_VERSION";

	long jsonVersion;
	Dictionary<string, object> localizedWords;

	static HiddenPicturesLocalizationManager sharedInstance;

	/// <summary>
	/// Returns null until Start has run on some instance.
	/// </summary>
	public static HiddenPicturesLocalizationManager GetInstance()
	{
		return sharedInstance;
	}

	// Use this for initialization
	void Start ()
	{
		sharedInstance = this;

		localizedWords = new Dictionary<string, object> ();

		ConnectionUtils.PerformWithConnection(
			delegate {
				StartCoroutine(DownloadJson());
        	},
			delegate {
				// Do nothing
			}
		);
	}

	/// <summary>
	/// Also overwrites the jsonVersion field, which DownloadJson writes back to prefs, so a failed
	/// or "updated" response saves the version already stored.
	/// </summary>
	private long GetLocalJsonVersion() {
		jsonVersion = CustomPlayerPrefs.GetInt(KEY_LOCALIZATION_JSON_VERSION, -1);
		return jsonVersion;
	}

	private string GetLocalPath() {
		return Application.persistentDataPath + "/" + LOCALIZATION_JSON_NAME;
	}

	IEnumerator DownloadJson()
	{
		WWW www = new WWW(EndPoints.GetHpLocalizationJsonUrl(GetLocalJsonVersion()));
		Debug.Log ("Localization file - current version is " + jsonVersion);

		yield return www;

		// Check is necessary because when hp app is already updated, the API response is "updated" string
		if (string.IsNullOrEmpty(www.error) && www.text != "\"updated\"") {																					
			string path = GetLocalPath();

			// Save file in local
			File.WriteAllBytes(path, www.bytes);

			// Deserialize local json
			using StreamReader configFile = new StreamReader(path);
			Dictionary<string, object> jsonLocalization = Json.Deserialize(configFile.ReadToEnd()) as Dictionary<string, object>;

			// Save local json version
			if (jsonLocalization.ContainsKey("version")) {
				// The cast expects MiniJSON to have parsed the number as a long, and the value is
				// narrowed to int when it is stored.
				jsonVersion = (long) jsonLocalization["version"];
				Debug.Log ("Localization file - new version is " + jsonVersion);
			}
		}
		else
			Debug.Log ("Localization file - the file is already up to date");

		// Save the version that corresponds to the local file (jsonVersion = -1 if file couldnt be download)
		CustomPlayerPrefs.SetInt(KEY_LOCALIZATION_JSON_VERSION, (int) jsonVersion);
		CustomPlayerPrefs.Save();
	}

	public string GetLocalizedWord(string key)
	{
		if (GetLocalJsonVersion () < 0) {
			return key;
		}

		// An empty table is read as not yet loaded, so a file with no words is read again on every
		// call.
		if (localizedWords.Count == 0) {
			string path = GetLocalPath();

			try {
				// Deserialize
				using StreamReader configFile = new StreamReader(path);
				Dictionary<string, object> jsonLocalization = Json.Deserialize(configFile.ReadToEnd()) as Dictionary<string, object>;
				localizedWords = jsonLocalization["words"] as Dictionary<string, object>;
			} 
			catch (Exception e) {
				Debug.Log(e.Message);
				return key;
			}
		}

		object wordEntry;
		if(localizedWords.TryGetValue(key, out wordEntry)) {
			Dictionary<string, object> word = wordEntry as Dictionary<string, object>;
			object localizedValue;
			if(word.TryGetValue(LocalizationHelper.GetLanguage(), out localizedValue))
			{
				return localizedValue.ToString();
			} 
			else {
				return key;
			}
		}
		else {
			return key;
		}
	}

	/// <summary>
	/// With -1 stored, the next download asks as if no file exists, and GetLocalizedWord returns
	/// keys until a new version is saved.
	/// </summary>
	public static void ResetJsonVersion() {
		CustomPlayerPrefs.SetInt(KEY_LOCALIZATION_JSON_VERSION, -1);
	}
}
