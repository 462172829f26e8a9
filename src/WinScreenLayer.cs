/*
 * Handles the win screen's buttons. Each callback logs an analytics event, plays a click sound,
 * and then either hands off to the WinScreenManager found in Start or sets up and loads a game
 * scene itself. On Android the hardware back key acts as the home button, but only while that
 * button has nonzero scale. The tracking helpers send an empty property value to AppsFlyer, and
 * the star tap also goes to Mixpanel.
 */
using System.Collections.Generic;
using UnityEngine;

public class WinScreenLayer : MonoBehaviour
{
    private WinScreenManager manager;
    private GameObject homeButton;

    void Start()
    {
        // Both objects are looked up by scene name, so the button callbacks depend on Start having
        // run first.
        manager = GameObject.Find("WinScreenManager").GetComponent<WinScreenManager>();
        homeButton = GameObject.Find("HomeButton");
    }

    public void HomeButtonCallback()
    {
        TrackHomeButton();
        SoundManager.GetInstance().Play("Back Button");
        manager.GoHome();
    }

    public void PlayAgainButtonCallback()
    {
        TrackReplayButton();
        SoundManager.GetInstance().Play("Back Button");
        manager.PlayAgain();
    }

    public void PlayNextButtonCallback()
    {
        TrackNextButton();
        SoundManager.GetInstance().Play("Back Button");
        manager.PlayNext();
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            AndroidHardwareBackButtonBehaviour();
        }
    }

    public void StarClickedCallback()
    {
        TrackStarTapped();
    }

    public void PlaySuperChallengeCallback()
    {
        SoundManager.GetInstance().Play("Puzzle Click");
        // Selects exercise 6 of the current week before loading the Hidden Pictures scene.
        HiddenPicturesManager.SetCurrentExercise(6, HiddenPicturesManager.currentWeekIndex);
        SceneLoadingScreen loadingScreen = SceneLoadingScreen.Create();
        loadingScreen.LoadScene("Scenes/HiddenPictures");
    }

    public void PlayRacerCallback()
    {
        SoundManager.GetInstance().Play("Puzzle Click");
        // The racer exercise is the world derived from the current week, and "win screen" is
        // recorded as the Racer start source.
        RacerManager.SetCurrentExercise(SubscriptionManager.GetWorldFromWeek(HiddenPicturesManager.currentWeekIndex));
        SceneLoadingScreen loadingScreen = SceneLoadingScreen.Create();
        RacerManager.startingSource = "win screen";
        loadingScreen.LoadScene("Scenes/Racer");
    }

    public void AndroidHardwareBackButtonBehaviour()
    {
        // A zero scale is treated as the home button being hidden, and then back does nothing.
        if (homeButton.transform.localScale != Vector3.zero)
        {
            HomeButtonCallback();
        }
    }

    private void TrackHomeButton()
    {
        // An empty property value is sent with each event; the list chooses which analytics
        // services receive it.
        mixpanel.Value properties = new mixpanel.Value();
        List<GalraNix.HighlightsAnalytics.AnalyticsServices> toTrack = new List<GalraNix.HighlightsAnalytics.AnalyticsServices>();
        toTrack.Add(GalraNix.HighlightsAnalytics.AnalyticsServices.APPSFLYER);

        GalraNix.HighlightsAnalytics.GetInstance().TrackEventWithProperties("win_screen_home_button", properties, toTrack);
    }

    private void TrackReplayButton()
    {
        mixpanel.Value properties = new mixpanel.Value();
        List<GalraNix.HighlightsAnalytics.AnalyticsServices> toTrack = new List<GalraNix.HighlightsAnalytics.AnalyticsServices>();
        toTrack.Add(GalraNix.HighlightsAnalytics.AnalyticsServices.APPSFLYER);

        GalraNix.HighlightsAnalytics.GetInstance().TrackEventWithProperties("win_screen_replay_button", properties, toTrack);
    }

    private void TrackNextButton()
    {
        mixpanel.Value properties = new mixpanel.Value();
        List<GalraNix.HighlightsAnalytics.AnalyticsServices> toTrack = new List<GalraNix.HighlightsAnalytics.AnalyticsServices>();
        toTrack.Add(GalraNix.HighlightsAnalytics.AnalyticsServices.APPSFLYER);

        GalraNix.HighlightsAnalytics.GetInstance().TrackEventWithProperties("win_screen_next_button", properties, toTrack);
    }

    private void TrackStarTapped()
    {
        mixpanel.Value properties = new mixpanel.Value();
        List<GalraNix.HighlightsAnalytics.AnalyticsServices> toTrack = new List<GalraNix.HighlightsAnalytics.AnalyticsServices>();
        toTrack.Add(GalraNix.HighlightsAnalytics.AnalyticsServices.APPSFLYER);
        // Only the star tap is also sent to Mixpanel.
        toTrack.Add(GalraNix.HighlightsAnalytics.AnalyticsServices.MIXPANEL);

        GalraNix.HighlightsAnalytics.GetInstance().TrackEventWithProperties("win_screen_star_tap", properties, toTrack);
    }
}
