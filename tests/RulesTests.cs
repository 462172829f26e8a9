/*
 * Checks the rules beneath the menus without a full play-through. It covers subscription receipt
 * checks against canned server answers, user state predicates, start-up cohort choice, version
 * support, e-mail validation, review prompt thresholds, localization, observer order,
 * eligible-week counting and endless scroll snapping. Most tests build a GameRun for its start-up
 * side effects and then call the singletons directly, reaching private members by reflection. The
 * server address is an environment variable that can be pointed at a temporary folder of files.
 * CustomPlayerPrefs values seed or read the stored state, so each test sets what it needs just
 * before the call it checks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using GalraNix;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Records the callbacks the subscription manager makes: checks counts receipt-check
    /// completions, and subscribed turns true on success. Subscribe failures are ignored.
    /// </summary>
    class Origin : SubscribeDelegate, ReceiptCheckDelegate
    {
        public int checks;
        public bool subscribed;
        public void OnSubscribeCompleted() { subscribed = true; }
        public void OnSubscribeFailed(bool userCancel) { }
        public void OnReceiptCheckCompleted() { checks++; }
    }

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    /// <summary>
    /// Milliseconds in a day, used to place expiry and start times around Now.
    /// </summary>
    const long Day = 86400000L;

    // A folder standing in for the receipt server with a chosen JSON answer ("ping" makes it
    // reachable); the address setting points at it.
    static string AnswerFolder(bool online)
    {
        // A fresh folder named by a GUID on every call, so answer files from other tests never mix
        // in.
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        if (online) File.WriteAllText(Path.Combine(dir, "ping"), "ok");
        // The folder's file URI gets a trailing slash so that names such as receipt and ping
        // resolve to files inside it.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", new Uri(dir).AbsoluteUri + "/");
        return dir;
    }

    /// <summary>
    /// Starts a receipt check for origin with false as its second argument and gives it a tenth of
    /// a second. Each call adds one to origin.checks, which is why the first test ends at four.
    /// </summary>
    static void Check(GameRun game, Origin origin)
    {
        SubscriptionManager.GetInstance().ReceiptCheck(origin, false);
        game.Do("wait 0.1");
    }

    // ReceiptCheckerImpl_Android: an empty receipt leaves the state; the server's answer makes
    // a free trial (paymentState 2, start date kept), a paying user, or (the real server
    // stand-in) an expired one with the start date cleared.
    [Fact]
    public void ReceiptAnswersSetTheUserState()
    {
        using (var game = new GameRun())
        {
            game.Do("wait 4");
            var origin = new Origin();
            Check(game, origin);
            Assert.Equal(1, origin.checks);
            Assert.True(UserManager.GetInstance().IsUnset());

            string token = JsonSerializer.Serialize(new { purchaseToken = "t1" });
            // The store receipt is nested JSON three levels deep: a Payload string holding a json
            // string that holds the purchaseToken.
            UnityPurchasing.TestStore.SetPaid(JsonSerializer.Serialize(new { Payload = JsonSerializer.Serialize(new { json = token }) }));
            SubscriptionManager.GetInstance().Subscribe(origin, false);
            game.Do("wait 0.2");
            Assert.True(origin.subscribed);

            // The original address is saved so the last check can be sent back to it.
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            string dir = AnswerFolder(true);
            long start = Now - 3 * Day;
            // The answer has an expiry four days ahead, a start three days back and paymentState
            // 2. This must give FREE_TRIAL and store that start time under KEY_START_DATE_IN_MS.
            File.WriteAllText(Path.Combine(dir, "receipt"), "{\"expiryTimeMillis\":\"" + (Now + 4 * Day) + "\",\"current_date_ms\":" + Now + ",\"paymentState\":2,\"orderId\":\"o1\",\"startTimeMillis\":\"" + start + "\"}");
            Check(game, origin);
            Assert.Equal(UserManager.State.FREE_TRIAL, UserManager.GetInstance().GetState());
            Assert.Equal(start.ToString(), CustomPlayerPrefs.GetString(ReceiptCheckerImpl_Android.KEY_START_DATE_IN_MS));

            // With paymentState 1 and a newer start, the state must become PAYING while the stored
            // start keeps the earlier value.
            File.WriteAllText(Path.Combine(dir, "receipt"), "{\"expiryTimeMillis\":\"" + (Now + Day) + "\",\"current_date_ms\":" + Now + ",\"paymentState\":1,\"orderId\":\"o2\",\"startTimeMillis\":\"" + Now + "\"}");
            Check(game, origin);
            Assert.Equal(UserManager.State.PAYING, UserManager.GetInstance().GetState());
            Assert.Equal(start.ToString(), CustomPlayerPrefs.GetString(ReceiptCheckerImpl_Android.KEY_START_DATE_IN_MS));

            // Once the original address is restored, its answer must turn the user EXPIRED, clear
            // the stored start and leave one eligible week.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server);
            Check(game, origin);
            Assert.Equal(UserManager.State.EXPIRED, UserManager.GetInstance().GetState());
            Assert.Equal("", CustomPlayerPrefs.GetString(ReceiptCheckerImpl_Android.KEY_START_DATE_IN_MS));
            Assert.Equal(1, SubscriptionManager.GetInstance().GetNumberOfEligibleWeeks());
            Assert.Equal(4, origin.checks);
        }
    }

    // Offline the receipt check is local: a stored expiry in the past expires a subscriber, one
    // in the future brings back the stored weeks (kept minus the 9 starting ones), none leaves
    // the state.
    [Fact]
    public void LocalCheckFollowsTheStoredExpiry()
    {
        using (var game = new GameRun("OfferScreen"))
        {
            game.Do("wait 0.1");
            // The folder has no ping file, so the server is unreachable and the check runs
            // locally.
            AnswerFolder(false);
            var origin = new Origin();
            // With no expiry stored yet, FREE_TRIAL is left as it is.
            UserManager.GetInstance().SetState(UserManager.State.FREE_TRIAL);
            Check(game, origin);
            Assert.Equal(UserManager.State.FREE_TRIAL, UserManager.GetInstance().GetState());

            // An expiry a day ahead with 3 stored weeks keeps the state and gives 3 + 9 = 12
            // eligible weeks.
            CustomPlayerPrefs.SetString("last_expiration_date_in_ms", (Now + Day).ToString());
            CustomPlayerPrefs.SetInt("number_of_eligible_weeks", 3);
            Check(game, origin);
            Assert.Equal(UserManager.State.FREE_TRIAL, UserManager.GetInstance().GetState());
            Assert.Equal(12, SubscriptionManager.GetInstance().GetNumberOfEligibleWeeks());

            // An expiry a day in the past turns the subscriber EXPIRED.
            CustomPlayerPrefs.SetString("last_expiration_date_in_ms", (Now - Day).ToString());
            Check(game, origin);
            Assert.Equal(UserManager.State.EXPIRED, UserManager.GetInstance().GetState());
            Assert.Equal(3, origin.checks);
            // No Server Result line may be logged, which shows no server answer was used.
            Assert.False(game.Logged("Server Result"));
        }
    }

    [Fact]
    public void UserStatePredicates()
    {
        using (var game = new GameRun("OfferScreen"))
        {
            var user = UserManager.GetInstance();
            // Every State value is walked, so a newly added one is also checked against all three
            // predicates.
            foreach (UserManager.State state in Enum.GetValues(typeof(UserManager.State)))
            {
                user.SetState(state);
                Assert.Equal(state == UserManager.State.FREE_TRIAL || state == UserManager.State.PAYING, user.IsSubscriber());
                Assert.Equal(state == UserManager.State.DECIDE_LATER || state == UserManager.State.EXPIRED, user.IsDecideLaterOrExpired());
                Assert.Equal(state == UserManager.State.UNSET, user.IsUnset());
            }
        }
    }

    /// <summary>
    /// Starts the game on the given platform with an optional forced cohort and a stored cohort
    /// written to prefs in the setup callback. After four seconds it checks that the chosen cohort
    /// was logged as install_cohort. The singleton is returned and read after the run is disposed.
    /// </summary>
    static HighlightsAbTest StartWithCohorts(RuntimePlatform platform, string forced, string stored)
    {
        using (var game = new GameRun(null, d =>
        {
            Runtime.platform = platform;
            if (forced != null) CustomPlayerPrefs.SetString("DEBUG_FORCE_COHORT", forced);
            CustomPlayerPrefs.SetString("AB_TEST_COHORT", stored);
            PlayerPrefs.Save();
        }))
        {
            game.Do("wait 4");
            Assert.True(game.Logged("install_cohort = \"" + HighlightsAbTest.GetInstance().cohort + "\""));
            return HighlightsAbTest.GetInstance();
        }
    }

    // Android always takes the control cohort; elsewhere a forced cohort wins, and a stored
    // UNSET (the secret room's "not forced") or nothing keeps the drawn one.
    [Fact]
    public void CohortChoiceAtStartUp()
    {
        // On Android both the forced C and the stored D are ignored, and A is chosen.
        Assert.Equal(HighlightsAbTest.Cohorts.A, StartWithCohorts(RuntimePlatform.Android, "C", "D").cohort);
        // Forcing C also sets flowSegment to F.
        var forced = StartWithCohorts(RuntimePlatform.IPhonePlayer, "C", "D");
        Assert.Equal(HighlightsAbTest.Cohorts.C, forced.cohort);
        Assert.Equal(HighlightsAbTest.FlowSegment.F, forced.flowSegment);
        // A forced UNSET gives way to the stored D, which brings offerScreenSegment V.
        var kept = StartWithCohorts(RuntimePlatform.IPhonePlayer, "UNSET", "D");
        Assert.Equal(HighlightsAbTest.Cohorts.D, kept.cohort);
        Assert.Equal(HighlightsAbTest.OfferScreenSegment.V, kept.offerScreenSegment);
        // With nothing forced, the stored E is used.
        Assert.Equal(HighlightsAbTest.Cohorts.E, StartWithCohorts(RuntimePlatform.IPhonePlayer, null, "E").cohort);
    }

    // Versions compare part by part as numbers.
    [Fact]
    public void ForceUpdateComparesVersionsByParts()
    {
        using (var game = new GameRun("OfferScreen"))
        {
            // The required android version is 1.10.0. 1.2.0 must fail because 2 is below 10 as a
            // number, even though "2" sorts after "10" as text. Equal and newer versions pass.
            string json = "{\"version_android\": \"1.10.0\"}";
            Runtime.version = "1.2.0";
            Assert.False(HighlightsForceUpdate.GetInstance().IsCurrentVersionSupported(json));
            Runtime.version = "1.10.0";
            Assert.True(HighlightsForceUpdate.GetInstance().IsCurrentVersionSupported(json));
            Runtime.version = "1.10.1";
            Assert.True(HighlightsForceUpdate.GetInstance().IsCurrentVersionSupported(json));
        }
    }

    [Fact]
    public void EmailAddressCheck()
    {
        var email = HighlightsEmail.GetInstance();
        // Rejected inputs are a missing @, a space, two @ signs, a domain without a dot, an empty
        // string and null.
        Assert.True(email.IsEmailValid("grown.up@example.org"));
        Assert.False(email.IsEmailValid("grown.up.example.org"));
        Assert.False(email.IsEmailValid("grown up@example.org"));
        Assert.False(email.IsEmailValid("grown@up@example.org"));
        Assert.False(email.IsEmailValid("grown.up@example"));
        Assert.False(email.IsEmailValid(""));
        Assert.False(email.IsEmailValid(null));
    }

    // The first review prompt waits for 3 racers, later ones for 10 puzzles since the last;
    // never after a rating or for a non-subscriber. The push popup never shows once accepted.
    [Fact]
    public void ReviewPromptThresholdsAndOneShotFlags()
    {
        using (var game = new GameRun("Menu", d => StartUpTests.Kept(UserManager.State.PAYING)))
        {
            game.Do("wait 0.5");
            // CheckRateUsStatus is private, so it is found by reflection and run on the menu
            // controller instance.
            MethodInfo check = typeof(MainMenuController).GetMethod("CheckRateUsStatus", BindingFlags.NonPublic | BindingFlags.Instance);
            // prompted runs the check, notes whether the review popup opened, then closes it so
            // the next call starts with no popup.
            Func<bool> prompted = () =>
            {
                check.Invoke(MainMenuController.GetInstance(), null);
                bool open = ReviewPopupManager.GetInstance().IsOpen();
                ReviewPopupManager.GetInstance().CloseButtonCallback();
                return open;
            };
            // With ten puzzles but only two racers nothing shows; at three racers the first prompt
            // opens.
            CustomPlayerPrefs.SetInt(HighlightsRateUs.RACERS_PLAYED_TRIGGER, 2);
            CustomPlayerPrefs.SetInt(HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_TRIGGER, 10);
            Assert.False(prompted());
            CustomPlayerPrefs.SetInt(HighlightsRateUs.RACERS_PLAYED_TRIGGER, 3);
            Assert.True(prompted());
            // Showing the prompt clears IS_FIRST_SHOWING and resets the puzzle counter to 0. The
            // defaults true and -1 make a missing key fail these checks.
            Assert.False(CustomPlayerPrefs.GetBool(HighlightsRateUs.IS_FIRST_SHOWING, true));
            Assert.Equal(0, CustomPlayerPrefs.GetInt(HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_TRIGGER, -1));
            // Nine increments leave the counter one short of ten; the tenth brings the prompt
            // back.
            for (int i = 0; i < 9; i++) HighlightsRateUs.GetInstance().IncrementTriggerByKey(HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_TRIGGER);
            Assert.False(prompted());
            HighlightsRateUs.GetInstance().IncrementTriggerByKey(HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_TRIGGER);
            Assert.True(prompted());
            // With the counter at ten, an EXPIRED user still gets no prompt.
            CustomPlayerPrefs.SetInt(HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_TRIGGER, 10);
            UserManager.GetInstance().SetState(UserManager.State.EXPIRED);
            Assert.False(prompted());
            UserManager.GetInstance().SetState(UserManager.State.FREE_TRIAL);
            // Once a rating has been given, a subscriber with a full counter gets no prompt.
            CustomPlayerPrefs.SetBool(HighlightsRateUs.HAS_USER_GIVEN_RATINGS_FLAG, true);
            Assert.False(prompted());

            // Any popup already spawned is destroyed first, and the later wait lets that
            // end-of-frame destroy happen, so the Null check only sees what TryToOpenPopup makes.
            UnityEngine.Object.Destroy(GameObject.Find("PushNotificationsPermissionsPopup(Clone)"));
            CustomPlayerPrefs.SetBool("PUSH_POPUP_SHOWN", false);
            PlayerPrefs.SetInt("TOKEN_COLLECTED_TAG", 1);
            PushNotificationsPermissionsPopup.TryToOpenPopup();
            game.Do("wait 0.1");
            Assert.Null(GameObject.Find("PushNotificationsPermissionsPopup(Clone)"));
        }
    }

    // Translations with "$1" filled in; an unknown key comes back as itself (and is still
    // filled, as the conversion world's title relies on); unsupported languages fall back to en.
    [Fact]
    public void LocalizedStringsPlaceholdersAndFallback()
    {
        using (var game = new GameRun("OfferScreen"))
        {
            // A known key is translated and $1 is filled with 7. An unknown key is used as the
            // text itself and is still filled.
            Assert.Equal("Try 7 days free!", LocalizationHelper.GetLocalizedStringWithPlaceholder("cvrTitle", "7"));
            Assert.Equal("Free for 7 days", LocalizationHelper.GetLocalizedStringWithPlaceholder("Free for $1 days", "7"));
            Assert.Equal("noSuchKey", LocalizationHelper.GetLocalizedString("noSuchKey"));
            // The culture is changed and then restored in finally so later tests keep theirs.
            // French maps to the en file, Spanish to es, and a null extension gives a name with no
            // dot.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
                Assert.Equal("localization_en.json", LocalizationHelper.GetLocalizedResourceName("localization", "json"));
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
                Assert.Equal("localization_es.json", LocalizationHelper.GetLocalizedResourceName("localization", "json"));
                Assert.Equal("hp_es", LocalizationHelper.GetLocalizedResourceName("hp", null));
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }
    }

    // A scene's fixed label shows the device language's text (the helper's cached file is
    // dropped before and after, so this run and the next ones load their own language).
    [Fact]
    public void SceneLabelsShowTheDeviceLanguage()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The field is private and static, so it is reached by reflection and set with a null
        // target.
        FieldInfo file = typeof(LocalizationHelper).GetField("localizationFile", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
            file.SetValue(null, string.Empty);
            using (var game = new GameRun("Scenes/Settings"))
                Assert.Equal("Ajustes", GameObject.Find("AppSettingsLayer/Canvas/Panel/Title").GetComponent<UnityEngine.UI.Text>().text);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
            file.SetValue(null, string.Empty);
        }
    }

    /// <summary>
    /// Appends its id to a shared list on each notify, so the list records the order of calls.
    /// </summary>
    class Recorder : Observer
    {
        readonly System.Collections.Generic.List<int> calls;
        readonly int id;
        public Recorder(System.Collections.Generic.List<int> calls, int id) { this.calls = calls; this.id = id; }
        public override void OnNotify() { calls.Add(id); }
    }

    // Job 19: observers are called in the order they were added, once per add; a removed one is
    // not called.
    [Fact]
    public void SubjectNotifiesObserversInOrder()
    {
        var calls = new System.Collections.Generic.List<int>();
        var subject = new ObserverPattern.Subject();
        var second = new Recorder(calls, 2);
        subject.AddObserver(new Recorder(calls, 1));
        subject.AddObserver(second);
        subject.AddObserver(new Recorder(calls, 3));
        // second is added twice, so it is called twice per notify.
        subject.AddObserver(second);
        subject.Notify();
        Assert.Equal(new[] { 1, 2, 3, 2 }, calls);
        calls.Clear();
        // A single RemoveObserver leaves the calls as 1, 3, 2. Only one of second's two entries
        // goes, the earlier one.
        subject.RemoveObserver(second);
        subject.Notify();
        Assert.Equal(new[] { 1, 3, 2 }, calls);
    }

    // Eligible weeks: delivery days covered by a receipt period, no double count at a
    // delivery-day boundary, capped by the server's weeks; days to the next delivery 1..7.
    [Fact]
    public void EligibleWeeksCountDeliveryDays()
    {
        using (var game = new GameRun("OfferScreen"))
        {
            var subscription = SubscriptionManager.GetInstance();
            // Ms gives Unix-epoch milliseconds for a day of one fixed month.
            double Ms(int day) => (new DateTime(2026, 12, day) - new DateTime(1970, 1, 1)).TotalMilliseconds;
            subscription.SetEligibleWeeks(0);
            // Starting from zero, this period covers two delivery days, so the total is 2 plus the
            // 9 starting weeks.
            subscription.AddEligibleWeeks(Ms(7), Ms(17));   // Monday to Thursday, delivery on Wednesday
            Assert.Equal(2 + 9, subscription.GetNumberOfEligibleWeeks());
            // The shared boundary day is counted once, so the total rises only from 11 to 12.
            subscription.AddEligibleWeeks(Ms(17), Ms(23));  // starts where the last ended
            Assert.Equal(3 + 9, subscription.GetNumberOfEligibleWeeks());
            subscription.SetAvailableWeeksOnServer(3);    // kept one lower: a cap of 2
            Assert.Equal(2 + 9, subscription.GetNumberOfEligibleWeeks());
            // A Friday delivery gives 5 days. A Wednesday delivery gives 7, the top of the range,
            // not 0.
            subscription.SetDaysBeforeNextWeek(DayOfWeek.Friday);
            Assert.Equal(5, subscription.GetDaysBeforeNextWeek());
            subscription.SetDaysBeforeNextWeek(DayOfWeek.Wednesday);
            Assert.Equal(7, subscription.GetDaysBeforeNextWeek());
        }
    }

    // Endless paging: a release snaps to the nearer page on either side of the first one
    // (stride 850, first page at 0).
    [Theory]
    [InlineData(100, 0)]
    [InlineData(500, 850)]
    [InlineData(-1300, -1700)]
    public void EndlessReleaseSnapsToTheNearestPage(float releaseX, float pageX)
    {
        using (var game = new GameRun("OfferScreen"))
        {
            var snap = new GameObject("Snap").AddComponent<CustomHorizontalScrollSnap>();
            snap.scrollingMode = ScrollingMode.Endless;
            // The page stride is Distance plus Spacing, 800 + 50 = 850.
            snap.Distance = 800;
            snap.Spacing = 50;
            MethodInfo find = typeof(CustomHorizontalScrollSnap).GetMethod("FindClosestFrom", BindingFlags.NonPublic | BindingFlags.Instance);
            // FindClosestFrom is private and takes the release position and a null second
            // argument. For example, 500 is 350 from 850 and 500 from 0, so it snaps to 850. -1300
            // is 400 from -1700 and 450 from -850, so it snaps to -1700.
            Assert.Equal(pageX, ((Vector3)find.Invoke(snap, new object[] { new Vector3(releaseX, 0, 0), null })).x);
        }
    }
}
