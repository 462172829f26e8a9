using GalraNix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Answers the parent gate's multiplication as a grown-up would.</summary>
static class Gate
{
    public static void Pass(GameRun game, int offset = 0)
    {
        string[] q = GameObject.Find("ParentGate(Clone)/Canvas/Panel/Question").GetComponent<Text>().text.Split(' ');
        int answer = int.Parse(q[0]) * int.Parse(q[2]) + offset;
        game.Do("type ParentGate/Canvas/Panel/AnswerInput " + answer, "click ParentGate/Canvas/Panel/SubmitButton");
    }
}

public class ServicesTests
{
    static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

    // Job 8: a decide-later user subscribes from the conversion world; past the gate the store
    // refuses, the failure is tracked and the blocker closes; the price is the store's.
    [Fact]
    public void SubscribeFromTheConversionWorldReachesTheRefusal()
    {
        using (var game = new GameRun("Menu", d => StartUpTests.Kept(UserManager.State.DECIDE_LATER)))
        {
            game.Do("wait 2", "click SubscribeButton");
            Gate.Pass(game);
            game.Do("wait 1");
            Assert.True(game.Logged("subscription_failed {\"reason\": \"PaymentDeclined\"}"));
            Assert.False(AsyncProcessLoadingScreen.isProcessing);
            Assert.Equal("Subscribing", GameObject.Find("AsyncProcessLoadingScreen(Clone)/Canvas/Panel/Label").GetComponent<Text>().text);
            Assert.Equal(UserManager.State.DECIDE_LATER, UserManager.GetInstance().GetState());
            Assert.Equal("then $4.99 a month", GameObject.Find("ConversionWorld(Clone)/Dialog/PriceItemAndroid/Text").GetComponent<Text>().text);
        }
    }

    // Job 13: the label opens; Settings opens over the menu and shows the terms in the web view;
    // the parent page needs the gate (a wrong answer keeps it shut).
    [Fact]
    public void SettingsAndParentPageOpenFromTheLabel()
    {
        using (var game = new GameRun("Menu"))
        {
            game.Do("wait 1", "click SettingsAndParentPageButton", "wait 1");
            Assert.True(SettingsAndParentPageButton.GetInstance().isOpen);
            game.Do("click SettingsButton", "wait 0.5");
            Assert.True(Loaded("Settings"));
            game.Do("click AppSettingsLayer/Canvas/Panel/TermsOfServiceButton");
            Assert.True(game.Logged("WebView: shown"));
            game.Do("click AppSettingsLayer/Canvas/Panel/CloseButton", "wait 0.5");
            Assert.False(Loaded("Settings"));
            game.Do("click ParentPageButton");
            Gate.Pass(game, 1);
            game.Do("wait 0.5");
            Assert.False(Loaded("ParentPage"));
            game.Do("click ParentPageButton");
            Gate.Pass(game);
            game.Do("wait 0.5");
            Assert.True(Loaded("ParentPage"));
        }
    }

