/*
 * Handles the hidden-picture scene's buttons. Start looks up the animation, game, menu and hint
 * objects by name, so the callbacks must not run before it.
 */
using DG.Tweening;
using GalraNix;
using UnityEngine;

public class HiddenPicturesLayer : Layer
{
    AnimationsManager animationsManager;
    HiddenPicturesManager manager;
    MenuObjects menuObjects;
    HintButton hintButton;
    HintCircle hintCircle;

    void Start()
    {
        animationsManager = GameObject.Find("AnimationsManager").GetComponent<AnimationsManager>();
        manager = GameObject.Find("HiddenPicturesManager").GetComponent<HiddenPicturesManager>();
        menuObjects = GameObject.Find("MenuObjects").GetComponent<MenuObjects>();
        hintButton = GameObject.Find("HintButton").GetComponent<HintButton>();
        hintCircle = GameObject.Find("HintCircle").GetComponent<HintCircle>();
    }

    public void HintButtonCallback()
    {
        // Ignored while the hint cooldown runs or once every object is found.
        if (hintButton.GetCountdownValue() > 0 ||
            menuObjects.foundObjects.Count == menuObjects.hiddenObjectsCount)
        {
            return;
        }

        SoundManager.GetInstance().Play("Back Button", false);
        // This static counter is later passed to TrackGameEnd by HomeButtonCallback.
        HintButton.hintsUsed += 1;

        Transform pos = manager.GetSelectedHiddenObject();

        menuObjects.SetHighlight(true);
        manager.SetObjectsLock(true);

        // Must come first, because it assigns hintCircle.hintSequence; the unlock below is
        // appended to that new sequence, so the objects stay locked until the hint circle
        // finishes.
        animationsManager.HintCircleAnimation(pos);
        hintCircle.hintSequence.AppendCallback(() =>
        {
            manager.SetObjectsLock(false);
        });


        hintButton.StartCooldownCallBack();
    }

    public void HomeButtonCallback()
    {
        //Save stars and XP
        StarSystemHelper.SetObjectsFoundForHiddenPictures(HiddenPicturesManager.currentExerciseIndex, HiddenPicturesManager.currentWeekIndex, menuObjects.foundObjects.Count);

        manager.TrackBackHome();
        manager.TrackGameEnd("close", 0, HintButton.hintsUsed);

        SoundManager.GetInstance().Play("Back Button", false);

        // Lets the pending win-screen load activate before the menu scene loads;
        // winScreenLoadingOperation must already be set.
        manager.winScreenLoadingOperation.allowSceneActivation = true;

        SceneLoadingScreen sceneLoading = SceneLoadingScreen.Create();
        sceneLoading.LoadScene("Scenes/Menu");
    }

    public void PauseButtonCallback()
    {
        manager.TrackPauseButton();

        manager.pausePanel.Open(manager.GetOrientation());
        manager.SetPause(true);
    }

    public void UnpauseButtonCallback()
    {
        manager.TrackUnpauseButton();

        manager.pausePanel.Close();
        manager.SetPause(false);
    }

    public void OrientationButtonCallback()
    {
        SoundManager.GetInstance().Play("Orientation Button", false);

        // Toggles the orientation: LANDSCAPE becomes PORTRAIT, and anything else becomes
        // LANDSCAPE.
        Orientation newOrientation = (manager.GetOrientation() == Orientation.LANDSCAPE) ? Orientation.PORTRAIT : Orientation.LANDSCAPE;
        manager.SetOrientation(newOrientation, true);
    }

    public void WinButtonCallback()
    {
        if (CustomGlobals.Configuration.ENABLE_AUTOMATIC_WIN_BUTTON_IN_GAME)
        {
            manager.Victory(3);
        }
    }
}
