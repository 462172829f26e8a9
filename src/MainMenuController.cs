/*
 * Builds and drives the main menu's horizontally paged list of worlds, and sends the related
 * analytics events. Start gets the page count from SubscriptionManager and asks MainMenuView to
 * add the worlds. It then collects the resulting World components into the worlds array, which
 * every later lookup indexes by page. The persisted CurrentWorldIndex is the shared state that
 * swipes, world callbacks and GoToWeek read and change. OnWorldSwitched keeps a sliding window of
 * loaded characters around the current page, loading ahead and unloading behind. Several one-shot
 * flags are kept in CustomPlayerPrefs or in statics, so some behaviours run only once per install
 * or once per app run.
 */
using UnityEngine;
using GalraNix;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using mixpanel;

public class MainMenuController : MonoBehaviour, IAndroidHardwareBackButtonHandler 
{
    
    /// <summary>
    /// Keys into CustomPlayerPrefs; the swipe and scroll keys act as persisted "not yet reported"
    /// flags for the one-time analytics events.
    /// </summary>
    private const string SHOULD_BOB_TAG = "should_bob";
    private const string WORLD_SWIPE_TAG = "WORLD_SWIPE_TAG";
    private const string BIN_SCROLL_TAG = "BIN_SCROLL_TAG";
    private const string IS_FIRST_TIME_USER_EXPERIENCE_TAG = "is_first_time_user_experience";
    private const string CURRENT_WORLD_INDEX_TAG = "CURRENT_WORLD_INDEX_TAG";
    
    /// <summary>
    /// The first controller to run Awake keeps this slot; later instances never replace it.
    /// </summary>
    private static MainMenuController sharedInstance;
    /// <summary>
    /// The span of pages over which characters stay loaded; OnWorldSwitched unloads the page this
    /// many steps behind each page it loads.
    /// </summary>
    private const int CharactersPoolSize = 5;
    /// <summary>
    /// Static, so it outlives scene reloads: the first-opening branch in Start runs once per app
    /// run.
    /// </summary>
    private static bool isFirstOpening = true;
    public static bool ShouldUseDeepLinkAsCvrSource = false;
    public static bool ShouldOpenEmailWorldAtStart = false;
    
    
    public MainMenuView mainMenuView;
    public string garvetraScene = "Scenes/SecretRoom";
    
    [HideInInspector]public World[] worlds;

    /// <summary>
    /// Persisted page index, defaulting to 1. Index 0 is handled as the email world
    /// (UpdateCurrentWorldIndex reports it as such).
    /// </summary>
    public static int CurrentWorldIndex
    {
        get
        {
            return CustomPlayerPrefs.GetInt(CURRENT_WORLD_INDEX_TAG, 1);   
        }
        set
        {
            CustomPlayerPrefs.SetInt(CURRENT_WORLD_INDEX_TAG, value);
        }
    }

    public bool ShouldBob
    {
        get;
        set;
    }

    public bool IsFirstTimeUserExperience
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns whichever controller claimed the slot in Awake, or null before any Awake has run.
    /// </summary>
    public static MainMenuController GetInstance()
    {
        return sharedInstance;
    }

    void Awake()
    {   
        if(sharedInstance == null)
        {
            sharedInstance = this;
        }

        if(UserManager.GetInstance().IsSubscriber())
        {
            mainMenuView.HideWebViewContainer();
        }
    }

