/*
 * Tests for how stars are stored, summed into levels and used to unlock racers and super
 * challenges. Each case either plays a puzzle through a running game or writes stars straight into
 * storage, and then reads the results back through StarSystemHelper.
 */
using Xunit;

public class StarsTests
{
    [Fact]
    public void ReplayKeepsTheBestStarsAndTimeWhileTotalsCountEveryRun()
    {
        using (var game = Puzzle.Open())
        {
            Puzzle.FindAll(game);
            // The best time is read after the first, fastest run so that it can be compared after
            // the replay.
            float best = StarSystemHelper.GetBestTimeForHiddenPictures(1, 1);
            game.Do("wait 15", "click PlayAgainButton", "wait 3");
            // The 12-unit pause before the last find makes the replay slow enough to earn one
            // star, while the first run earned three.
            Puzzle.FindAll(game, pauseBeforeLast: 12);
            Assert.True(game.Logged("\"stars\": 1"));
            // The stored stars and best time stay at the first run's values because the weaker
            // replay does not overwrite them.
            Assert.Equal(3, StarSystemHelper.GetCollectedStarsForHiddenPictures(1, 1));
            Assert.Equal(best, StarSystemHelper.GetBestTimeForHiddenPictures(1, 1));
            // The total counts every run, so 3 + 1 = 4, while the distinct count keeps only the
            // best per exercise, which is 3.
            Assert.Equal(4, StarSystemHelper.GetTotalNumberOfStars());
            Assert.Equal(3, StarSystemHelper.GetTotalNumberOfDistinctStars());
        }
    }

    [Theory]
    [InlineData(0, 0, 1)]
    [InlineData(1, 1, 7)]
    [InlineData(6, 1, 7)]
    [InlineData(7, 2, 30)]
    [InlineData(29, 2, 30)]
    [InlineData(30, 3, 60)]
    [InlineData(59, 3, 60)]
    [InlineData(60, 4, 1000000)]
    public void LevelsStartAtTheirThresholds(int stars, int level, int nextThreshold)
    {
        // For example, 29 stars is level 2, and its next threshold, 30, is where level 3 starts.
        // Level 4 is the last level, and its next threshold is 1000000.
        Assert.Equal(level, StarSystemHelper.GetLevelFromStars(stars));
        Assert.Equal(nextThreshold, StarSystemHelper.GetStarsToNextLevel(stars));
        // GetStarsToNextLevel returns the next level's starting threshold, not how many stars are
        // still missing: at 6 stars it returns 7, not 1.
        Assert.Equal(nextThreshold, StarSystemHelper.GetStarsForLevel(level + 1));
        Assert.True(StarSystemHelper.GetStarsForLevel(level) <= stars);
    }

    // The level-up message names the counter's level: decide-later stars are left out of both.
    [Fact]
    public void LevelUpMessageLeavesOutDecideLaterStarsAsTheCounterDoes()
    {
        using (var game = new GameRun("Scenes/Menu", d =>
        {
            CustomPlayerPrefs.SetInt("total_number_of_stars", 30);
            // 30 − 23 = 7 stars, which is exactly level 2's threshold. Counting all 30 would give
            // level 3 instead.
            CustomPlayerPrefs.SetInt("decide_later_number_of_stars", 23);
            StartUpTests.Kept(UserManager.State.PAYING);
        }))
        {
            game.Do("wait 3");
            Assert.Equal("starcounter_lv2", StarCounter.GetInstance().avatar.sprite.name);
            Assert.Equal("You reached level 2!", CharacterMessagesManager.GetInstance().GetLevelUpMessage());
        }
    }

    // Each entry is exercise, week, stars.
    [Theory]
    [InlineData(0, false, new[] { 6, 0, 3, 1, 1, 3 })]              // racer 0 never unlocks
    [InlineData(1, false, new[] { 1, 1, 3 })]                      // intro: one exercise is not enough
    [InlineData(1, false, new[] { 6, 1, 3, 6, 2, 3 })]             // nor super challenges
    [InlineData(1, true, new[] { 1, 1, 1, 2, 4, 1 })]              // two exercises with a star in weeks 1-4
    [InlineData(2, false, new[] { 1, 5, 3, 2, 6, 3 })]             // racer 2: only exercise 6 counts
    [InlineData(2, true, new[] { 6, 8, 1 })]
    [InlineData(3, false, new[] { 1, 9, 3, 1, 11, 3 })]            // racer 3: only its 2nd week (10)
    [InlineData(3, true, new[] { 5, 10, 1 })]
    [InlineData(4, false, new[] { 1, 13, 2, 2, 14, 2, 6, 15, 3 })] // racer 4: 3 stars in one of exercises 1-5
    [InlineData(4, true, new[] { 5, 16, 3 })]
    [InlineData(5, false, new[] { 1, 17, 3, 2, 18, 2, 6, 19, 3 })] // racer 5: 6 stars over exercises 1-5
    [InlineData(5, true, new[] { 1, 17, 3, 2, 18, 2, 3, 20, 1 })]
    public void RacersUnlockByTheirRule(int racer, bool unlocked, int[] stars)
    {
        using (var game = new GameRun("Scenes/WinScreen"))
        {
            // The loop steps three entries at a time, so every array must have a length that is a
            // multiple of three.
            for (int i = 0; i < stars.Length; i += 3) StarSystemHelper.SetCollectedStarsForHiddenPictures(stars[i], stars[i + 1], stars[i + 2]);
            Assert.Equal(unlocked, StarSystemHelper.IsRacerUnlocked(racer));
        }
    }

    [Theory]
    [InlineData(new[] { 1, 2, 3, 4, 5 }, true)]
    [InlineData(new[] { 1, 2, 3, 4, 6 }, false)]
    public void SuperChallengeNeedsAStarOnEachOfTheFirstFive(int[] exercises, bool unlocked)
    {
        using (var game = new GameRun("Scenes/WinScreen"))
        {
            // Each exercise listed gets one star in week 3. Swapping exercise 5 for 6 leaves the
            // first five incomplete.
            foreach (int e in exercises) StarSystemHelper.SetCollectedStarsForHiddenPictures(e, 3, 1);
            Assert.Equal(unlocked, StarSystemHelper.IsSuperChallengeUnlocked(3));
            // Week 4 never receives stars, so its super challenge must stay locked in both cases.
            Assert.False(StarSystemHelper.IsSuperChallengeUnlocked(4));
        }
    }
}
