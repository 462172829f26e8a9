/*
 * Runs the splash scene: it sets up rendering and crash capture, sends launch analytics, then
 * shows a logo for three seconds while remote configuration loads in parallel. Two flags,
 * logoReady and configurationReady, gate the next step, so whichever of the logo timer or the
 * configuration callback finishes second calls FlowAfterSplashScreen. That flow records user and
 * cohort analytics and settles the A/B cohort. It then routes to a deep link, the offer screen, or
 * a receipt check whose callback picks between the offer screen and the menu.
 */
using UnityEngine;
using UnityEngine.CrashReportHandler;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GalraNix;

/// <summary>
/// This object is passed as the delegate to RemoteConfigurationManager.Configure and
/// SubscriptionManager.ReceiptCheck; OnRemoteConfigurationComplete and OnReceiptCheckCompleted are
/// the matching callbacks here.
/// </summary>
public class SplashScreenManager : MonoBehaviour, RemoteConfigurationDelegate, ReceiptCheckDelegate, RemoteOperationDelegate
{
	/*--------------------------------------------------------------------------------------------------------+*/
	/* == VARIABLES ==														                                  */
	/*--------------------------------------------------------------------------------------------------------+*/
	//Fields
	public Image highlightsLogo;
	/// <summary>
	/// Kept across scenes only in fake-receipt builds; otherwise Start destroys it.
	/// </summary>
	public GameObject buildInfoLabel;
	/// <summary>
	/// Kept across scenes only when SHOW_FPS is set; otherwise Start destroys it.
	/// </summary>
	public GameObject showFPSLabel;
	private const float HIGHLIGHTS_LOGO_DURATION = 3.0f;
	/// <summary>
	/// Set when the logo wait ends; OnRemoteConfigurationComplete reads it.
	/// </summary>
	private bool logoReady;
	/// <summary>
	/// Set when remote configuration reports back; OnLogoCompleted reads it.
	/// </summary>
	private bool configurationReady;


	private void Awake()
	{
		// Clears only the color buffer, leaving depth untouched, so the screen starts black.
		GL.Clear(false, true, Color.black);
		// targetFrameRate is global, so this 60 fps cap also holds for every later scene.
		Application.targetFrameRate = 60;

		// Turns exception capture for crash reports off or on to match the build configuration.
		if(CustomGlobals.Configuration.DISABLE_CRASH_REPORTING)
		{
			CrashReportHandler.enableCaptureExceptions = false;
		}
		else
		{
			CrashReportHandler.enableCaptureExceptions = true;
		}
	}

	private void Start()
	{
		// The label shows only when the fake receipt is both forced and meant to be labelled; in
		// that case the fake_receipt event is also sent on this launch.
		if(CustomGlobals.Configuration.SHOW_FAKE_RECEIPT_LABEL && CustomGlobals.Configuration.FORCE_FAKE_RECEIPT)
		{
			TrackFakeReceipt();
			// DontDestroyOnLoad keeps the label on screen after the splash scene is replaced.
			DontDestroyOnLoad(buildInfoLabel);
		}
		else
		{
			Destroy(buildInfoLabel);
		}

		if(CustomGlobals.Configuration.SHOW_FPS)
		{
			DontDestroyOnLoad(showFPSLabel);
		}
		else
		{
			Destroy(showFPSLabel);
		}

		// Launch analytics run before the logo wait, so they read the deep link path before
		// FlowAfterSplashScreen opens it.
		TrackStartEvents();

		StartCoroutine(WaitForHighlightsLogo());
	}

	private System.Collections.IEnumerator WaitForHighlightsLogo()
	{
		// Configuration starts before the wait so it loads during the three-second logo. If it
		// finishes first, OnRemoteConfigurationComplete only records its flag.
		StartRemoteConfiguration();
		highlightsLogo.color = Color.white;
		yield return new WaitForSeconds(HIGHLIGHTS_LOGO_DURATION);
		// Scaling to zero hides the logo without disabling its object.
		highlightsLogo.transform.localScale = Vector3.zero;
		OnLogoCompleted();
	}

	/// <summary>
	/// Continues only if configuration is already done; otherwise OnRemoteConfigurationComplete
	/// calls FlowAfterSplashScreen later.
	/// </summary>
	public void OnLogoCompleted()
	{
		logoReady = true;
		if(configurationReady)
		{
			FlowAfterSplashScreen();
		}
	}