    /// <summary>
    /// Setup order matters: the worlds array is only filled after Populate, and mainMenuView.Init
    /// runs last, after the index and daily-challenge state are settled.
    /// </summary>
    void Start()
    {
        // When the deep link manager handles a path, the rest of the setup is skipped, so the
        // worlds array stays unassigned for this scene.
        if(DeepLinkManager.GetInstance().OpenPath())
        {
            return;
        }

        ShouldBob = CustomPlayerPrefs.GetBool(SHOULD_BOB_TAG, true);
        IsFirstTimeUserExperience = CustomPlayerPrefs.GetBool(IS_FIRST_TIME_USER_EXPERIENCE_TAG, true);

        Input.multiTouchEnabled = false;

        // In case asset bundle reloading feature is patched - need to make sure all unused asset bundles (from debug menu) get unloaded
        AssetBundle.UnloadAllAssetBundles(false);
        
        Populate();
        // Runs after Populate so that the world objects the view has just added can be collected;
        // the array order defines page indexes.
        worlds = GameObject.Find("WorldsContent").GetComponentsInChildren<World>();
        mainMenuView.OnWorldsAdded();

        if(MainMenuController.isFirstOpening)
        {
            // A decide-later or expired user whose saved page is past world 1 is sent back to
            // world 1 on the first opening of the run.
            if(UserManager.GetInstance().IsDecideLaterOrExpired() && MainMenuController.CurrentWorldIndex > 1)
            {
                MainMenuController.CurrentWorldIndex = 1;
            }

            CheckRateUsStatus();
        }
        
        if(FeaturesAbTestUtils.IsDailyChallengeEnabled())
        {
            SetDailyChallengesButtonState();
            // The flag is cleared before the popup opens, so the animated popup shows only once.
            if(DailyChallengesManager.GetInstance().ShouldShowAnimation)
            {
                DailyChallengesManager.GetInstance().ShouldShowAnimation = false;
                DailyChallengesPopup.Open(true);
            }
        }
        else
        {
            mainMenuView.HideDailyChallengesButton();
        }

        // A one-shot static request: it is cleared here and reported with the "deep_linking"
        // source, unlike the empty source used for swipes.
        if(ShouldOpenEmailWorldAtStart)
        {
            ShouldOpenEmailWorldAtStart = false;
            TrackEmailWorld("deep_linking");
        }
        
        mainMenuView.Init();

        MainMenuController.isFirstOpening = false;
        PushNotificationsPermissionsPopup.TryToOpenPopup();
    }

