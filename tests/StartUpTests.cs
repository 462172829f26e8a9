using UnityEngine.SceneManagement;
using Xunit;

public class StartUpTests
{
    [Fact]
    public void UnpaidUserIsSentToTheOfferScreenAfterTheLogo()
    {
        using (var game = new GameRun())
        {
            game.Do("wait 2");
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
            game.Do("wait 2");
            Assert.Equal("OfferScreen", SceneManager.GetActiveScene().name);
            Assert.True(game.Logged("User state: UNSET"));
        }
    }
}