	/// <summary>
	/// Cohort overrides are applied before TrackCohort so analytics record the final segments.
	/// DecideLaterManager's Start must already have run, or GetInstance returns null here.
	/// </summary>
	public void FlowAfterSplashScreen()
	{
		TrackBouncerUserState();
		TrackDaysSinceInstall();
		TrackDaysSinceFreeTrial();
		TrackDaysSinceDecideLater();
		TrackOtherInstalledApps();

		// Android always takes the control cohort and its segments, ignoring both overrides. The
		// debug override goes through the string setters, while FORCE_COHORT assigns fields
		// directly. When none applies, the cohort already on HighlightsAbTest is kept.
		if(Application.platform == RuntimePlatform.Android)
		{
			HighlightsAbTest.GetInstance().cohort = HighlightsAbTest.GetInstance().controlCohort;
			HighlightsAbTest.GetInstance().flowSegment = HighlightsAbTest.GetInstance().validCohorts[HighlightsAbTest.GetInstance().controlCohort].flowSegment;
			HighlightsAbTest.GetInstance().offerScreenSegment = HighlightsAbTest.GetInstance().validCohorts[HighlightsAbTest.GetInstance().controlCohort].offerScreenSegment;
			HighlightsAbTest.GetInstance().productSegment = HighlightsAbTest.GetInstance().validCohorts[HighlightsAbTest.GetInstance().controlCohort].productSegment;
		}
		else if(CustomGlobals.Configuration.DEBUG_GetForceCohort() != HighlightsAbTest.Cohorts.NONE)
		{
			var forcedCohort = CustomGlobals.Configuration.DEBUG_GetForceCohort();
			var cohortValues = HighlightsAbTest.GetInstance().validCohorts[forcedCohort];
			HighlightsAbTest.GetInstance().SetCohortWithString(forcedCohort.ToString());
			HighlightsAbTest.GetInstance().SetFlowCohortWithString(cohortValues.flowSegment.ToString());
			HighlightsAbTest.GetInstance().SetOfferScreenCohortWithString(cohortValues.offerScreenSegment.ToString());
			HighlightsAbTest.GetInstance().SetProductCohortWithString(cohortValues.productSegment.ToString());
		}
		else if(CustomGlobals.Configuration.FORCE_COHORT)
		{
			HighlightsAbTest.GetInstance().cohort = CustomGlobals.Configuration.forcedCohort;
			HighlightsAbTest.GetInstance().flowSegment = HighlightsAbTest.GetInstance().validCohorts[CustomGlobals.Configuration.forcedCohort].flowSegment;
			HighlightsAbTest.GetInstance().offerScreenSegment = HighlightsAbTest.GetInstance().validCohorts[CustomGlobals.Configuration.forcedCohort].offerScreenSegment;
			HighlightsAbTest.GetInstance().productSegment = HighlightsAbTest.GetInstance().validCohorts[CustomGlobals.Configuration.forcedCohort].productSegment;
			Debug.Log("GalraNix.HighlightsAbTest.GetInstance().flowSegment " + HighlightsAbTest.GetInstance().flowSegment);
		}

		TrackCohort();
		DecideLaterManager.GetInstance().ConfigureDecideLaterExperience();

		//Try deep linking
		if(!DeepLinkManager.GetInstance().OpenPath())
		{
			// Reached when no deep link was opened. The offer screen is shown for decide-later or
			// expired users, and for unset users not on Android or with the forced fake receipt
			// preference. For example, an unset Android user without that preference goes to the
			// receipt check instead.
			if((UserManager.GetInstance().IsUnset() && (Application.platform != RuntimePlatform.Android || CustomPlayerPrefs.GetBool(SubscriptionManager.KEY_FORCE_FAKE_RECEIPT, false))) || UserManager.GetInstance().IsDecideLaterOrExpired())
			{
				if(UserManager.GetInstance().IsDecideLaterOrExpired())
				{
					// Set only for decide-later or expired users, not for unset ones.
					OfferScreenManager.IsOSRethrown = true;
				}

				LoadOfferScreen();
			}
			else
			{
				// A loading overlay covers the wait, and the result comes back through
				// OnReceiptCheckCompleted.
				AsyncProcessLoadingScreen.Create().SetMessage("Receipt Check");
				SubscriptionManager.GetInstance().ReceiptCheck(this, false);
			}
		}
	}

	public void StartRemoteConfiguration()
	{
		RemoteConfigurationManager.GetInstance().Configure(this);
	}

	private void LoadOfferScreen()
	{
		SceneManager.LoadScene("Scenes/OfferScreen");
	}

	public void OnRemoteConfigurationComplete()
	{
		configurationReady = true;
		if(logoReady)
		{
			FlowAfterSplashScreen();
		}
	}

