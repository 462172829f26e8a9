using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using GalraNix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The hidden-pictures puzzle: loads the current exercise of the current week from the week's
/// bundle, places its hidden objects over the picture and lists them, and on victory saves the
/// progress and opens the win screen, which is already loading additively in the background.
/// </summary>
public class HiddenPicturesManager : HP_BonusManager
{
    // Exercise 6 of every week is its super challenge.
    private const int SUPER_CHALLENGE_INDEX = 6;
    // Weeks 1 to 8 ship in StreamingAssets, later ones are downloaded (as Week.Populate decides).
    private const int LAST_STARTER_WEEK = 8;

    public static int currentExerciseIndex = 1;
    public static int currentWeekIndex = 1;

    // Visible width of the list of objects to find; MenuObjects keeps found items inside it.
    public RectTransform fittedRect;

    private AnimationsManager animationsManager;
    private MenuObjects menuObjects;
    private PinchZoom pinchZoom;
    private HintCircle hintCircle;
    private Image pictureImage;
    private Orientation orientation;
    private bool isPlaying;
    private float playTime;
    private readonly List<Transform> hiddenObjects = new List<Transform>();

    public static void SetCurrentExercise(int exerciseIndex, int weekIndex)
    {
        currentExerciseIndex = exerciseIndex;
        currentWeekIndex = weekIndex;
    }

    /// <summary>
    /// The next exercise of the week, else the first one of the next eligible week; a week of 0
    /// means there is none (the super challenge of the last eligible week, or a special week).
    /// </summary>
    public static void GetNextHiddenPicturesExercise(out int nextIndex, out int nextWeek)
    {
        if (currentExerciseIndex < SUPER_CHALLENGE_INDEX)
        {
            nextIndex = currentExerciseIndex + 1;
            nextWeek = currentWeekIndex;
            // The super challenge follows only once it is unlocked.
            if (nextIndex < SUPER_CHALLENGE_INDEX || StarSystemHelper.IsSuperChallengeUnlocked(currentWeekIndex))
            {
                return;
            }
        }

        nextIndex = 1;
        nextWeek = currentWeekIndex + 1;
        // The e-mail week (0) and special weeks (negative) have no following week.
        if (currentWeekIndex <= 0 || nextWeek > SubscriptionManager.GetInstance().GetNumberOfEligibleWeeks())
        {
            nextIndex = 0;
            nextWeek = 0;
        }
    }

    protected override void Start()
    {
        base.Start();

        animationsManager = GameObject.Find("AnimationsManager").GetComponent<AnimationsManager>();
        menuObjects = GameObject.Find("MenuObjects").GetComponent<MenuObjects>();
        hintCircle = GameObject.Find("HintCircle").GetComponent<HintCircle>();
        GameObject picture = GameObject.Find("HP_Image");
        pinchZoom = picture.GetComponent<PinchZoom>();
        pictureImage = picture.GetComponent<Image>();

        HintButton.hintsUsed = 0;

        // The win scene loads while the puzzle is played and is only let through on victory (or on
        // Home, so the pending load can finish); unconfigured, it shows nothing.
        WinScreenManager.SetAsNotConfigured();
        winScreenLoadingOperation = SceneManager.LoadSceneAsync("Scenes/WinScreen", LoadSceneMode.Additive);
        winScreenLoadingOperation.allowSceneActivation = false;

        StartCoroutine(StartExercise());
    }

    private IEnumerator StartExercise()
    {
        // One frame, so every Start of the scene (list cell size, star meter, zoom parent) has run.
        yield return null;

        if (!LoadBundle())
        {
            Debug.Log("Exercise " + currentExerciseIndex + " of week " + currentWeekIndex + " could not be loaded");
            SceneLoadingScreen.Create().LoadScene("Scenes/Menu");
            yield break;
        }

        // Play starts paused; the opening zoom-out unpauses it.
        SetPause(true);
        animationsManager.StartGame();
    }

    void Update()
    {
        if (isPlaying)
        {
            playTime += Time.deltaTime;
        }
    }

