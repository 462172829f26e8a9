using System.Linq;
using GalraNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SeasonalTests
{
    // Job 12: through the normal start (the configuration fetched), the served offer "summer"
    // becomes a special week in world 0 and turns on the seasonal decorations; the reveal
    // animation plays once.
    [Fact]
    public void ServedOfferBecomesASpecialWeekAndTheDecorations()
    {
        using (var game = new GameRun(null, d => StartUpTests.Kept(UserManager.State.PAYING)))
        {
            game.Do("wait 5");
            Assert.Equal("summer", SpecialContentManager.GetInstance().GetActiveOfferName());
            Week special = MainMenuController.GetInstance().worlds[0].weeksContent.GetComponentsInChildren<Week>().Single(w => !(w is EmailWeek));
            Assert.Equal("Summer Fun", special.transform.Find("Title").GetComponent<Text>().text);
            Assert.True(GameObject.Find("SeasonalDecoration") != null && GameObject.Find("EmailWorld(Clone)/SeasonalBinDecoration") != null);
            game.Do("wait 8");
            Assert.True(game.Logged("[sound] Puzzle Race Reveal"));
            Assert.False(MenuTests.Failed(game));
        }
    }
}