	/// <summary>
	/// Users still UNSET go to the offer screen; any other state goes to the menu through a loading
	/// screen.
	/// </summary>
	public void OnReceiptCheckCompleted()
	{
		Debug.Log("User state: " + UserManager.GetInstance().GetState());
		Debug.Log("Eligible packs: " + SubscriptionManager.GetInstance().GetNumberOfEligibleWeeks());

		if(UserManager.GetInstance().GetState() == UserManager.State.UNSET)
		{
			LoadOfferScreen();
		}
		else
		{
			SceneLoadingScreen.Create().LoadScene("Scenes/Menu");
		}
	}

	/*--------------------------------------------------------------------------------------------------------+*/
	/* == ANALYTICS ==													 	                                  */
	/*--------------------------------------------------------------------------------------------------------+*/
	private string NEW_INSTALL_TAG = "NEW_INSTALL_TAG";
	/// <summary>
	/// CustomPlayerPrefs keys for the app-open counter and the last seen version; APP_GROUP_TAG is
	/// passed with the shared group in analytics calls.
	/// </summary>
	private string NUMBER_OF_APP_OPENS = "NUMBER_OF_APP_OPENS";
	private string LAST_VERSION_TRACKED_TAG = "LAST_VERSION_TRACKED_TAG";
	private string APP_GROUP_TAG = "APP_GROUP_TAG";

	private void TrackOtherInstalledApps()
	{
		// Registers this app in the shared group first, then reports which other apps of that
		// group are installed.
		HighlightsAnalytics.GetInstance().RegisterAppWithinGroups("group.com.highlights.games", APP_GROUP_TAG, "hidden_pictures");
		HighlightsAnalytics.GetInstance().TrackOtherAppsInstalledWithinGroup("group.com.highlights.games", APP_GROUP_TAG);
	}

	private void TrackBouncerUserState()
	{
		// Only unset users get the property; other states leave user_state untouched here.
		if(UserManager.GetInstance().GetState() == UserManager.State.UNSET)
		{
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("user_state", "bouncer");
		}
	}

	private void TrackDaysSinceInstall()
	{
		// The timer is started before it is stopped. A -1 from GetTimerInDaysByKey means no day
		// count, and then nothing is registered.
		HighlightsAnalytics.GetInstance().StartTimerWithKeyOnce("DAYS_SINCE_INSTALL_TAG");
		HighlightsAnalytics.GetInstance().StopTimerWithKey("DAYS_SINCE_INSTALL_TAG");

		var numberOfDays = HighlightsAnalytics.GetInstance().GetTimerInDaysByKey("DAYS_SINCE_INSTALL_TAG");

		if(-1 != numberOfDays)
		{
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("days_since_install", numberOfDays);
		}
	}

	private void TrackDaysSinceFreeTrial()
	{
		// This timer is not started here; when GetTimerInDaysByKey returns -1 the property is
		// skipped.
		HighlightsAnalytics.GetInstance().StopTimerWithKey("DAYS_SINCE_FREE_TRIAL_TAG");

		var numberOfDays = HighlightsAnalytics.GetInstance().GetTimerInDaysByKey("DAYS_SINCE_FREE_TRIAL_TAG");

		if(-1 != numberOfDays)
		{
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("days_since_free_trial", numberOfDays);
		}
	}

	private void TrackDaysSinceDecideLater()
	{
		// Same pattern as the free-trial timer: stop only, and skip the property on -1.
		HighlightsAnalytics.GetInstance().StopTimerWithKey("DAYS_SINCE_DECIDE_LATER_TAG");

		var numberOfDays = HighlightsAnalytics.GetInstance().GetTimerInDaysByKey("DAYS_SINCE_DECIDE_LATER_TAG");

		if(-1 != numberOfDays)
		{
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("days_since_decide_later", numberOfDays);
		}
	}

	private void TrackCohort()
	{
		// Segments are sent as their ToString names, and the product segment is reported as
		// iap_segment.
		var flowSegment = HighlightsAbTest.GetInstance().flowSegment.ToString();
		var offerScreenSegment = HighlightsAbTest.GetInstance().offerScreenSegment.ToString();
		var productSegment = HighlightsAbTest.GetInstance().productSegment.ToString();
		var cohort = HighlightsAbTest.GetInstance().cohort.ToString();

		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("flow_segment", flowSegment);
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("offer_screen_segment", offerScreenSegment);
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("iap_segment", productSegment);
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("install_cohort", cohort);
	}

	public void TrackFakeReceipt()
	{
		// Sends an empty property set to AppsFlyer only.
		var value = new mixpanel.Value();
		var services = new System.Collections.Generic.List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);

