using System;
using GalraNix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartUpTests
{
    [Fact]
    public void UnpaidUserIsSentToTheOfferScreenAfterTheLogo()
    {
        using (var game = new GameRun())
        {
            game.Do("wait 2");
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
            game.Do("wait 2");
            Assert.Equal("OfferScreen", SceneManager.GetActiveScene().name);
            Assert.True(game.Logged("User state: UNSET"));
        }
    }

    // Job 1: the start-of-session events go out once per start, from the splash, with the
    // deep-link path that opened the app as their source; the open counter is kept.
    [Fact]
    public void StartEventsGoOutOnceWithTheDeepLinkSource()
    {
        using (var game = new GameRun(null, d => DeepLinkManager.GetInstance().path = DeepLinkManager.Path.EmailWorld))
        {
            game.Do("wait 4");
            Assert.Single(Runtime.logLines, l => l.Contains("event app_open {\"n_times_app_open\": 1, \"source\": \"deeplink_EmailWorld\"}"));
            Assert.True(game.Logged("event splash_screen") && game.Logged("event new_install"));
            Assert.Equal(2, CustomPlayerPrefs.GetInt("NUMBER_OF_APP_OPENS", 1));
        }
        MainMenuController.ShouldOpenEmailWorldAtStart = false;
    }

    // Job 1, the other branches: a kept subscriber passes the receipt check (the store's empty
    // receipt leaves the state) and goes through the loading screen to the menu; a kept
    // decide-later user goes straight to the offer screen, marked as shown again.
    [Fact]
    public void KeptStateDecidesBetweenMenuAndOfferScreen()
    {
        using (var game = new GameRun(null, d => Kept(UserManager.State.PAYING)))
        {
            game.Do("wait 4");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(game.Logged("User state: PAYING"));
            Assert.False(SceneLoadingScreen.isLoading);
        }
        OfferScreenManager.IsOSRethrown = false;
        using (var game = new GameRun(null, d => Kept(UserManager.State.DECIDE_LATER)))
        {
            game.Do("wait 4");
            Assert.Equal("OfferScreen", SceneManager.GetActiveScene().name);
            Assert.True(OfferScreenManager.IsOSRethrown);
            Assert.False(game.Logged("colto receipt check"));
        }
    }

    internal static void Kept(UserManager.State state)
    {
        UserManager.GetInstance().SetState(state);
        PlayerPrefs.Save();
    }

    // Job 2: the served configuration asks for 0.9.0; an older app goes to ForceUpdate, and
    // Update opens the store only after the parent gate.
    [Fact]
    public void OutdatedVersionIsSentToForceUpdateAndOpensTheStore()
    {
        using (var game = new GameRun(null, d => Runtime.version = "0.8.0"))
        {
            game.Do("wait 4");
            Assert.Equal("ForceUpdate", SceneManager.GetActiveScene().name);
            Assert.False(game.Logged("User state"));
            game.Do("click UpdateButton");
            Assert.False(game.Logged("OpenURL"));
            Gate.Pass(game);
            Assert.True(game.Logged("OpenURL: " + Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "store"));
        }
    }

    // Job 18 (labels): this build shows neither the FPS nor the build-info label.
    [Fact]
    public void FpsAndBuildInfoLabelsFollowTheConfiguration()
    {
        using (var game = new GameRun())
        {
            Assert.Null(GameObject.Find("FPSLabel"));
            Assert.Null(GameObject.Find("BuildInfoLabel"));
            Assert.NotNull(GameObject.Find("HighlightsLogo"));
        }
    }
}
