using System.Linq;
using GalraNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SeasonalTests
{
    // Job 12: through the normal start (the configuration fetched), the served offer "summer"
    // becomes a special week in world 0 and turns on the seasonal decorations; the reveal
    // animation plays once, and its second part runs once though the user tapped it before the
    // timeout, so the menu pages after it is loaded again; the special week downloads from the
    // bucket and its puzzle opens.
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
            game.Do("wait 1", "tap SeasonalAnimation(Clone)/TapArea", "wait 12");
            Assert.True(game.Logged("[sound] Puzzle Race Reveal"));
            game.Do("click Week(Clone)/DownloadSection/DownloadButton", "wait 1");
            Assert.True(special.isDownloaded);
            game.Do("click Week(Clone)/Thumbnails/ExerciseButton(Clone)", "wait 4");
            Assert.Equal(-1, HiddenPicturesManager.currentWeekIndex);
            Assert.Equal(new[] { "cup", "ball", "star", "boat", "hat" }, Puzzle.Objects());
            game.Do("click Home", "wait 5", "click NextWorldButton", "wait 2", "click PreviousWorldButton", "wait 2");
            Assert.Equal(0, MainMenuController.CurrentWorldIndex);
            Assert.False(MenuTests.Failed(game));
        }
    }
}