		HighlightsAnalytics.GetInstance().TrackEventWithProperties("fake_receipt", value, services);
	}

	public void TrackStartEvents()
	{
		// Refreshed on every launch, before the install and app-open tracking below.
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeoplePropertyWithDateTime("date_last_open", System.DateTime.Now);

		mixpanel.Value value = new mixpanel.Value();
		System.Collections.Generic.List<HighlightsAnalytics.AnalyticsServices> services = new System.Collections.Generic.List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);

		HighlightsAnalytics.GetInstance().TrackEventWithProperties("splash_screen", value, services);

		var version = Application.version;
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("app_version", version, false);

		var countryCode = PreciseLocale.GetRegion();
		HighlightsAnalytics.GetInstance().RegisterPeopleProperty("country_code", countryCode);

		var deviceLanguage = LocalizationHelper.GetLanguage(); //Log device language in MP
		HighlightsAnalytics.GetInstance().RegisterPeopleProperty("device_language", deviceLanguage);

		// Every non-Android platform, the editor included, is reported as ios.
		var system = Application.platform == RuntimePlatform.Android ? "android" : "ios";
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("operating_system", system);

		// The flag is absent on a first launch, so that launch sends new_install with today's
		// date, stores date_install and sets FTUE true before setting the flag. Later launches
		// only set FTUE false.
		if(!CustomPlayerPrefs.GetBool(NEW_INSTALL_TAG))
		{
			var today = HighlightsAnalytics.GetInstance().GetFormattedDate();
			var valueNewInstall = new mixpanel.Value();
			valueNewInstall["date_install"] = today;
			var servicesNewInstall = new System.Collections.Generic.List<HighlightsAnalytics.AnalyticsServices>();
			servicesNewInstall.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);

			HighlightsAnalytics.GetInstance().TrackEventWithProperties("new_install", valueNewInstall, servicesNewInstall);
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeoplePropertyWithDateTime("date_install", System.DateTime.Now);
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("FTUE", true);
			CustomPlayerPrefs.SetBool(NEW_INSTALL_TAG, true);
		}
		else
		{
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("FTUE", false);
		}

		// The counter defaults to 1, so the first launch reports 1 and stores 2; a stored 5
		// reports 5 and stores 6.
		int numberAppOpens = CustomPlayerPrefs.GetInt(NUMBER_OF_APP_OPENS, 1);

		// source stays an empty string when no deep link path is set; otherwise it is deeplink_
		// followed by the path name.
		var deeplink = string.Empty;

		Debug.Log("path = " + DeepLinkManager.GetInstance().path);
		if(DeepLinkManager.GetInstance().path != DeepLinkManager.Path.None)
		{
			deeplink = "deeplink_" + DeepLinkManager.GetInstance().path.ToString();
		}

		mixpanel.Value valueAppOpen = new mixpanel.Value();
		valueAppOpen["n_times_app_open"] = numberAppOpens;
		valueAppOpen["source"] = deeplink;
		System.Collections.Generic.List<HighlightsAnalytics.AnalyticsServices> servicesAppOpen = new System.Collections.Generic.List<HighlightsAnalytics.AnalyticsServices>();
		servicesAppOpen.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);

		HighlightsAnalytics.GetInstance().TrackEventWithProperties("app_open", valueAppOpen, servicesAppOpen);
		HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("n_times_app_open", numberAppOpens);
		CustomPlayerPrefs.SetInt(NUMBER_OF_APP_OPENS, ++numberAppOpens);

		//Track version updated
		if(CustomPlayerPrefs.GetString(LAST_VERSION_TRACKED_TAG, Application.version) != Application.version)
		{
			// The stored version defaults to the current one, so a first launch never counts as an
			// update. Only a different stored value sends version_updated, which goes to both
			// AppsFlyer and Mixpanel.
			var currentVersion = Application.version;
			mixpanel.Value valueVersion = new mixpanel.Value();
			valueVersion["version"] = currentVersion;
			System.Collections.Generic.List<HighlightsAnalytics.AnalyticsServices> servicesVersion = new System.Collections.Generic.List<HighlightsAnalytics.AnalyticsServices>();
			servicesVersion.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
			servicesVersion.Add(HighlightsAnalytics.AnalyticsServices.MIXPANEL);

			HighlightsAnalytics.GetInstance().TrackEventWithProperties("version_updated", valueVersion, servicesVersion);
			HighlightsAnalytics.GetInstance().RegisterSuperAndPeopleProperty("version", currentVersion, false);
			CustomPlayerPrefs.SetBool(NEW_INSTALL_TAG, true);
		}
		// Written on every launch, so the next launch compares against this version.
		CustomPlayerPrefs.SetString(LAST_VERSION_TRACKED_TAG, Application.version);
	}
}
