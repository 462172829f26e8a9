using GalraNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldStatsTests
{
    static string Value(WorldStats stats, string stat) => stats.transform.Find("Stats/" + stat + "/Value").GetComponent<Text>().text;

    // Job 10: behind the purchase check (an unpaid user) no world shows stats; a kept subscriber
    // in segment E gets them per world: average stars over played puzzles, the best time, the
    // count played (whole minutes); a world with none played reads N/A.
    [Fact]
    public void StatsHiddenForAnUnpaidUserAndCountedPerWorldForASubscriber()
    {
        try
        {
            using (var game = DailyChallengesTests.Menu("E", UserManager.State.UNSET))
            {
                game.Do("wait 3");
                Assert.Null(MainMenuController.GetInstance().worlds[1].GetComponentInChildren<WorldStats>());
            }
            using (var game = DailyChallengesTests.Menu("E", UserManager.State.PAYING, () =>
            {
                StarSystemHelper.SetCollectedStarsForHiddenPictures(1, 1, 3);
                StarSystemHelper.SetBestTimeForHiddenPictures(1, 1, 102.5f);
                StarSystemHelper.SetCollectedStarsForHiddenPictures(2, 4, 2);
                StarSystemHelper.SetBestTimeForHiddenPictures(2, 4, 3725);
            }))
            {
                game.Do("wait 3");
                World[] worlds = MainMenuController.GetInstance().worlds;
                WorldStats first = worlds[1].GetComponentInChildren<WorldStats>(), second = worlds[2].GetComponentInChildren<WorldStats>();
                Assert.Equal(new[] { "2.50", "01:42", "2" }, new[] { Value(first, "AverageStars"), Value(first, "BestTime"), Value(first, "PuzzlesPlayed") });
                Assert.Equal(new[] { "N/A", "N/A", "0" }, new[] { Value(second, "AverageStars"), Value(second, "BestTime"), Value(second, "PuzzlesPlayed") });
                Assert.False(MenuTests.Failed(game));
            }
        }
        finally { HighlightsAbTest.GetInstance().SetFlowCohortWithString("A"); }
    }
}
