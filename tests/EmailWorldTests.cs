using GalraNix;
using UnityEngine;
using Xunit;

public class EmailWorldTests
{
    // Job 11: on world 0 the e-mail week's Play opens the parent gate, then the popup; a bad
    // address is refused and nothing is kept; a good one is registered and unlocks the week
    // (its Play goes, its five puzzles and super challenge are there and open the puzzle) and,
    // on the next menu, the e-mail racer.
    [Fact]
    public void ParentGateThenPopupRefusesABadAddressAndRegistersAGoodOne()
    {
        using (var game = new GameRun("Scenes/Menu"))
        {
            game.Do("wait 3", "click PreviousWorldButton", "wait 2", "click EmailWeek/PlayButton", "wait 1");
            Assert.Equal(Vector3.zero, GameObject.Find("EmailPopup/MainPanel").transform.localScale);
            Gate.Pass(game);
            game.Do("click TermsToggle", "type EmailInput not-an-address", "click EmailPopup/MainPanel/SubmitButton");
            Assert.True(game.Logged("Alert: Please enter a valid e-mail address."));
            Assert.False(EmailAndSeasonalWorld.IsEMailGiven());
            game.Do("click OkButton", "type EmailInput parent@example.com", "click EmailPopup/MainPanel/SubmitButton", "wait 2");
            Assert.True(game.Logged("[email] register parent@example.com"));
            Assert.True(EmailAndSeasonalWorld.IsEMailGiven() && HighlightsEmail.GetInstance().IsEmailAlreadyCollected());
            Assert.Null(GameObject.Find("EmailWeek(Clone)/PlayButton"));
            Assert.Equal(6, GameObject.Find("EmailWeek(Clone)/Thumbnails").transform.childCount);
            Assert.True(GameObject.Find("EmailRacer(Clone)/PlayButton") != null);
            game.Do("click EmailWeek(Clone)/Thumbnails/ExerciseButton(Clone)", "wait 4");
            Assert.Equal(new[] { 1, 0 }, new[] { HiddenPicturesManager.currentExerciseIndex, HiddenPicturesManager.currentWeekIndex });
            Assert.NotEmpty(Puzzle.Objects());
            UnityEngine.SceneManagement.SceneManager.LoadScene("Scenes/Menu");
            game.Do("wait 3");
            Assert.Null(GameObject.Find("EmailRacer(Clone)/PlayButton"));
            Assert.False(MenuTests.Failed(game));
        }
    }
}