    /// <summary>
    /// Polls Escape, which Unity reports for the Android back key, and only on Android.
    /// </summary>
    void Update()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                AndroidHardwareBackButtonBehaviour();
            }
        }
    }

    private void SetDailyChallengesButtonState()
    {
        if(DailyChallengesManager.GetInstance().IsChallengeNew())
        {
            mainMenuView.SetDailyChallengesButtonState(DailyChallengesButton.State.Alert);
        }
        else
        {
            mainMenuView.SetDailyChallengesButtonState(DailyChallengesButton.State.Idle);
        }
    }

    /// <summary>
    /// Saves the new page. It resets the bob on the previous page only if that index is still
    /// inside the worlds array, then sends the conversion or email-world event for the page landed
    /// on.
    /// </summary>
    void UpdateCurrentWorldIndex(int indexPage)
    {
        TrackWorldSwipe();
        SettingsAndParentPageButton.GetInstance().CloseButtonLayerCallback();
        mainMenuView.StopOnEnterAnimation();
        int oldPage = MainMenuController.CurrentWorldIndex;
        MainMenuController.CurrentWorldIndex = indexPage;
        if(MainMenuController.CurrentWorldIndex != oldPage)
        {
            if(oldPage < worlds.Length)
            {
                mainMenuView.ResetBob(oldPage);
            }
        }

        if(UserManager.GetInstance().IsDecideLaterOrExpired() && MainMenuController.CurrentWorldIndex > 1)
        {
            TrackConversionScreen(string.Empty);
        }

        if(MainMenuController.CurrentWorldIndex == 0)
        {
            TrackEmailWorld(string.Empty);
        }
    }

    /// <summary>
    /// Reads oldPage before UpdateCurrentWorldIndex overwrites the stored index; every branch below
    /// compares against it.
    /// </summary>
    public void OnWorldSwitched(int indexPage)
    {
        int oldPage = MainMenuController.CurrentWorldIndex;
        UpdateCurrentWorldIndex(indexPage);
        if(indexPage != oldPage)
        {
            foreach(World world in worlds)
            {
                mainMenuView.HideCharacterMessage(world);
            }
        }
        
        if(indexPage < worlds.Length)
        {
            // If unlocking a racer with animation starts, the layer is deactivated and no arrows
            // or character message are shown this time.
            if(mainMenuView.UnlockRacerWithAnimation(GetWorldAtIndex(indexPage)))
            {
                mainMenuView.DeactivateLayer();
            }
            else
            {
                if(oldPage != MainMenuController.CurrentWorldIndex)
                {
                    mainMenuView.TriggerCharacterMessage(GetCurrentWorld());
                }
                mainMenuView.ShowArrows();
            }
        }
        else
        {
            mainMenuView.ShowArrows();
        }

        mainMenuView.ResetWeekContentPosition(indexPage);

        // Sliding character window. Example moving forward to page 6 of 10 while page 7 is not
        // loaded: i=0 loads 7 and unloads 6-5+1=2, then i=1 loads 8 and unloads 3. Indexes past
        // the ends stop the loop, and unloads below 0 are skipped.
        if(oldPage < MainMenuController.CurrentWorldIndex)
        {
            if(MainMenuController.CurrentWorldIndex + 1 < worlds.Length && !GetWorldAtIndex(MainMenuController.CurrentWorldIndex + 1).IsCharacterLoaded())
            {
                for(int i = 0; i < 2; i++)
                {
                    if((MainMenuController.CurrentWorldIndex + i + 1) < worlds.Length)
                    {
                        StartCoroutine(GetWorldAtIndex(MainMenuController.CurrentWorldIndex + i + 1).LoadCharacterAsync());
                        if((MainMenuController.CurrentWorldIndex - CharactersPoolSize + i + 1) >= 0)
                        {
                            GetWorldAtIndex(MainMenuController.CurrentWorldIndex - CharactersPoolSize + i + 1).UnloadCharacter();
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        else if(oldPage > MainMenuController.CurrentWorldIndex)
        {
            if(MainMenuController.CurrentWorldIndex -1 >= 0 && !GetWorldAtIndex(MainMenuController.CurrentWorldIndex - 1).IsCharacterLoaded())
            {
                for(int i = 0; i < 2; i++)
                {
                    if((MainMenuController.CurrentWorldIndex - i - 1) >= 0)
                    {
                        StartCoroutine(GetWorldAtIndex(MainMenuController.CurrentWorldIndex - i - 1).LoadCharacterAsync());
                        if((MainMenuController.CurrentWorldIndex + CharactersPoolSize - i - 1) < worlds.Length)
                        {
                            GetWorldAtIndex(MainMenuController.CurrentWorldIndex + CharactersPoolSize - i - 1).UnloadCharacter();
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
    }

#region Back Button
    /// <summary>
    /// Closes the topmost overlay in a fixed priority order: parent gate, review popup, settings,
    /// then parent page. It quits the app only when none is open. Presses during scene loading or
    /// async processing are ignored.
    /// </summary>
    public void AndroidHardwareBackButtonBehaviour()
    {
        if(!SceneLoadingScreen.isLoading && !AsyncProcessLoadingScreen.isProcessing)
        {
            if(ParentGateManager.GetInstance().IsOpen())
            {
                ParentGateManager.GetInstance().Close();
            }
            else if(ReviewPopupManager.GetInstance().IsOpen())
            {
                ReviewPopupManager.GetInstance().CloseButtonCallback();
            }
            else if(AppSettingsLayer.GetInstance() != null)
            {
                AppSettingsLayer.GetInstance().CloseButtonCallback();
            }
            else if(ParentPageLayer.GetInstance() != null)
            {
                ParentPageLayer.GetInstance().CloseButtonCallback();
            }
            else
            {
                Application.Quit();
            }
        }
    }
#endregion

#region Review
    /// <summary>
    /// Only paying or free-trial users who have not yet rated are considered. The first prompt
    /// waits for the racers-played threshold. Later prompts wait for the puzzles-since-last-request
    /// threshold. FORCE_RATE_US_POPUP overrides both.
    /// </summary>
    void CheckRateUsStatus()
    {
        HighlightsRateUs highlightsRateUs = HighlightsRateUs.GetInstance();
        UserManager.State userState = UserManager.GetInstance().GetState();

        if(CustomPlayerPrefs.GetBool(HighlightsRateUs.HAS_USER_GIVEN_RATINGS_FLAG, false) 
            || (userState != UserManager.State.PAYING && userState != UserManager.State.FREE_TRIAL)
        )
        {
            return;
        }

        bool shouldShowPopup = false;
        if(CustomPlayerPrefs.GetBool(HighlightsRateUs.IS_FIRST_SHOWING, true))
        {
            //Should prompt first review only after a certain amount of racers have been played
            shouldShowPopup = highlightsRateUs.IsTriggerAboveOrEqualToThreshold(
                HighlightsRateUs.RACERS_PLAYED_TRIGGER,
                HighlightsRateUs.RACERS_PLAYED_THRESHOLD
            );
        }
        else
        {
            //Should prompt again if the threshold of solver puzzles has been solved since last ask
            shouldShowPopup = highlightsRateUs.IsTriggerAboveOrEqualToThreshold(
                HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_TRIGGER,
                HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_THRESHOLD
            );
        }

        if(CustomGlobals.Configuration.FORCE_RATE_US_POPUP)
        {
            shouldShowPopup = true;
        }

        if(shouldShowPopup)
        {
            // Clearing the first-showing flag switches later checks to the puzzle trigger.
            // Resetting that trigger makes the next prompt wait for a fresh count.
            CustomPlayerPrefs.SetBool(HighlightsRateUs.IS_FIRST_SHOWING, false);
            HighlightsRateUs.GetInstance().ResetTriggerByKey(HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_TRIGGER);

            ReviewPopupManager.GetInstance().TrackPopup();
            highlightsRateUs.PromptForReviewWithDelegate(ReviewPopupManager.GetInstance());
        }
    }
#endregion

    public void NextWorldCallback()
    {
        MainMenuView.GetInstance().MoveToNextWorld();

        SettingsAndParentPageButton.GetInstance().CloseButtonLayerCallback();
    }

    public void PreviousWorldCallback()
    {
        MainMenuView.GetInstance().MoveToPreviousWorld();
        SettingsAndParentPageButton.GetInstance().CloseButtonLayerCallback();
    }

    public void SuperChallengeFailPopupCloseButtonCallback()
    {
        mainMenuView.CloseSuperChallengeFailPopup();
    }

    public void DailyChallengesButtonCallback()
    {
        TrackDailyChallengesButton();
        DailyChallengesManager.GetInstance().SetChallengeAlreadySeen();
        SetDailyChallengesButtonState();
        mainMenuView.OpenDailyChallengesPopup();
    }

    /// <summary>
    /// Indexes the array directly, so an index outside worlds throws IndexOutOfRangeException.
    /// </summary>
    public World GetWorldAtIndex(int index)
    {
        return worlds[index];
    }

    public World GetCurrentWorld()
    {
        return GetWorldAtIndex(MainMenuController.CurrentWorldIndex);
    }

    /// <summary>
    /// Consumes the ShowCvrPageAtStart flag: it returns true at most once per setting of that flag.
    /// </summary>
    public bool IsDecideLaterFromUniversalLinkFlow()
    {
        if(UserManager.GetInstance().IsDecideLaterOrExpired() && DecideLaterManager.GetInstance().ShowCvrPageAtStart)
        {
            DecideLaterManager.GetInstance().ShowCvrPageAtStart = false;
            return true;
        }
            
        return false;
    }

    public bool IsBonusContentAnimationFlow()
    {
        return SpecialContentManager.GetInstance().HasNewOffer() && !SpecialContentManager.GetInstance().IsMessageDisplayed();
    }

    /// <summary>
    /// Consumes the reveal as well: the first call marks the active offer revealed, so later calls
    /// return false.
    /// </summary>
    public bool IsBonusContentAnimationRevealFlow()
    {
        bool result = !SpecialContentManager.GetInstance().IsActiveOfferRevealed();
        if(result)
        {
            SpecialContentManager.GetInstance().SetActiveOfferRevealed();
        }

        return result;
    }

    public bool IsFirstTimeUserExperienceAnimationFlow()
    {
        return IsFirstTimeUserExperience && UserManager.GetInstance().IsSubscriber();
    }

    /// <summary>
    /// Writes only the stored preference. The IsFirstTimeUserExperience property keeps the value
    /// read in Start until the next Start.
    /// </summary>
    public void SetIsFirstTimeUserExperienceFlag(bool value)
    {
        CustomPlayerPrefs.SetBool(IS_FIRST_TIME_USER_EXPERIENCE_TAG, value);
    }

    public void Populate()
    {
        //Calculate number of worlds
        //Number of weeks divided by weeks per page
        int numberOfWeeks = SubscriptionManager.GetInstance().GetNumberOfEligibleWeeks() + 1;
        // Ceiling division of weeks by WEEKS_IN_WORLD, with one week added to the eligible count.
        // For example, with 4 weeks per world, 8 eligible weeks give 9 weeks and (9+3)/4 = 3
        // pages.
        int numPages = (numberOfWeeks + SubscriptionManager.WEEKS_IN_WORLD - 1) / SubscriptionManager.WEEKS_IN_WORLD;

        // Add Email world
        mainMenuView.AddEmailWorld(numPages);
        mainMenuView.AddWorlds(numPages);
        // The conversion world is added after the regular worlds, which is why ShouldUpdateUI
        // leaves one world out of the count for these users.
        if(UserManager.GetInstance().IsDecideLaterOrExpired())
        {
            mainMenuView.AddConversionWorld();
        }
    }

    /// <summary>
    /// The first drag stops bobbing and saves that choice, so bobbing stays off in later sessions
    /// too.
    /// </summary>
    public void StopBobOnDrag(PointerEventData data)
    {
        TrackBinScroll();
        SettingsAndParentPageButton.GetInstance().CloseButtonLayerCallback();
        if(ShouldBob)
        {
            GetCurrentWorld().StopBob();
            mainMenuView.StopBobAnimation();
            ShouldBob = false;
            CustomPlayerPrefs.SetBool(SHOULD_BOB_TAG, false);
        }
    }

    /// <summary>
    /// An index at or past the end of worlds counts as not downloaded instead of throwing.
    /// </summary>
    public bool IsWorldDownloaded(int worldIndex)
    {
        if(worldIndex >= worlds.Length)
        {
            return false;
        }

        return worlds[worldIndex].isDownloaded;
    }

    /// <summary>
    /// Week 0 is ignored. For other weeks, the position within the world is the week minus the
    /// weeks of all earlier worlds. For example, with 4 weeks per world and week 6 mapped to world
    /// 2, that gives 6-4=2.
    /// </summary>
    public void GoToWeek(int weekIndex)
    {
        if(weekIndex == 0)
        {
            return;
        }

        int worldIndex = SubscriptionManager.GetWorldFromWeek(weekIndex);
        int weekIndexInWorld = weekIndex - (worldIndex - 1) * SubscriptionManager.WEEKS_IN_WORLD;

        mainMenuView.GoToWorld(worldIndex);

        // Below the last slot the position is advanced by one. For example, 2 becomes 3 and
        // selects weeks[2]. A last-slot value of 4 stays 4 and selects weeks[3].
        if(weekIndexInWorld != SubscriptionManager.WEEKS_IN_WORLD)
        {
            weekIndexInWorld++;
        }

        World world = worlds[worldIndex];
        Week[] weeks = world.weeksContent.GetComponentsInChildren<Week>();
        // Mathf.Min clamps the slot to the weeks actually present under weeksContent.
        Week targetWeek = weeks[Mathf.Min(weeks.Length, weekIndexInWorld) - 1];
        Vector3 targetPos = targetWeek.transform.localPosition;
        float height = targetWeek.GetComponent<RectTransform>().rect.height * 0.5f;

        // Moves the bin by the negated local position of the week, offset by half the week's
        // height.
        mainMenuView.SetBinPositionInWorld(world, -targetPos + new Vector3(0.0f, height, 0.0f));
    }

    /// <summary>
    /// True while the current page is one of the unlocked worlds, that is, not the trailing
    /// conversion world of a decide-later or expired user.
    /// </summary>
    public bool ShouldUpdateUI()
    {
        int unlockedWorlds = worlds.Length;
        if(UserManager.GetInstance().IsDecideLaterOrExpired())
        {
            unlockedWorlds--;
        }

        return MainMenuController.CurrentWorldIndex < unlockedWorlds;
    }

    /// <summary>
    /// Passes the current scene's build index to SecretRoomManager.Init before starting the
    /// asynchronous load of garvetraScene.
    /// </summary>
    public void OnGarvetraEntered()
    {   
        SecretRoomManager.Init(SceneManager.GetActiveScene().buildIndex);
        SceneManager.LoadSceneAsync(garvetraScene);
    }

    void TrackDailyChallengesButton()
    {
        mixpanel.Value eventProperties = new mixpanel.Value();
        // Day is shifted by one before it is reported.
        eventProperties["challenge_day"] = DailyChallengesManager.GetInstance().GetCurrentChallenge().Day + 1;

        // This event is sent to AppsFlyer only.
        List<HighlightsAnalytics.AnalyticsServices> af_only = new List<HighlightsAnalytics.AnalyticsServices>();
        af_only.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);

        HighlightsAnalytics.GetInstance().TrackEventWithProperties("daily_challenge_button", eventProperties, af_only);
    }

    public void TrackConversionScreen(string source)
    {   
        mixpanel.Value eventProperties = new mixpanel.Value();
        eventProperties["source"] = source;

        List<HighlightsAnalytics.AnalyticsServices> af_only = new List<HighlightsAnalytics.AnalyticsServices>();
        af_only.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);

        HighlightsAnalytics.GetInstance().TrackEventWithProperties("see_cvr_world", eventProperties, af_only);
    }

    void TrackEmailWorld(string source)
    {   
        mixpanel.Value eventProperties = new mixpanel.Value();
        eventProperties["source"] = source;

        List<HighlightsAnalytics.AnalyticsServices> af_only = new List<HighlightsAnalytics.AnalyticsServices>();
        af_only.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
        
        HighlightsAnalytics.GetInstance().TrackEventWithProperties("world0_seen", eventProperties, af_only);
    }

    /// <summary>
    /// The stored flag makes this event fire once per install. The elapsed time is seconds since
    /// the scene loaded, truncated to an int, and the event goes to both AppsFlyer and Mixpanel.
    /// </summary>
    public void TrackBinScroll()
    {
        if(CustomPlayerPrefs.GetBool(MainMenuController.BIN_SCROLL_TAG, true))
        {
            CustomPlayerPrefs.SetBool(MainMenuController.BIN_SCROLL_TAG, false);

            mixpanel.Value eventProperties = new mixpanel.Value();
            eventProperties["time_from_open"] = (int)Time.timeSinceLevelLoad;

            List<HighlightsAnalytics.AnalyticsServices> mixpanel_and_af = new List<HighlightsAnalytics.AnalyticsServices>();
            mixpanel_and_af.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
            mixpanel_and_af.Add(HighlightsAnalytics.AnalyticsServices.MIXPANEL);    

            HighlightsAnalytics.GetInstance().TrackEventWithProperties("bin_scroll", eventProperties, mixpanel_and_af);
        }
    }

    /// <summary>
    /// Works the same way as TrackBinScroll, with its own flag, so the first world swipe is
    /// reported once per install.
    /// </summary>
    void TrackWorldSwipe()
    {
        if(CustomPlayerPrefs.GetBool(MainMenuController.WORLD_SWIPE_TAG, true))
        {
            CustomPlayerPrefs.SetBool(MainMenuController.WORLD_SWIPE_TAG, false);

            mixpanel.Value eventProperties = new mixpanel.Value();
            eventProperties["time_from_open"] = (int)Time.timeSinceLevelLoad;

            List<HighlightsAnalytics.AnalyticsServices> mixpanel_and_af = new List<HighlightsAnalytics.AnalyticsServices>();
            mixpanel_and_af.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
            mixpanel_and_af.Add(HighlightsAnalytics.AnalyticsServices.MIXPANEL);    

            HighlightsAnalytics.GetInstance().TrackEventWithProperties("world_swipe", eventProperties, mixpanel_and_af);
        }
    }
}
