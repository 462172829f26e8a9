using System;
using System.Globalization;
using System.Linq;
using GalraNix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DailyChallengesTests
{
    // A new app process: the manager rebuilds its strip from the preferences.
    static DailyChallengesManager Fresh()
    {
        typeof(DailyChallengesManager).GetField("sharedInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        return DailyChallengesManager.GetInstance();
    }

    // An iPhone user in segment F (set by the test; the menu started directly keeps the segment).
    internal static GameRun Menu(string segment, UserManager.State state, Action more = null)
    {
        return new GameRun("Scenes/Menu", d =>
        {
            Runtime.platform = RuntimePlatform.IPhonePlayer;
            HighlightsAbTest.GetInstance().SetFlowCohortWithString(segment);
            more?.Invoke();
            StartUpTests.Kept(state);
            Fresh();
        });
    }

    // Job 9: behind the purchase check (an unpaid user) the button is hidden; a kept subscriber
    // sees it with the alert, opening the popup marks today's challenge seen, Accept makes it active.
    [Fact]
    public void ButtonHiddenForAnUnpaidUserAndAcceptActivatesForASubscriber()
    {
        try
        {
            using (var game = Menu("F", UserManager.State.UNSET))
            {
                game.Do("wait 3");
                Assert.False(GameObject.Find("DailyChallengesButton") != null);
            }
            using (var game = Menu("F", UserManager.State.PAYING))
            {
                game.Do("wait 3");
                Assert.True(GameObject.Find("DailyChallengesButton/Alert").activeInHierarchy);
                game.Do("click DailyChallengesButton", "wait 1");
                Assert.True(SceneManager.GetSceneByName("DailyChallenges").isLoaded);
                Assert.False(DailyChallengesManager.GetInstance().IsChallengeNew());
                game.Do("click AcceptChallengeButton", "wait 1");
                Assert.Equal(Challenge.State.Active, DailyChallengesManager.GetInstance().GetCurrentChallenge().CurrentState);
                Assert.False(MenuTests.Failed(game));
            }
        }
        finally { HighlightsAbTest.GetInstance().SetFlowCohortWithString("A"); }
    }

    // The strip counts from the first day: earlier days are missed unless done, later ones to
    // come; only an entered challenge can be accepted; achieving it asks for the stamp once.
    [Fact]
    public void StripDaysAcceptAndAchieve()
    {
        using (var game = new GameRun("Scenes/Menu"))
        {
            DateTime today = DateTime.Today;
            string Day(int back) => today.AddDays(-back).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            CustomPlayerPrefs.SetString("daily_challenges_start_date", Day(10));
            CustomPlayerPrefs.SetInt("daily_challenge_" + Day(1) + "_state", (int)Challenge.State.Done);
            DailyChallengesManager manager = Fresh();
            Challenge[] strip = manager.GetChallenges();
            Assert.Equal(3, strip[3].Day);   // day 10 from the start is the 4th of its strip
            Assert.Same(strip[3], manager.GetCurrentChallenge());
            Assert.Equal(new[] { Challenge.State.Missed, Challenge.State.Missed, Challenge.State.Done, Challenge.State.Entered, Challenge.State.UpComing },
                new[] { strip[0], strip[1], strip[2], strip[3], strip[6] }.Select(c => c.CurrentState));
            Assert.True(manager.IsChallengeNew());
            manager.SetChallengeAlreadySeen();
            manager.SetChallengeAchieved();
            Assert.True(manager.ShouldShowAnimation);
            manager.ActivateChallenge();
            Assert.Equal(Challenge.State.Done, Fresh().GetCurrentChallenge().CurrentState);
            Assert.False(Fresh().IsChallengeNew());
        }
    }

    // An accepted find-object challenge is done when its object is found in a puzzle.
    [Fact]
    public void FindingTheChallengeObjectInAPuzzleAchievesIt()
    {
        try
        {
            using (var game = Puzzle.Open(1, 1, () =>
            {
                Runtime.platform = RuntimePlatform.IPhonePlayer;
                HighlightsAbTest.GetInstance().SetFlowCohortWithString("F");
                StartUpTests.Kept(UserManager.State.PAYING);
                Fresh().ActivateChallenge();
            }))
            {
                string name = ((FindObjectChallenge)DailyChallengesManager.GetInstance().GetCurrentChallenge()).GetObjectName();
                Assert.Contains(name, Puzzle.Objects());
                game.Do("tap HP_Image/" + name, "wait 1");
                Assert.Equal(Challenge.State.Done, Fresh().GetCurrentChallenge().CurrentState);
                Assert.False(MenuTests.Failed(game));
            }
        }
        finally { HighlightsAbTest.GetInstance().SetFlowCohortWithString("A"); }
    }
}
