/*
 * Hidden debug screen: Start finds its controls by GameObject name and fills them from saved debug
 * settings, and the options stay scaled to zero until the typed password equals secretPassword.
 * Leaving through the back or quit buttons writes the toggles back to CustomGlobals.Configuration.
 * Init must be given the scene index to return to before this scene loads. Other buttons wipe
 * player prefs, caches and downloaded files, or force an A/B cohort, which also wipes prefs and
 * quits.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

using GalraNix;

public class SecretRoomManager : MonoBehaviour
{
	private bool passOk = false;
	private InputField inputPassword = null;
	private GameObject secretOptions = null;
	public string secretPassword;

	private Toggle unlockRacersToggle = null;
	private Toggle unlockSuperChallengesToggle = null;
	private Toggle showAllWeeksToggle = null;
	private Toggle deliveryWeekToggle = null;
	private InputField deliveryWeekInput = null;
	private Toggle forceCohortToggle = null;
	private InputField forceCohortInput = null;
	private Button forceCohortResetButton = null;
	private Toggle useTestBundlesToggle = null;

	private const string KEY_DEBUG_USER_NAME = "DEBUG_user_name";

	private InputField inputUser = null;

	/// <summary>
	/// Static so it outlives the scene change; it stays 0 when Init is never called.
	/// </summary>
	private static int _callerSceneIndex = 0;

	public static void Init(int callerIndex)
	{
		_callerSceneIndex = callerIndex;
	}

	void Start () 
	{
		passOk = false;

		// Each Find needs an active object with exactly this name; otherwise Find yields null and
		// the GetComponent call throws.
		inputPassword = GameObject.Find ("InputPassword").GetComponent <InputField>();
		secretOptions = GameObject.Find ("SecretOptions");

		inputUser = GameObject.Find("InputUser").GetComponent<InputField>();

		unlockRacersToggle = GameObject.Find("RacersLock").GetComponent<Toggle>();
		unlockSuperChallengesToggle = GameObject.Find("SuperChallengesLock").GetComponent<Toggle>();
		showAllWeeksToggle = GameObject.Find("AllWeeksLock").GetComponent<Toggle>();
		deliveryWeekToggle = GameObject.Find("DeliveryWeekButton").GetComponent<Toggle>();
		deliveryWeekInput = GameObject.Find("DeliveryWeekInput").GetComponent<InputField>();
		forceCohortToggle = GameObject.Find("ForceCohortButton").GetComponent<Toggle>();
		forceCohortInput = GameObject.Find("ForceCohortSelector").GetComponent<InputField>();
		forceCohortResetButton = GameObject.Find("ResetAndForceCohortButton").GetComponent<Button>();
		useTestBundlesToggle = GameObject.Find("UseTestBundlesControl").GetComponent<Toggle>();

		inputPassword.inputType = InputField.InputType.Password;
		// Scaling to zero hides the options without deactivating them; OnPasswordInputCallback
		// restores the scale.
		secretOptions.transform.localScale = Vector3.zero;

		inputUser.text = CustomPlayerPrefs.GetString(KEY_DEBUG_USER_NAME);
		unlockRacersToggle.isOn = CustomGlobals.Configuration.DEBUG_GetRacersLockStatus();
		unlockSuperChallengesToggle.isOn = CustomGlobals.Configuration.DEBUG_GetSuperChallengesLockStatus();
		showAllWeeksToggle.isOn = CustomGlobals.Configuration.DEBUG_GetShowAllWeeks();
		useTestBundlesToggle.isOn = CustomGlobals.Configuration.DEBUG_GetUseTestBundles();
		int deliveryWeek = CustomGlobals.Configuration.DEBUG_GetForceCurrentWeek ();
		// -1 means no forced week; the input then shows "0" and stays hidden.
		deliveryWeekToggle.isOn = (deliveryWeek != -1);
		deliveryWeekInput.text = (deliveryWeek == -1) ? "0" : deliveryWeek.ToString ();
		deliveryWeekInput.transform.gameObject.SetActive (deliveryWeek != -1);

		forceCohortToggle.isOn = false;
		// Applies the toggle's off state so the cohort input and reset button start hidden.
		OnForceCohortSelect();
	}

	private bool Validate ()
	{
		// Without the password nothing is written, yet true is still returned so navigation goes
		// ahead.
		if (passOk) 
		{
			// The toggles mean unlocked while the configuration stores locked, hence the negation.
			bool lockStatus = ! unlockRacersToggle.isOn;
			CustomGlobals.Configuration.DEBUG_SetRacersLockStatus (lockStatus);

			lockStatus = ! unlockSuperChallengesToggle.isOn;
			CustomGlobals.Configuration.DEBUG_SetSuperChallengesLockStatus(lockStatus);

			CustomGlobals.Configuration.DEBUG_SetShowAllWeeks(showAllWeeksToggle.isOn);

			int deliveryWeek = -1;
			// With the toggle off or unparsable text, -1 is stored, clearing any forced week.
			if (deliveryWeekToggle.isOn && int.TryParse (deliveryWeekInput.text, out deliveryWeek)) {
				CustomGlobals.Configuration.DEBUG_SetForceCurrentWeek (deliveryWeek);
			} else {
				CustomGlobals.Configuration.DEBUG_SetForceCurrentWeek (-1);
			}

			// Only clearing happens here; a cohort is set only by ResetAndForceCohort.
			if (!forceCohortToggle.isOn) {
				CustomGlobals.Configuration.DEBUG_SetForceCohort (HighlightsAbTest.Cohorts.UNSET);
			}

			bool useTestBundles = useTestBundlesToggle.isOn;

			// Switching the bundle source deletes local files and caches so bundles from the
			// previous source do not stay on disk or in memory.
			if (useTestBundles != CustomGlobals.Configuration.DEBUG_GetUseTestBundles()) {
				CustomGlobals.Configuration.DEBUG_SetUseTestBundles(useTestBundles);
				OnDeleteBundlesButtonCallback();
			}
		}

		return true;
	}

	/* Buttons Callback */
	public void OnBackButtonCallback()
	{
		if(Validate())
		{
			SceneManager.LoadScene(_callerSceneIndex);
		}
	}

	public void OnForceQuitButtonCallback()
	{
		if(Validate())
		{
			Application.Quit();
		}
	}

	public void OnPasswordInputCallback()
	{
		if(inputPassword.text.CompareTo(secretPassword) == 0)
		{
			passOk = true;
			secretOptions.transform.localScale = Vector3.one;
			// passOk then stays true until Start runs again.
			GameObject.Find("ButtonInputPassword").SetActive(false);
		}
	}

	public void OnUserInputButtonCallback()
	{
		CustomPlayerPrefs.SetString(KEY_DEBUG_USER_NAME, inputUser.text);
		HighlightsAnalytics.GetInstance().RegisterPeopleProperty("custom_ID_garvetra", inputUser.text, true);
	}

	public void OnResetPlayerPrefsButtonCallback()
	{
		// The debug user name is read before DeleteAll and written back afterwards so it survives
		// the reset.
		string userName = CustomPlayerPrefs.GetString(KEY_DEBUG_USER_NAME);

		PlayerPrefs.DeleteAll();

		if (!Caching.ClearCache()) 
		{
			Debug.Log("Something went wrong");
		}

		CustomPlayerPrefs.SetString(KEY_DEBUG_USER_NAME, userName);
	}

	public void OnDeleteBundlesButtonCallback()
	{
		DirectoryInfo info = new DirectoryInfo(Application.persistentDataPath);
		FileInfo[] fileInfo = info.GetFiles();

		// Remove all files from the file list
		for (int i = (fileInfo.Length) - 1; i >= 0; i--)
		{
			File.Delete(fileInfo[i].FullName);
		}

		// Passing true also destroys objects already loaded from those bundles.
		AssetBundle.UnloadAllAssetBundles (true);

		if (!Caching.ClearCache()) 
		{
			Debug.Log("Something went wrong");
		}

		HiddenPicturesLocalizationManager.ResetJsonVersion();
	}

	public void OnShowAllWeeksSelect()
	{
		// Show-all-weeks and the delivery week are mutually exclusive; turning one on turns the
		// other off.
		if (showAllWeeksToggle.isOn) {
			deliveryWeekToggle.isOn = false;
		}
	}

	public void OnDeliveryDaySelect()
	{
		if (deliveryWeekToggle.isOn) {
			showAllWeeksToggle.isOn = false;
		}
		deliveryWeekInput.transform.gameObject.SetActive (deliveryWeekToggle.isOn);
	}

	public void OnForceCohortSelect()
	{
		forceCohortInput.transform.gameObject.SetActive (forceCohortToggle.isOn);
		forceCohortResetButton.transform.gameObject.SetActive (forceCohortToggle.isOn);
	}

	public void ResetAndForceCohort()
	{
		string userName = CustomPlayerPrefs.GetString(KEY_DEBUG_USER_NAME);

		OnResetPlayerPrefsButtonCallback();

		CustomPlayerPrefs.SetString(KEY_DEBUG_USER_NAME, userName);

		HighlightsAbTest.Cohorts cohort = HighlightsAbTest.Cohorts.UNSET;

		try {
			// The trimmed, upper-cased text is parsed as an enum name; Enum.Parse also accepts
			// numeric strings. An unknown name throws and becomes UNSET, which is rejected below
			// like an explicit UNSET.
			cohort = (HighlightsAbTest.Cohorts)System.Enum.Parse(typeof(HighlightsAbTest.Cohorts), forceCohortInput.text.Trim().ToUpper());
		} catch {
			cohort = HighlightsAbTest.Cohorts.UNSET;
		}

		if(cohort == HighlightsAbTest.Cohorts.UNSET)
		{
			AlertDialog.CreateDialog(string.Format("Cohort {0} is invalid", forceCohortInput.text.Trim().ToUpper()));
			return;
		}

		// The cohort is stored after prefs are wiped, then the app quits through Validate, which
		// also saves the other toggles when unlocked.
		CustomGlobals.Configuration.DEBUG_SetForceCohort(cohort);

		OnForceQuitButtonCallback();
	}
}
