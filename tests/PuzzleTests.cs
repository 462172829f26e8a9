/*
 * Opens the hidden-pictures scene for a chosen exercise and week and checks how the puzzle plays.
 * Finding objects fills the star bar and ends on the win screen with stars and a best time saved.
 * Stray taps leave a short-lived dot, and hints circle the next unfound object under a cooldown.
 * Pause freezes the meter and the zoom, pinch and swipe stay within bounds, and Home saves
 * progress. The Puzzle helpers read the live scene by GameObject path, so they only work while a
 * run returned by Open is alive.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>A puzzle opened as an exercise button opens it (the exercise chosen, then the scene), and its objects.</summary>
public static class Puzzle
{
    /// <summary>
    /// Sets the current exercise before the run is built, as an exercise button would, then waits
    /// three seconds for the scene. The caller owns the returned run and must dispose it.
    /// </summary>
    public static GameRun Open(int exercise = 1, int week = 1, Action before = null)
    {
        HiddenPicturesManager.SetCurrentExercise(exercise, week);
        // before may be null; it runs inside the GameRun setup callback.
        var game = new GameRun("Scenes/HiddenPictures", _ => before?.Invoke());
        game.Do("wait 3");
        return game;
    }

    /// <summary>
    /// Returns the names of the HiddenObject components under HP_Image in hierarchy order. The
    /// first test relies on that order being apple, kite, hat, ball, boat.
    /// </summary>
    public static string[] Objects() =>
        GameObject.Find("HP_Image").GetComponentsInChildren<HiddenObject>().Select(o => o.name).ToArray();

    /// <summary>
    /// Taps every object in Objects order. With pauseBeforeLast above zero it waits that long
    /// before the last tap only; for example, 2 waits two seconds before the fifth of five objects.
    /// </summary>
    public static void FindAll(GameRun game, float pauseBeforeLast = 0)
    {
        string[] names = Objects();
        for (int i = 0; i < names.Length; i++)
        {
            if (i == names.Length - 1 && pauseBeforeLast > 0) game.Do("wait " + pauseBeforeLast);
            game.Do("tap HP_Image/" + names[i]);
        }
    }

    /// <summary>
    /// Reads the fill amount of the Image at StarSystem/&lt;bar&gt;/Fill, for example with
    /// StarBar3.
    /// </summary>
    public static float Fill(string bar) => GameObject.Find("StarSystem/" + bar + "/Fill").GetComponent<Image>().fillAmount;
    /// <summary>
    /// ParentObject carries the zoom scale that the pinch and pause tests read.
    /// </summary>
    public static Transform Zoom() => GameObject.Find("ParentObject").transform;
}

public class PuzzleTests
{
    [Fact]
    public void TappingEveryObjectFindsThemAndWins()
    {
        using (var game = Puzzle.Open())
        {
            Assert.Equal(new[] { "apple", "kite", "hat", "ball", "boat" }, Puzzle.Objects());
            // The fill is read before the tap and again half a second after it. Elapsed time only
            // lowers the bar, as the pause test shows, so a rise proves the find added to it.
            float fill = Puzzle.Fill("StarBar3");
            game.Do("tap HP_Image/apple", "wait 0.5");
            Assert.True(Puzzle.Fill("StarBar3") > fill);
            // A found object gains an HP_Shadow component.
            Assert.NotNull(GameObject.Find("HP_Image/apple").GetComponent<HP_Shadow>());
            game.Do("wait 3");
            // Three seconds after the find, the first entry under MenuObjects/Content is expected
            // to be hidden.
            Assert.False(GameObject.Find("MenuObjects/Content").transform.GetChild(0).gameObject.activeSelf);

            // FindAll taps apple again along with the rest, and the win is still expected, so a
            // repeat tap on a found object must not block it.
            Puzzle.FindAll(game);
            game.Do("wait 3");
            Assert.True(game.Logged("Found every object"));
            Assert.True(SceneManager.GetSceneByName("Scenes/WinScreen").isLoaded);
            // Exercise 1 of week 1 must record three stars and a best time between 0.1 and 10
            // seconds.
            Assert.Equal(3, StarSystemHelper.GetCollectedStarsForHiddenPictures(1, 1));
            Assert.InRange(StarSystemHelper.GetBestTimeForHiddenPictures(1, 1), 0.1f, 10f);
        }
    }

    [Fact]
    public void TapBesideAnObjectLeavesAWrongDotAndFindsNothing()
    {
        using (var game = Puzzle.Open())
        {
            // WrongGuessCatcher receives the taps that miss every object.
            game.Do("tap WrongGuessCatcher");
            Transform layer = GameObject.Find("WrongGuessLayer").transform;
            Assert.Equal(1, layer.childCount);
            // The dot is expected at the layer's local origin.
            Assert.Equal(new Vector3(0, 0, 0), layer.GetChild(0).localPosition);
            Assert.Empty(GameObject.Find("MenuObjects").GetComponent<MenuObjects>().foundObjects);
            game.Do("wait 1");
            // The dot is gone after one second.
            Assert.Equal(0, layer.childCount);
        }
    }

    [Fact]
    public void HintCirclesTheNextUnfoundObjectLocksTapsAndCoolsDown()
    {
        using (var game = Puzzle.Open())
        {
            // hintsUsed is static, so the count runs across the whole game run. Apple is already
            // found here, so the hint targets kite.
            game.Do("tap HP_Image/apple", "click Hint");
            Assert.Equal(1, HintButton.hintsUsed);
            // While the hint runs, tapping kite must not count: foundObjects holds nothing past
            // its first entry.
            game.Do("tap HP_Image/kite");
            Assert.Empty(GameObject.Find("MenuObjects").GetComponent<MenuObjects>().foundObjects.Skip(1));
            game.Do("wait 1");
            Assert.Equal(GameObject.Find("HP_Image/kite").transform.position, GameObject.Find("HintCircle").transform.position);
            // A second hint while the first is still active is refused and the count stays at 1.
            game.Do("click Hint");
            Assert.Equal(1, HintButton.hintsUsed);

            // Five seconds after kite is found the hint is still refused, and after 5.1 more
            // seconds it counts again.
            game.Do("tap HP_Image/kite", "wait 5", "click Hint");
            Assert.Equal(1, HintButton.hintsUsed);
            game.Do("wait 5.1", "click Hint");
            Assert.Equal(2, HintButton.hintsUsed);
        }
    }

    [Fact]
    public void PauseStopsTheStarMeterAndTheZoomUntilResume()
    {
        using (var game = Puzzle.Open())
        {
            game.Do("click Pause");
            GameObject panel = GameObject.Find("PausePanel");
            Assert.NotNull(panel);
            float fill = Puzzle.Fill("StarBar3");
            // This pinch around 512,464 doubles the zoom when the game is not paused. While
            // paused, the scale must stay at 1 and the meter must not drain over two seconds.
            game.Do("wait 2", "pinch 512 464 100 200");
            Assert.Equal(fill, Puzzle.Fill("StarBar3"));
            Assert.Equal(1f, Puzzle.Zoom().localScale.x);

            game.Do("click ResumeButton", "wait 1");
            Assert.False(panel.activeSelf);
            // Only after resuming does the bar fall below the value held during the pause.
            Assert.True(Puzzle.Fill("StarBar3") < fill);
        }
    }

    [Fact]
    public void OrientationButtonTurnsThePictureBothWays()
    {
        using (var game = Puzzle.Open())
        {
            game.Do("click OrientationButton");
            // Euler z is mapped into 0..360, so a quarter turn backwards reads as 270. The
            // comparison is to one decimal place.
            Assert.Equal(270f, (GameObject.Find("HP_Image").transform.localEulerAngles.z + 360) % 360, 1);
            game.Do("click OrientationButton");
            // The second click turns the picture back to 0.
            Assert.Equal(0f, GameObject.Find("HP_Image").transform.localEulerAngles.z, 1);
        }
    }

    [Fact]
    public void PinchZoomsSnapsBackIntoRangeAndPanStaysInsideThePicture()
    {
        using (var game = Puzzle.Open())
        {
            Vector3 start = GameObject.Find("HP_Image").transform.position;
            // Spreading the fingers from 100 to 200 apart doubles the scale.
            game.Do("pinch 512 464 100 200", "wait 0.5");
            Assert.Equal(2f, Puzzle.Zoom().localScale.x, 2);

            // Spreading from 100 to 400 apart asks for more than PinchZoom.MAX_SCALE, and the
            // scale is expected to settle back at that limit.
            game.Do("pinch 512 464 100 400", "wait 0.5");
            Assert.Equal(PinchZoom.MAX_SCALE.x, Puzzle.Zoom().localScale.x, 2);

            game.Do("swipe 500 464 2000 464", "wait 0.5");
            float moved = GameObject.Find("HP_Image").transform.position.x - start.x;
            // The swipe drags far past the picture's edge. The move must be at least 1 and at most
            // 512 times the scale beyond 1, plus 1; for example, a MAX_SCALE.x of 3 allows 512 * 2
            // + 1 = 1025.
            Assert.InRange(moved, 1f, 1024 / 2 * (PinchZoom.MAX_SCALE.x - 1) + 1);
        }
    }

    [Fact]
    public void HomeSavesFoundObjectsAndReturnsToTheMenu()
    {
        using (var game = Puzzle.Open())
        {
            // Two finds and then Home: the saved progress counts two objects but no stars, since
            // the puzzle was left unfinished.
            game.Do("tap HP_Image/apple", "tap HP_Image/kite", "click Home", "wait 3");
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(2, StarSystemHelper.GetObjectsFoundForHiddenPictures(1, 1));
            Assert.Equal(0, StarSystemHelper.GetCollectedStarsForHiddenPictures(1, 1));
        }
    }
}
