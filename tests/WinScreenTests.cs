/*
 * Tests for the win screen: the order of its animations, where its buttons lead, the super
 * challenge and racer popups, and how the next exercise is chosen. Watch samples the scene frame
 * by frame and records the time each watched part first reaches its end state. Tests compare those
 * times to check ordering, and treat a missing key as a part that never got there.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WinScreenTests
{
    // Plays the win screen to its end, noting the time each watched part first reaches its end state.
    static Dictionary<string, float> Watch(GameRun game)
    {
        var seen = new Dictionary<string, float>();
        // Each scene path maps to the test that counts as that part's end state.
        var parts = new Dictionary<string, System.Func<GameObject, bool>>
        {
            ["CanvasForeground"] = g => g.GetComponent<CanvasGroup>().alpha == 1,
            ["Stars/Star1/Fill"] = g => g.transform.localScale.x == 1,
            ["SuperChallengePopup"] = g => g.transform.localPosition.x > -1200,
            ["Buttons"] = g => g.transform.localScale.x == 1,
        };
        for (int frame = 0; frame < 600; frame++)
        {
            // Each of the 600 iterations waits 0 before checking, which gives the scene a step to
            // advance between checks.
            game.Do("wait 0");
            foreach (var part in parts)
            {
                GameObject go = GameObject.Find(part.Key);
                // Parts not yet in the scene are skipped, and only the first time is kept, so
                // later frames cannot move a recorded time.
                if (go != null && !seen.ContainsKey(part.Key) && part.Value(go)) seen[part.Key] = Time.time;
            }
        }
        return seen;
    }

    [Fact]
    public void StepsRunInOrderThenNextOpensTheNextExercise()
    {
        using (var game = Puzzle.Open())
        {
            Puzzle.FindAll(game);
            var seen = Watch(game);
            Assert.True(seen["CanvasForeground"] < seen["Stars/Star1/Fill"] && seen["Stars/Star1/Fill"] < seen["Buttons"]);
            // Exercise 1 does not complete the first five exercises, so the super challenge popup
            // never passes its check.
            Assert.False(seen.ContainsKey("SuperChallengePopup"));

            game.Do("click PlayNextButton", "wait 3");
            // These are the objects of exercise 2, which Next opens after exercise 1.
            Assert.Equal(new[] { "star", "boat", "cup", "fish", "ball" }, Puzzle.Objects());
        }
    }

    [Theory]
    [InlineData("HomeButton", "Menu")]
    [InlineData("PlayAgainButton", "HiddenPictures")]
    public void HomeGoesToTheMenuAndReplayRestartsThePuzzle(string button, string scene)
    {
        using (var game = Puzzle.Open(2))
        {
            Puzzle.FindAll(game);
            game.Do("wait 15", "click " + button, "wait 3");
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            // Neither going home nor replaying changes the current exercise index.
            Assert.Equal(2, HiddenPicturesManager.currentExerciseIndex);
        }
    }

    [Fact]
    public void UnlockingTheSuperChallengeShowsItsPopupBetweenStarsAndButtons()
    {
        // Exercises 1 to 4 of week 1 already have a star, so winning exercise 5 completes the five
        // that unlock week 1's super challenge.
        using (var game = Puzzle.Open(5, 1, () => { for (int e = 1; e <= 4; e++) StarSystemHelper.SetCollectedStarsForHiddenPictures(e, 1, 1); }))
        {
            Puzzle.FindAll(game);
            var seen = Watch(game);
            Assert.True(StarSystemHelper.GetSuperChallengeUnlockFlag(1));
            Assert.True(seen["Stars/Star1/Fill"] < seen["SuperChallengePopup"] && seen["SuperChallengePopup"] < seen["Buttons"]);
            Assert.Equal("Super Challenge unlocked!", GameObject.Find("SuperChallengePopup/Title").GetComponent<UnityEngine.UI.Text>().text);

            game.Do("click PlaySuperChallengeButton", "wait 3");
            // The super challenge opens as exercise 6, which has seven objects rather than five.
            Assert.Equal(6, HiddenPicturesManager.currentExerciseIndex);
            Assert.Equal(7, Puzzle.Objects().Length);
        }
    }

    // With both unlocks, each popup slides in and out at its own height.
    [Fact]
    public void EachUnlockPopupSlidesAtItsOwnHeight()
    {
        // The win screen is configured directly instead of being reached by play, and that setting
        // is cleared after the run.
        WinScreenManager.Configure(3, 5, 1, Orientation.PORTRAIT, true, true, 0);
        using (var game = new GameRun("Scenes/WinScreen"))
        {
            game.Do("wait 12");
            Assert.Equal(new Vector2(1200, 150), (Vector2)GameObject.Find("SuperChallengePopup").transform.localPosition);
            // After 12 units both popups sit at x 1200, one above centre at y 150 and one below at
            // y −150.
            Assert.Equal(new Vector2(1200, -150), (Vector2)GameObject.Find("RacerPopup").transform.localPosition);
        }
        WinScreenManager.SetAsNotConfigured();
    }

    [Theory]
    [InlineData(1, 1, false, 2, 1)]
    [InlineData(5, 1, false, 1, 2)]   // super challenge still locked: the next week
    [InlineData(5, 1, true, 6, 1)]
    [InlineData(6, 1, true, 1, 2)]
    [InlineData(6, 9, true, 0, 0)]    // week 9 is the last eligible one
    [InlineData(3, 0, false, 4, 0)]
    [InlineData(6, 0, true, 0, 0)]    // the e-mail week has no following week
    [InlineData(2, -1, false, 3, -1)]
    [InlineData(6, -1, true, 0, 0)]   // nor a special week
    public void NextIsTheFollowingExerciseTheSuperChallengeOrTheNextEligibleWeek(int exercise, int week, bool unlocked, int nextIndex, int nextWeek)
    {
        using (var game = new GameRun("Scenes/WinScreen"))
        {
            // Unlocked cases put a star on exercises 1 to 5 of the same week, which opens that
            // week's super challenge.
            if (unlocked) for (int e = 1; e <= 5; e++) StarSystemHelper.SetCollectedStarsForHiddenPictures(e, week, 1);
            HiddenPicturesManager.SetCurrentExercise(exercise, week);
            // For example, exercise 5 of week 1 while locked gives (1, 2), the next week's first
            // exercise, but once unlocked it gives (6, 1). A result of (0, 0) means there is no
            // next exercise.
            HiddenPicturesManager.GetNextHiddenPicturesExercise(out int index, out int next);
            Assert.Equal((nextIndex, nextWeek), (index, next));
        }
    }

    [Fact]
    public void NextAfterTheLastExerciseDownloadsTheFollowingWeek()
    {
        using (var game = Puzzle.Open(6, 8))
        {
            Puzzle.FindAll(game);
            game.Do("wait 15", "click PlayNextButton", "wait 3");
            // After the super challenge of week 8, Next stores week 9's bundle in the game's data
            // folder and opens that week's first exercise.
            Assert.True(File.Exists(Path.Combine(game.dataDir, "week9.assetbundle")));
            Assert.Equal(new[] { "key", "fish", "hat", "kite", "star" }, Puzzle.Objects());
        }
    }
}