    // Job 15: the newer file is fetched and kept with its version; words follow the device
    // language; with the kept version the server answers "updated" and the file stays.
    [Fact]
    public void LocalizationFileIsFetchedWhenNewerAndKept()
    {
        using (var game = new GameRun())
        {
            game.Do("wait 0.5");
            Assert.True(game.Logged("Localization file - new version is 1"));
            var words = HiddenPicturesLocalizationManager.GetInstance();
            Assert.Equal("apple", words.GetLocalizedWord("apple"));
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
            try { Assert.Equal("manzana", words.GetLocalizedWord("apple")); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            Assert.Equal("no-such-word", words.GetLocalizedWord("no-such-word"));

            string kept = System.IO.File.ReadAllText(System.IO.Path.Combine(game.dataDir, "hp_localizations.json"));
            using (var again = new GameRun(null, d => { System.IO.File.WriteAllText(System.IO.Path.Combine(d, "hp_localizations.json"), kept); CustomPlayerPrefs.SetInt("LOCALIZATION_JSON_VERSION", 1); PlayerPrefs.Save(); }))
            {
                again.Do("wait 0.5");
                Assert.True(again.Logged("the file is already up to date"));
                Assert.Equal(1, CustomPlayerPrefs.GetInt("LOCALIZATION_JSON_VERSION", -1));
                Assert.Equal("ball", HiddenPicturesLocalizationManager.GetInstance().GetLocalizedWord("ball"));
            }
        }
    }

    // Job 16: the menu asks once for push permission (Accept prompts, and push_accepted is
    // tracked once); a subscriber who played enough racers gets the review prompt, and Rate
    // opens the store.
    [Fact]
    public void MenuShowsThePushPopupOnceAndTheReviewPrompt()
    {
        FirstOpening();
        using (var game = new GameRun("Menu", d => { CustomPlayerPrefs.SetInt(HighlightsRateUs.RACERS_PLAYED_TRIGGER, 3); StartUpTests.Kept(UserManager.State.PAYING); }))
        {
            game.Do("wait 1");
            Assert.True(ReviewPopupManager.GetInstance().IsOpen());
            game.Do("click ReviewPopup/Canvas/Panel/RateButton");
            Assert.True(game.Logged("OpenURL: ") && CustomPlayerPrefs.GetBool(HighlightsRateUs.HAS_USER_GIVEN_RATINGS_FLAG));
            Assert.NotNull(GameObject.Find("PushNotificationsPermissionsPopup(Clone)"));
            game.Do("click AcceptButton", "wait 0.1");
            Assert.True(game.Logged("prompting for push notifications") && HighlightsPushNotifications.GetInstance().IsPushAccepted());
            Assert.Null(GameObject.Find("PushNotificationsPermissionsPopup(Clone)"));
            PushNotificationsPermissionsPopup.TryToOpenPopup();
            game.Do("wait 0.1");
            Assert.Null(GameObject.Find("PushNotificationsPermissionsPopup(Clone)"));
            Assert.Single(UnityEngine.Runtime.logLines, l => l.Contains("event push_accepted"));
        }
    }

    // MainMenuController checks the review prompt only on its first Start in a process.
    internal static void FirstOpening() =>
        typeof(MainMenuController).GetField("isFirstOpening", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);

    // Job 17: Escape closes the topmost layer (parent gate, then settings) and quits last.
    [Fact]
    public void BackKeyClosesTheTopmostLayerThenQuits()
    {
        using (var game = new GameRun("Menu"))
        {
            game.Do("wait 1", "click SettingsAndParentPageButton", "wait 1", "click SettingsButton", "wait 0.5", "click ParentPageButton");
            Assert.True(ParentGateManager.GetInstance().IsOpen());
            game.Do("key escape");
            Assert.False(ParentGateManager.GetInstance().IsOpen());
            Assert.True(Loaded("Settings"));
            game.Do("key escape", "wait 0.5");
            Assert.False(Loaded("Settings"));
            Assert.False(game.Logged("Quit"));
            game.Do("key escape");
            Assert.True(game.Logged("Quit"));
        }
    }

    // Job 17 (win screen): back does nothing until the Home button shows, then goes home.
    [Fact]
    public void WinScreenBackGoesHomeOnceTheButtonsShow()
    {
        using (var game = Puzzle.Open())
        {
            Puzzle.FindAll(game);
            for (int i = 0; i < 300 && !Loaded("WinScreen"); i++) game.Do("wait 0");
            game.Do("key escape", "wait 1");
            Assert.True(Loaded("WinScreen"));
            game.Do("wait 15", "key escape", "wait 3");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }
    }

    // Job 18: while a loading screen runs, the back key does nothing.
    [Fact]
    public void LoadingScreensBlockTheBackKey()
    {
        using (var game = new GameRun("Menu"))
        {
            game.Do("wait 1");
            AsyncProcessLoadingScreen blocker = AsyncProcessLoadingScreen.Create();
            blocker.Open();
            game.Do("key escape");
            Assert.False(game.Logged("Quit"));
            blocker.Close();
            SceneLoadingScreen.Create().LoadScene("Scenes/Menu");
            Assert.True(SceneLoadingScreen.isLoading);
            game.Do("key escape", "wait 1");
            Assert.False(game.Logged("Quit"));
            Assert.False(SceneLoadingScreen.isLoading);
            game.Do("key escape");
            Assert.True(game.Logged("Quit"));
        }
    }
}
