using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using DG.Tweening;
using GalraNix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    // A line the engine logs for an exception thrown inside game code.
    internal static bool Failed(GameRun game) => UnityEngine.Runtime.logLines.Any(l => Regex.IsMatch(l, @"^[\w.]+Exception"));

    static World[] Worlds => MainMenuController.GetInstance().worlds;

    // Job 3: the e-mail world first, then the worlds of the eligible weeks; arrows and drags
    // page between them; the page is kept when the menu loads again; a tap on the character
    // shows a message.
    [Fact]
    public void ArrowsAndDragsPageBetweenWorldsAndThePageIsKept()
    {
        using (var game = new GameRun("Scenes/Menu"))
        {
            game.Do("wait 3");
            Assert.IsType<EmailAndSeasonalWorld>(Worlds[0]);
            Assert.Equal(4, Worlds.Length);   // 9 starting weeks: (9 + 1 + 3) / 4 worlds
            Assert.Equal(1, MainMenuController.CurrentWorldIndex);
            game.Do("click NextWorldButton", "wait 2", "drag WorldsMainMenu 600 0 -600 0", "wait 2");
            Assert.Equal(3, MainMenuController.CurrentWorldIndex);
            game.Do("drag WorldsMainMenu -600 0 600 0", "wait 2", "click PreviousWorldButton", "wait 2");
            Assert.Equal(1, MainMenuController.CurrentWorldIndex);
            game.Do("click NextWorldButton", "wait 2");
            SceneManager.LoadScene("Scenes/Menu");
            game.Do("wait 3");
            Assert.Equal(2, MainMenuController.CurrentWorldIndex);
            game.Do("click PreviousWorldButton", "wait 3");
            Text balloon = Worlds[1].character.transform.Find("Character1(Clone)/Balloon/Text").GetComponent<Text>();
            balloon.text = "";
            game.Do("click World(Clone)/Character", "wait 0.5");
            Assert.NotEqual("", balloon.text);
            Assert.False(Failed(game));
        }
    }

    // Worlds per user state: a decide-later user gets the conversion world last (and is put
    // back on world 1) with a subscribe bin in each world; a subscriber's last world, one week
    // short, shows the countdown instead.
    [Theory]
    [InlineData(UserManager.State.DECIDE_LATER, 3, 1, true)]
    [InlineData(UserManager.State.PAYING, 4, 4, false)]
    public void ConversionWorldAndCountdownFollowTheUserState(UserManager.State state, int worlds, int weeks, bool conversion)
    {
        ServicesTests.FirstOpening();
        using (var game = new GameRun("Scenes/Menu", d => { MainMenuController.CurrentWorldIndex = 3; StartUpTests.Kept(state); }))
        {
            game.Do("wait 3");
            Assert.Equal(worlds, Worlds.Length);
            Assert.Equal(conversion, Worlds[worlds - 1].GetComponentInChildren<ConversionWorld>() != null);
            Assert.Equal(conversion ? 1 : 3, MainMenuController.CurrentWorldIndex);
            Assert.Equal(conversion, Worlds[1].GetComponentInChildren<FakeWeekWithSubscribeButton>() != null);
            // Decide-later: one week. Subscriber: 9 weeks, four in worlds 1 and 2, one in world 3.
            Assert.Equal(weeks, Worlds[1].weeksContent.GetComponentsInChildren<Week>().Length);
            Assert.Equal(!conversion, Worlds[worlds - 1].weeksContent.GetComponentsInChildren<Week>().Length == 1 && Worlds[worlds - 1].GetComponentInChildren<WeekCountdown>() != null);
            // The conversion world (index 2) lies past the eligible weeks' worlds: it shows none.
            if (conversion) Assert.Empty(Worlds[worlds - 1].weeksContent.GetComponentsInChildren<Week>());
            Assert.False(Failed(game));
        }
    }

    // The super challenge opens only when all five puzzles of its week have stars; before,
    // a tap plays the hint and stays in the menu.
    [Theory]
    [InlineData(4, "Menu")]
    [InlineData(5, "HiddenPictures")]
    public void SuperChallengeNeedsStarsOnAllFivePuzzles(int starred, string scene)
    {
        using (var game = new GameRun("Scenes/Menu", d => { for (int i = 1; i <= starred; i++) StarSystemHelper.SetCollectedStarsForHiddenPictures(i, 1, 2); }))
        {
            game.Do("wait 3");
            SpecialExerciseButton special = Worlds[1].GetComponentInChildren<SpecialExerciseButton>();
            Assert.Equal(starred < 5, special.transform.Find("Stars/Locked" + starred)?.localScale == Vector3.one);
            Runtime.Click(special.gameObject);
            game.Do("wait 3");
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.False(Failed(game));
        }
    }

    // A refreshed world (its bundle in the data folder) holds its content once and its character
    // again: the first configure released the world, week and character bundles.
    [Fact]
    public void RefreshedWorldRebuildsItsContentOnce()
    {
        using (var game = new GameRun("Scenes/Menu", d => File.Copy(DownloadUtils.GetWorldPathInStreamingAssets(1), DownloadUtils.GetWorldPathInDocuments(1))))
        {
            game.Do("wait 3");
            World world = Worlds[1];
            string[] Content() => world.weeksContent.transform.Cast<Transform>().Select(t => t.name).ToArray();
            string[] before = Content();
            world.RefreshWeeks();
            game.Do("wait 1");
            Assert.Equal(before, Content());
            Assert.Equal(20, world.weeksContent.GetComponentsInChildren<ExerciseButton>().Length);
            Assert.Single(world.character.GetComponentsInChildren<Spine.Unity.SkeletonGraphic>());
            Assert.False(Failed(game));
        }
    }

    // A second visit to a world whose two messages read the same (a language falling back to
    // one text) still gives a message.
    [Fact]
    public void RepeatVisitWithOneMessageTextEnds()
    {
        using (var game = new GameRun("Scenes/Menu"))
        {
            game.Do("wait 3");
            var words = (Dictionary<string, object>)typeof(LocalizationHelper).GetField("localizedStrings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            object second = words["character1Message2"];
            words["character1Message2"] = words["character1Message1"];
            try
            {
                var messages = CharacterMessagesManager.GetInstance();
                Assert.True(Task.Run(() => { messages.GetGenericMessage(); messages.GetGenericMessage(); }).Wait(5000));
            }
            finally { words["character1Message2"] = second; }
        }
    }

    // The list bobs after 5 s on the current world; the first drag on it stops the bob for good.
    [Fact]
    public void BobStartsAfterFiveSecondsAndADragStopsItForGood()
    {
        using (var game = new GameRun("Scenes/Menu"))
        {
            game.Do("wait 7");
            Assert.True(DOTween.IsTweening("bob"));
            game.Do("drag World(Clone)/Weeks/WeeksContent 0 0 0 -300", "wait 1");
            Assert.False(DOTween.IsTweening("bob"));
            Assert.False(MainMenuController.GetInstance().ShouldBob);
            SceneManager.LoadScene("Scenes/Menu");
            game.Do("wait 7");
            Assert.False(DOTween.IsTweening("bob"));
        }
    }
}
