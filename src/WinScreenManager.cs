/*
 * Runs the end-of-exercise win screen as a queue of animation steps. One of two static Configure
 * overloads is called before the scene starts; it records either a Hidden Pictures result (stars,
 * week, unlock flags, orientation) or a Racer result, and Start does nothing unless one was
 * called. Start then finds scene objects by name, adapts the layout for landscape and iPhone X,
 * and builds the step list for the configured type. It wires every step's OnStepOver to NextStep
 * and starts the first step, so each step's TurnOff advances the queue. The button methods reuse
 * the static state to choose and load the next scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinScreenManager : MonoBehaviour
{
    private const float LANDSCAPE_SCALE = 0.8f;
    private const float IPHONEX_SCALE = 0.6875f;
    private const int NUMBER_OF_EXERCISES_BEFORE_CONVERSION_PAGE = 3;

    /// <summary>
    /// Next exercise and week, filled by CheckNextEnabled for Hidden Pictures and consumed by
    /// PlayNext.
    /// </summary>
    public static int nextIndex;
    public static int nextWeek;
    private static int currentWeek = 1;
    private static int currentWorld = 1;
    public static int totalNumberOfStarsInThisRun = 3;
    private static int numberOfStarsAlreadyCollected = 1;
    private enum Type
    {
        HIDDEN_PICTURES,
        RACER
    }

    private static Type type;

    private static bool superChallengeFlag;
    private static bool racerFlag;

    [HideInInspector]
    public static bool landscapeMode;

    /// <summary>
    /// Set by either Configure overload and cleared by SetAsNotConfigured; Start returns early
    /// while it is false.
    /// </summary>
    private static bool isConfigured;
    private List<WinScreenStep> steps;

    private GameObject superChallengePopup;
    private GameObject racerPopup;
    private GameObject goToOfferScreenButton;

    [HideInInspector]
    public ParticleSystem starsParticle;
    [HideInInspector]
    public ParticleSystem confetti;
    [HideInInspector]
    public ParticleSystem subConfetti;

    [HideInInspector]
    public ParticleSystem confetti_gold;
    [HideInInspector]
    public ParticleSystem subConfetti_gold;

    public GameObject character;

    [HideInInspector]
    public StarCounterInWinScreen starCounter;

    [HideInInspector]
    public WinScreenStar[] stars;

    [HideInInspector]
    public GameObject buttons;

    [HideInInspector]
    public GameObject racerScore;

    [HideInInspector]
    public float popupMoveTargetX;

    [HideInInspector]
    public GameObject playNextButton;

    /// <summary>
    /// Assigned in Start, so GetInstance returns null until a configured manager has started; the
    /// steps read stars and racerScore through it.
    /// </summary>
    private static WinScreenManager sharedInstance;
    private GameObject starsContainer;

    public static WinScreenManager GetInstance()
    {
        return sharedInstance;
    }

    public static void Configure(int starsInThisRun, int hpIndexInWeek, int weekIndex, Orientation orientation, bool racerUnlocked, bool superChallengeUnlocked, int starsPreviouslyCollected)
    {
        isConfigured = true;

        type = Type.HIDDEN_PICTURES;
        racerFlag = racerUnlocked;
        superChallengeFlag = superChallengeUnlocked;
        totalNumberOfStarsInThisRun = starsInThisRun;
        numberOfStarsAlreadyCollected = starsPreviouslyCollected;
        currentWeek = weekIndex;
        currentWorld = SubscriptionManager.GetWorldFromWeek(weekIndex);

        landscapeMode = (orientation == Orientation.LANDSCAPE);
    }

    /// <summary>
    /// Racer overload: clears the unlock flags and star counts, uses the exercise index as the
    /// world for the sticker lookup, and forces portrait.
    /// </summary>
    public static void Configure(int exerciseIndex)
    {
        isConfigured = true;

        type = Type.RACER;
        racerFlag = false;
        superChallengeFlag = false;
        totalNumberOfStarsInThisRun = 0;
        numberOfStarsAlreadyCollected = 0;
        currentWeek = 0;
        currentWorld = exerciseIndex;

        landscapeMode = false;
    }

    private void RotateEmitter(ParticleSystem emitter)
    {
        Vector3 pos = emitter.transform.position;
        // Swaps x and y of the emitter position and turns its emission shape by -90 degrees to
        // match the rotated layout.
        emitter.transform.position = new Vector3(pos.y, pos.x, pos.z);
        ParticleSystem.ShapeModule shape = emitter.shape;
        shape.rotation = new Vector3(0, -90, 0);
    }

    private void FixForIPhoneX()
    {
        // Runs after the landscape rotation. In landscape the target 200 becomes 137.5, and the
        // popup and character scales end at 0.8 × 0.6875 = 0.55.
        popupMoveTargetX *= IPHONEX_SCALE;
        superChallengePopup.transform.localScale *= IPHONEX_SCALE;
        racerPopup.transform.localScale *= IPHONEX_SCALE;
        character.transform.localScale *= IPHONEX_SCALE;
    }

    private void RotateForLandscapeMode()
    {
        // rotate particles
        RotateEmitter(confetti);
        RotateEmitter(subConfetti);
        RotateEmitter(starsParticle);
        RotateEmitter(confetti_gold);
        RotateEmitter(subConfetti_gold);

        // bring popups on screen
        popupMoveTargetX = 200;
        superChallengePopup.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
        superChallengePopup.transform.localScale *= LANDSCAPE_SCALE;

        racerPopup.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
        racerPopup.transform.localScale *= LANDSCAPE_SCALE;

        // rotate character anScale it down a little
        character.transform.position = new Vector3(DeviceUtils.IsIPhoneX() ? 1: character.transform.position.y, 0);
        character.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
        character.transform.localScale *= LANDSCAPE_SCALE;

        // rotate StarCounter
        if (starCounter.isActive) {
            RectTransform counterTransform = starCounter.transform.GetComponent<RectTransform>();

            // Maps the counter's anchored position for the rotated layout: (x, y) becomes (y, -x -
            // 2048), so (100, 50) becomes (50, -2148).
            float newX = -counterTransform.anchoredPosition.x - 2048;
            counterTransform.anchoredPosition = new Vector3(counterTransform.anchoredPosition.y, newX);

            starCounter.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
            starCounter.transform.localScale *= LANDSCAPE_SCALE;
        }
    }

    public static void SetAsNotConfigured()
    {
        isConfigured = false;
    }

    private void RacerStart()
    {
        MusicManager.GetInstance().Stop();
        // Stops the current track and starts playback again with the alternate flag set.
        MusicManager.GetInstance().playAlt = true;
        MusicManager.GetInstance().Play();

        confetti.Play();
        subConfetti.Play();

        starsContainer.SetActive(false);
        goToOfferScreenButton.SetActive(false);

        // The score text starts at zero out of the object count; WinScreenStepFillRacerBar counts
        // it up later.
        racerScore.transform.Find("Text").GetComponent<Text>().text = "0/" + ScoreMenu.GetObjectsNumber();

        buttons = GameObject.Find("RacerButtons");
        playNextButton = buttons.transform.Find("PlayNextButton").gameObject;

        // Steps run in list order, one at a time, each starting only when the previous one calls
        // TurnOff.
        steps = new List<WinScreenStep>();
        steps.Add(new WinScreenStepFadeIn());
        steps.Add(new WinScreenStepRacerYay());
        steps.Add(new WinScreenStepShowStars());
        steps.Add(new WinScreenStepFillStars());
        steps.Add(new WinScreenStepFillRacerBar());
        steps.Add(new WinScreenStepShowButtons());
    }

    private void HiddenPicturesStart()
    {
        SoundManager.GetInstance().Play("Win Screen Normal Puzzle Play");

        if (!starCounter.isActive)
        {
            confetti.Play();
            subConfetti.Play();
        }

        //Fill stars
        stars = new WinScreenStar[3];
        // Every container child is written into the three-slot array, so the container must hold
        // at most three stars; each one starts empty and not new.
        for (int i = 0, count = starsContainer.transform.childCount; i < count; ++i)
        {
            stars[i] = starsContainer.transform.GetChild(i).gameObject.GetComponent<WinScreenStar>();
            stars[i].isFilled = false;
            stars[i].isNew = false;
        }
        for (int i = 0; i < totalNumberOfStarsInThisRun; ++i)
        {
            stars[i].isFilled = true;
        }
        // Stars from the previously collected count up to this run's count are marked new: 3 this
        // run with 1 before marks indices 1 and 2. A run total at or below the earlier count marks
        // none.
        for (int i = numberOfStarsAlreadyCollected; i < totalNumberOfStarsInThisRun; ++i)
        {
            stars[i].isNew = true;
        }

        racerScore.SetActive(false);
        goToOfferScreenButton.SetActive(false);

        buttons = GameObject.Find("Buttons");
        playNextButton = buttons.transform.Find("PlayNextButton").gameObject;

        steps = new List<WinScreenStep>();
        steps.Add(new WinScreenStepFadeIn());
        steps.Add(new WinScreenStepShowStars());
        // The fill step's constructor reads the stars array, so the flags above must be set before
        // it is created.
        steps.Add(new WinScreenStepFillStars());

        if (starCounter.isActive)
        {
            steps.Add(new WinScreenStepShowStarCounter());
        }

        // The two WinScreenStepMoveStars steps bracket the unlock popups. Both are queued whenever
        // either flag is set, even if neither popup's bundle loads.
        if (superChallengeFlag || racerFlag)
        {
            steps.Add(new WinScreenStepMoveStars(true));

            if (superChallengeFlag)
            {
                var scBundle = DownloadManager.GetInstance().DownloadWeekBundleNoCallbacks(currentWeek);
                // The popup step is added only when the bundle reports no error; otherwise that
                // popup is skipped.
                if (string.IsNullOrEmpty(scBundle.error))
                {
                    Image thumb = superChallengePopup.transform.Find("Thumbnail").GetComponent<Image>();
                    Sprite[] sprites = scBundle.assetBundle.LoadAssetWithSubAssets<Sprite>("thumbnail");
                    // Uses the last sub-sprite of the "thumbnail" asset, and falls back to a
                    // separately named sprite when there are none.
                    if (sprites.Length > 0)
                    {
                        thumb.sprite = sprites[sprites.Length - 1];
                    } else
                    {
                        thumb.sprite = scBundle.assetBundle.LoadAsset<Sprite>("thumbnail6.png");
                    }

                    steps.Add(new WinScreenStepUnlockPopup(superChallengePopup));
                }
            }

            if (racerFlag)
            {
                var racerBundle = DownloadManager.GetInstance().DownloadWorldBundleNoCallbacks(currentWorld);
                if (string.IsNullOrEmpty(racerBundle.error))
                {
                    Image thumb = racerPopup.transform.Find("Thumbnail").GetComponent<Image>();
                    thumb.sprite = racerBundle.assetBundle.LoadAsset<Sprite>("thumbnail");
                    // Sizes the image to its sprite and moves it to its parent's origin.
                    thumb.SetNativeSize();
                    thumb.transform.localPosition = Vector3.zero;

                    steps.Add(new WinScreenStepUnlockPopup(racerPopup));
                }
            }

            steps.Add(new WinScreenStepMoveStars(false));
        }

        steps.Add(new WinScreenStepShowButtons());
    }

    void Start()
    {
        if (!isConfigured)
            return;

        // Assigned before the step lists are built, because step constructors fetch the manager
        // through GetInstance.
        sharedInstance = this;

        starCounter = GameObject.Find("StarCounter").GetComponent<StarCounterInWinScreen>();
        starsContainer = GameObject.Find("Stars");
        superChallengePopup = GameObject.Find("SuperChallengePopup");
        racerScore = GameObject.Find("RacerScore");
        goToOfferScreenButton = GameObject.Find("GoToOfferScreenButton");

        // Unload AssetBundles' "local copies" to avoid "bundlename already loaded" error when re-creating WinScreenManager
        AssetBundle.UnloadAllAssetBundles(false);
        GameObject sticker = GameObject.Find("StickersHandler").GetComponent<StickersHandler>().GetSticker(currentWorld, character.transform);
        sticker.transform.SetAsFirstSibling();
        sticker.transform.localScale = Vector3.one;
        racerPopup = GameObject.Find("RacerPopup");

        confetti = GameObject.Find("Confetti").GetComponent<ParticleSystem>();
        subConfetti = confetti.transform.Find("particle_confetti2").GetComponent<ParticleSystem>();

        starsParticle = GameObject.Find("StarsParticle").GetComponent<ParticleSystem>();

        confetti_gold = GameObject.Find("Confetti_gold").GetComponent<ParticleSystem>();
        subConfetti_gold = confetti_gold.transform.Find("particle_confetti2").GetComponent<ParticleSystem>();

        // All emitters start stopped; the type-specific start methods decide which ones play.
        confetti.Stop();
        subConfetti.Stop();
        starsParticle.Stop();
        confetti_gold.Stop();
        subConfetti_gold.Stop();

        // The landscape rotation must run before the iPhone X fix, which scales the values it
        // sets.
        if (landscapeMode)
        {
            RotateForLandscapeMode();
        }

        if (DeviceUtils.IsIPhoneX()) {
            FixForIPhoneX();
        }

        switch (type)
        {
            case Type.HIDDEN_PICTURES:
                HiddenPicturesStart();
                break;
            case Type.RACER:
                RacerStart();
                break;
        }

        // Needs playNextButton, which the type-specific start method assigns.
        CheckNextEnabled();

        foreach (WinScreenStep step in steps)
        {
            // Subscribed before the first step starts, so every TurnOff advances the queue.
            step.OnStepOver += NextStep;
        }

        NextStep();
    }

    public void NextStep()
    {
        // Pops the front step. Once the list is empty, further calls do nothing, which ends the
        // sequence.
        if (steps.Count > 0)
        {
            WinScreenStep step = steps[0];
            steps.Remove(step);
            step.TurnOn();
        }
    }

    private bool GetIsRacer()
    {
        return type == Type.RACER;
    }

    private void CheckNextEnabled()
    {
        bool enableNext = false;

        if (type == Type.RACER)
        {
            // For Racer the next exercise is current + 1. Next is enabled only if the world at the
            // current index is downloaded and the next racer is unlocked.
            int racerIndex = RacerManager.GetCurrentExercise() + 1;
            enableNext = MainMenuController.GetInstance().IsWorldDownloaded(racerIndex - 1)
                && StarSystemHelper.IsRacerUnlocked(racerIndex);
        }
        else
        {
            HiddenPicturesManager.GetNextHiddenPicturesExercise(out nextIndex, out nextWeek);
            // A nextWeek of 0 means there is no next Hidden Pictures exercise.
            enableNext = nextWeek != 0;
        }

        if (!enableNext)
        {
            // Greys out and disables the button; when Next is allowed, the button is left as the
            // scene set it.
            playNextButton.GetComponent<Image>().color = Color.gray;
            playNextButton.GetComponent<Button>().enabled = false;
        }
    }

    /// <summary>
    /// True once the user is in the decide-later or expired state and at least 3 exercises have
    /// been counted since the counter was last reset.
    /// </summary>
    private bool ShouldShowConversionPage()
    {
        int numberOfExercisesPlayedInThisSession = CustomPlayerPrefs.GetInt("NUMBER_OF_EXERCISES_SINCE_LAST_CONVERSION_PAGE_TAG", 0);
        return (UserManager.GetInstance().IsDecideLaterOrExpired()
            && numberOfExercisesPlayedInThisSession >= NUMBER_OF_EXERCISES_BEFORE_CONVERSION_PAGE);
    }

    private void ResetNumberOfExercisedPlayedInThisSession()
    {
        CustomPlayerPrefs.SetInt("NUMBER_OF_EXERCISES_SINCE_LAST_CONVERSION_PAGE_TAG", 0);
    }

    public void PlayAgain()
    {
        SceneLoadingScreen loadingScreen = SceneLoadingScreen.Create();
        if (GetIsRacer())
        {
            RacerManager.startingSource = "not set";
            loadingScreen.LoadScene("Scenes/Racer");
        }
        else
        {
            loadingScreen.LoadScene("Scenes/HiddenPictures");
        }
    }

    public void PlayNext()
    {
        SceneLoadingScreen loadingScreen = SceneLoadingScreen.Create();
        if (GetIsRacer())
        {
            // Example: current exercise 2 loads exercise 3 and sets the menu world index to 2.
            int racerIndex = RacerManager.GetCurrentExercise() + 1;
            RacerManager.SetCurrentExercise(racerIndex);
            MainMenuController.CurrentWorldIndex = racerIndex - 1;
            RacerManager.startingSource = "not set";
            loadingScreen.LoadScene("Scenes/Racer");
        }
        else
        {
            // Uses the nextIndex and nextWeek stored by CheckNextEnabled during Start.
            MainMenuController.CurrentWorldIndex = SubscriptionManager.GetWorldFromWeek(nextWeek);
            HiddenPicturesManager.SetCurrentExercise(nextIndex, nextWeek);
            loadingScreen.LoadScene("Scenes/HiddenPictures");
        }
    }

    public void GoHome()
    {
        SceneLoadingScreen loadingScreen = SceneLoadingScreen.Create();
        if (GetIsRacer())
        {
            // For Racer the menu world index is set to the current exercise index.
            MainMenuController.CurrentWorldIndex = RacerManager.GetCurrentExercise();
        }
        loadingScreen.LoadScene("Scenes/Menu");
    }
}
