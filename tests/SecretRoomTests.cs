/*
 * Drives the hidden settings room, whose debug settings live in CustomGlobals.Configuration. A
 * four-swipe code from the menu opens the room, a password unlocks the options, and leaving either
 * saves the settings or skips them. The second test checks that nothing is saved before the
 * password is entered. It also checks that an invalid cohort is refused after the user state has
 * been reset, while a valid one is stored and followed by a quit. Each exit is counted by the Quit
 * lines in Runtime.logLines.
 */
using System.Linq;
using GalraNix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SecretRoomTests
{
    /// <summary>
    /// Down, up, down, up in screen coordinates, joined by | so that Split hands each swipe to Do
    /// as its own step.
    /// </summary>
    const string Code = "swipe 500 200 500 500|swipe 500 500 500 200|swipe 500 200 500 500|swipe 500 500 500 200";

    // Job 14: the swipe code opens the room; a wrong password keeps the options hidden, the right
    // one shows them; Back saves the settings and returns to the menu.
    [Fact]
    public void SwipeCodeOpensTheRoomAndBackSavesTheSettings()
    {
        using (var game = new GameRun("Menu"))
        {
            game.Do("wait 1");
            // Only three of the four swipes, then 3.5 seconds: the menu must stay open, so a
            // partial code opens nothing.
            game.Do("swipe 500 200 500 500", "swipe 500 500 500 200", "swipe 500 200 500 500", "wait 3.5");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            game.Do(Code.Split('|'));
            game.Do("wait 0.5");
            Assert.Equal("SecretRoom", SceneManager.GetActiveScene().name);
            game.Do("type InputPassword nope", "click ButtonInputPassword");
            // Hidden options are scaled to zero and not deactivated, which is why Find still
            // returns them.
            Assert.Equal(Vector3.zero, GameObject.Find("SecretOptions").transform.localScale);
            game.Do("type InputPassword " + Host.SecretRoomScene.Password, "click ButtonInputPassword");
            Assert.Equal(Vector3.one, GameObject.Find("SecretOptions").transform.localScale);
            // RacersLock turns the racers lock on, the delivery-week input forces week 5, and Back
            // saves both.
            game.Do("click RacersLock", "click DeliveryWeekButton", "type DeliveryWeekInput 5", "click Back", "wait 1");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.True(CustomGlobals.Configuration.DEBUG_GetRacersLockStatus());
            // Super challenges were never touched and must stay unlocked.
            Assert.False(CustomGlobals.Configuration.DEBUG_GetSuperChallengesLockStatus());
            Assert.Equal(5, CustomGlobals.Configuration.DEBUG_GetForceCurrentWeek());
        }
    }

    // Without the password leaving writes nothing; a bad cohort is refused after the reset; a
    // good one is stored and the app quits.
    [Fact]
    public void RoomSavesOnlyAfterThePasswordAndChecksTheCohort()
    {
        using (var game = new GameRun("SecretRoom"))
        {
            // Before the password, the RacersLock toggle is not saved, and the forced quit logs
            // exactly one Quit.
            game.Do("click RacersLock", "click ForceQuitButton");
            Assert.False(CustomGlobals.Configuration.DEBUG_GetRacersLockStatus());
            Assert.Equal(1, Runtime.logLines.Count(l => l == "Quit"));
            game.Do("type InputPassword " + Host.SecretRoomScene.Password, "click ButtonInputPassword", "click ForceCohortButton");
            // PAYING is set first so the reset shows: after the invalid z the user is unset even
            // though the cohort is refused, and there is no second quit.
            UserManager.GetInstance().SetState(UserManager.State.PAYING);
            game.Do("type ForceCohortSelector z", "click ResetAndForceCohortButton");
            Assert.True(game.Logged("Alert: Cohort Z is invalid"));
            Assert.True(UserManager.GetInstance().IsUnset());
            Assert.Equal(1, Runtime.logLines.Count(l => l == "Quit"));
            // A lowercase c with a trailing space is accepted as cohort C, and the app quits a
            // second time.
            game.Do("type ForceCohortSelector c ", "click ResetAndForceCohortButton");
            Assert.Equal(HighlightsAbTest.Cohorts.C, CustomGlobals.Configuration.DEBUG_GetForceCohort());
            Assert.Equal(2, Runtime.logLines.Count(l => l == "Quit"));
        }
    }
}