    protected override string GetBundlePath()
    {
        if (currentWeekIndex < 0)
        {
            string offerName = SpecialContentManager.GetInstance().GetOfferFromIndex(currentWeekIndex).name;
            return "file://" + DownloadUtils.GetSpecialOfferPathInDocuments(offerName);
        }

        if (currentWeekIndex > LAST_STARTER_WEEK)
        {
            // A week reached through the win screen's Next may not be downloaded yet.
            if (!File.Exists(DownloadUtils.GetWeekPathInDocuments(currentWeekIndex)))
            {
                DownloadManager.GetInstance().DownloadWeekBundle(currentWeekIndex);
            }
            return "file://" + DownloadUtils.GetWeekPathInDocuments(currentWeekIndex);
        }

        return DownloadUtils.GetWeekPathInStreamingAssets(currentWeekIndex);
    }

    /// <summary>
    /// Reads hpN.json of the current exercise and the sprites it names: one per hidden object
    /// (its name with spaces as underscores) and the picture "hpN".
    /// </summary>
    protected override bool LoadBundle()
    {
        AssetBundle bundle = GetBundle();
        if (bundle == null)
        {
            return false;
        }

        TextAsset json = bundle.LoadAsset<TextAsset>("hp" + currentExerciseIndex + ".json");
        if (json == null)
        {
            return false;
        }

        ExerciseDefinition exercise = HiddenPicturesUtils.GetExerciseDefinitionFromJson(json.text, true);
        Sprite[] objectSprites = new Sprite[exercise.hiddenObjects.Count];
        for (int i = 0; i < objectSprites.Length; i++)
        {
            objectSprites[i] = bundle.LoadAsset<Sprite>(exercise.hiddenObjects[i].TrimSpaces());
        }
        Sprite[] mainImages = { bundle.LoadAsset<Sprite>("hp" + currentExerciseIndex) };

        SetExercise(exercise, objectSprites, mainImages);
        return true;
    }

    /// <summary>
    /// Hidden objects become the picture's children after its first child (the wrong-guess
    /// catcher), so a sibling index is the object's index plus one, as MenuObjects expects.
    /// </summary>
    protected override void SetExercise(ExerciseDefinition exercise, Sprite[] hiddenObjectSprites, Sprite[] mainImages)
    {
        pictureImage.sprite = mainImages[0];
        hiddenObjects.Clear();

        Vector2 cellSize = menuObjects.menubarCellSize;
        for (int i = 0; i < exercise.hiddenObjects.Count; i++)
        {
            HiddenObjectDefinition definition = exercise.hiddenObjects[i];
            Sprite sprite = hiddenObjectSprites[i];

            GameObject hiddenObject = HiddenObject.Create(definition.GetLabel(), sprite, definition.position.x, definition.position.y,
                                                          new Vector2(sprite.rect.width, sprite.rect.height), pictureImage.transform);
            hiddenObject.transform.localRotation = Quaternion.Euler(0f, 0f, definition.rotation);
            hiddenObjects.Add(hiddenObject.transform);

            GameObject menuObject = MenuObject.Create(definition.TrimSpaces(), definition.GetLabel(), sprite, cellSize.x, cellSize.y, definition.rotation, GetSuperChallenge());
            menuObject.transform.SetParent(menuObjects.contentMenuObjects);
            menuObject.transform.localScale = Vector3.one;
            menuObject.GetComponent<MenuObject>().SetOrientation(exercise.orientation, false);
        }

        menuObjects.Init(exercise.hiddenObjects.Count);
        menuObjects.RefreshStartingPosition();
        SetOrientation(exercise.orientation, false);
    }

    public Transform GetHiddenObject(int index)
    {
        return hiddenObjects[index];
    }

    /// <summary>
    /// The object the hint points at: the list's selection, moved on past found objects.
    /// </summary>
    public Transform GetSelectedHiddenObject()
    {
        return GetHiddenObject(menuObjects.GetSelectedIndexObject());
    }

    public bool GetSuperChallenge()
    {
        return currentExerciseIndex == SUPER_CHALLENGE_INDEX;
    }

    public Orientation GetOrientation()
    {
        return orientation;
    }

    /// <summary>
    /// Turns the picture and the buttons; the list items turn through the orientation button's
    /// own MenuObjects callback (and once in SetExercise).
    /// </summary>
    public void SetOrientation(Orientation orientation, bool performAnimation)
    {
        this.orientation = orientation;

        pinchZoom.transform.localRotation = Quaternion.Euler(0f, 0f, orientation == Orientation.LANDSCAPE ? -90f : 0f);
        pinchZoom.SetOrientation(orientation);
        pinchZoom.SetOriginalPosition();

        hintButton.SetOrientation(orientation, performAnimation);
        pauseButton.GetComponent<OrientableButton>().SetOrientation(orientation, performAnimation);
    }

    /// <summary>
    /// Locked objects ignore taps (while the hint circle moves); found ones stay disabled.
    /// </summary>
    public void SetObjectsLock(bool locked)
    {
        for (int i = 0; i < hiddenObjects.Count; i++)
        {
            if (!menuObjects.foundObjects.Contains(i))
            {
                hiddenObjects[i].GetComponent<HiddenObject>().SetTouchEnabled(!locked);
            }
        }
    }

    public override void SetPause(bool pause)
    {
        base.SetPause(pause);
        isPlaying = !pause;
        menuObjects.SetPause(pause);
        pinchZoom.SetEnabled(!pause);
        if (hintCircle.hintSequence != null)
        {
            hintCircle.SetPause(pause);
        }
    }

    /// <summary>
    /// Saves stars, best time and found objects, raises the unlock flags for a super challenge or
    /// racer that this win unlocks, then plays the win animation and lets the win scene in.
    /// </summary>
    public void Victory(int stars)
    {
        int worldIndex = SubscriptionManager.GetWorldFromWeek(currentWeekIndex);
        int previousStars = StarSystemHelper.GetCollectedStarsForHiddenPictures(currentExerciseIndex, currentWeekIndex);
        bool superChallengeWasUnlocked = StarSystemHelper.IsSuperChallengeUnlocked(currentWeekIndex);
        bool racerWasUnlocked = StarSystemHelper.IsRacerUnlocked(worldIndex);

        StarSystemHelper.SetCollectedStarsForHiddenPictures(currentExerciseIndex, currentWeekIndex, stars);
        StarSystemHelper.SetBestTimeForHiddenPictures(currentExerciseIndex, currentWeekIndex, playTime);
        StarSystemHelper.SetObjectsFoundForHiddenPictures(currentExerciseIndex, currentWeekIndex, menuObjects.foundObjects.Count);

        bool superChallengeUnlocked = !superChallengeWasUnlocked && StarSystemHelper.IsSuperChallengeUnlocked(currentWeekIndex);
        bool racerUnlocked = !racerWasUnlocked && StarSystemHelper.IsRacerUnlocked(worldIndex);
        if (superChallengeUnlocked)
        {
            StarSystemHelper.SetSuperChallengeUnlockFlag(true, currentWeekIndex);
        }
        if (racerUnlocked)
        {
            StarSystemHelper.SetRacerUnlockFlag(true, worldIndex);
        }

        HighlightsRateUs.GetInstance().IncrementTriggerByKey(HighlightsRateUs.PUZZLES_SINCE_LAST_REQUEST_TRIGGER);
        TrackGameEnd("win", stars, HintButton.hintsUsed);

        WinScreenManager.Configure(stars, currentExerciseIndex, currentWeekIndex, orientation, racerUnlocked, superChallengeUnlocked, previousStars);

        animationsManager.WinAnimation(menuObjects.foundObjects)
                         .AppendCallback(ActivateWinScreenAdditiveScene);
    }

    #region tracking

    private mixpanel.Value GetExerciseProperties()
    {
        mixpanel.Value properties = new mixpanel.Value();
        properties["week"] = currentWeekIndex;
        properties["exercise"] = currentExerciseIndex;
        return properties;
    }

    private void Track(string eventName, mixpanel.Value properties)
    {
        List<HighlightsAnalytics.AnalyticsServices> toTrack = new List<HighlightsAnalytics.AnalyticsServices>();
        toTrack.Add(HighlightsAnalytics.AnalyticsServices.MIXPANEL);

        HighlightsAnalytics.GetInstance().TrackEventWithProperties(eventName, properties, toTrack);
    }

    public void TrackFoundObject()
    {
        Track("found_object", GetExerciseProperties());
    }

    public void TrackBackHome()
    {
        Track("puzzle_home_button", GetExerciseProperties());
    }

    public void TrackGameEnd(string reason, int stars, int hintsUsed)
    {
        mixpanel.Value properties = GetExerciseProperties();
        properties["reason"] = reason;
        properties["stars"] = stars;
        properties["hints_used"] = hintsUsed;
        properties["time"] = (int)playTime;
        properties["found_objects"] = menuObjects.foundObjects.Count;
        Track("game_end", properties);
    }

    public void TrackPauseButton()
    {
        Track("pause_button", GetExerciseProperties());
    }

    public void TrackUnpauseButton()
    {
        Track("unpause_button", GetExerciseProperties());
    }

    #endregion tracking
}
