/*
 * Builds one scrollable world column of the main menu from asset bundles. Create instantiates the
 * prefab, and Init sets the index and hides the edge backgrounds. Start then sizes the content
 * padding and loads the world bundle, and Configure fills WeeksContent with a racer section,
 * weeks, a countdown, a subscribe placeholder, stats and a bottom piece, all tinted with the
 * world's bin color. If the bundle can't be read, the world is handed to DownloadManager, and
 * OnDownloadCompleted or RefreshWeeks rebuild the content through the coroutine path. The
 * character skeleton comes from a separate bundle and is released by UnloadCharacter.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Linq;

public class World : MonoBehaviour, ParentGateDelegate {

    public GameObject weekPrefab;
    public GameObject countdownPrefab;
    public GameObject fakeWeekPrefab;
    public GameObject racerSectionPrefab;
    public GameObject weeksContainerBottomPrefab;
    public GameObject worldStatsPrefab;
    public ParticleSystem levelUpParticleEffect1;
    public ParticleSystem levelUpParticleEffect2;
    public ParticleSystem levelUpParticleEffect3;
    public int index;
    /// <summary>
    /// Set only at the end of Configure; LoadCharacterAsync does nothing until it is true.
    /// </summary>
    public bool isDownloaded;

    private Text message;
    public GameObject character;
    public GameObject weeksContent;
    private RacerSection racerSection;
	/// <summary>
	/// Holds the character's bundle while the skeleton uses it; UnloadCharacter releases it and
	/// sets it back to null.
	/// </summary>
	protected AssetBundle characterBundle;

    [Space] 
    public GameObject seasonalBinDecoration;

    private GameObject worldStats;
    /// <summary>
    /// Keyed by exercise hash; SetObjectsCount keeps the first entry for each hash, and
    /// UpdateWorldStats passes the whole map on.
    /// </summary>
    private Dictionary<int, WorldStats.FoundObjDefinition> statsObjectsPerExercise;

    /// <summary>
    /// Configure reads entry index - 1; an index past the end of this array gets unknownGuyColor
    /// instead.
    /// </summary>
    private string[] binColors = { "#6C8F1F", "#FBB1FE", "#32DCF5", "#FF9E35", "#B0D0FF", "#A7BE46", "#F6EA50", "#FFA1D2", "#3399FF", "#FFAD43", "#04A9BA", "#7320AD", "#7BD5A7", "#F56A9D", "#78AE02", "#F6EA50", "#FF6677", "#2EE3E8", "#FFB314", "#E11DBE", "#A2C1F6", "#FF8236", "#C3EA21", "#C141FF", "#3E9E80", "#F65E1B"};

    private string unknownGuyColor = "#A9A9A9FF";

    public static World Create(GameObject prefab, int index, int lastIndex)
    {
        GameObject booksWorldObject = GameObject.Instantiate(prefab);
        World world = booksWorldObject.GetComponent<World>();
        world.Init(index, lastIndex);
        return world;
    }

    /// <summary>
    /// Only the world with index 0 keeps LeftBg, and only the one equal to lastIndex keeps RightBg.
    /// The character stays inactive until a world bundle loads successfully.
    /// </summary>
    protected void Init(int index, int lastIndex)
    {
		this.index = index;
        if (index != 0)
            transform.Find("LeftBg").gameObject.SetActive(false);
        if (index != lastIndex)
            transform.Find("RightBg").gameObject.SetActive(false);
        
        seasonalBinDecoration.SetActive(!string.IsNullOrEmpty(SpecialContentManager.GetInstance().GetActiveOfferName()));

        character = transform.Find("Character").gameObject;
        character.SetActive(false);
    }

    /// <summary>
    /// Relies on weeksContent already having an EventTrigger component. Starting a drag stops the
    /// idle bob through MainMenuController.
    /// </summary>
    private void AddDragEventTrigger()
    {
        EventTrigger eventTrigger = weeksContent.GetComponent<EventTrigger>();

        EventTrigger.Entry dragEntry = new EventTrigger.Entry();
        dragEntry.eventID = EventTriggerType.BeginDrag;
        dragEntry.callback.AddListener(
            (data) => MainMenuController.GetInstance().StopBobOnDrag((PointerEventData)data)
        );
        eventTrigger.triggers.Add(dragEntry);
    }

    protected virtual void Start()
    {
        // Created before LoadAndConfigure, because Configure may call UpdateWorldStats, which
        // reads this map.
        statsObjectsPerExercise = new Dictionary<int, WorldStats.FoundObjDefinition>();
        AddDragEventTrigger();

        float screenHeight = GameObject.Find("MainCanvas").GetComponent<RectTransform>().rect.size.y;

        // Taller canvases get a more negative top padding; for example, a height of 2500 falls to
        // the third branch and gets -900.
        if (screenHeight > 3300)
        {
            weeksContent.GetComponent<VerticalLayoutGroup>().padding.top = -1555;
        }
        else if (screenHeight > 2600)
        {
            weeksContent.GetComponent<VerticalLayoutGroup>().padding.top = -1000;
        }
        else if (screenHeight > 2400)
        {
            weeksContent.GetComponent<VerticalLayoutGroup>().padding.top = -900;
        }
        else if (screenHeight > 2050)
        {
            weeksContent.GetComponent<VerticalLayoutGroup>().padding.top = -800;
        }
        else
        {
            weeksContent.GetComponent<VerticalLayoutGroup>().padding.top = -750;
        }

        // The message label must be found before loading, because the failure path writes
        // "Downloading" into it.
        message = transform.Find("Message").gameObject.GetComponent<Text>();
        message.text = string.Empty;
        LoadAndConfigure(index);

        if (MainMenuController.CurrentWorldIndex == index)
        {
            Canvas.ForceUpdateCanvases();
        }

        // Jumps to the current week only when that week belongs to this world, the user
        // subscribes, this isn't the first-time experience, and no racer unlock or level-up is
        // pending.
        if (SubscriptionManager.GetWorldFromWeek(HiddenPicturesManager.currentWeekIndex) == index && UserManager.GetInstance().IsSubscriber() && !MainMenuController.GetInstance().IsFirstTimeUserExperience && !StarSystemHelper.GetRacerUnlockFlag(index) && !MainMenuView.isLevelingUp)
        {
            MainMenuController.GetInstance().GoToWeek(HiddenPicturesManager.currentWeekIndex);
        }
    }

    public bool IsCharacterLoaded()
    {
        return character.GetComponent<Character>().IsLoaded;
    }

    /// <summary>
    /// Does nothing when no bundle is held. The Character is unloaded before Unload(true), because
    /// that call also destroys assets already taken from the bundle.
    /// </summary>
    public void UnloadCharacter () {
        if (characterBundle != null) {
            character.GetComponent<Character>().Unload();
            characterBundle.Unload(true);
            characterBundle = null;
            character.GetComponent<Character>().IsLoaded = false;
        }
    }

    /// <summary>
    /// IsLoaded is set even if the bundle is missing. A null skeleton is then passed on, and
    /// LoadCharacterAsync will not retry. A character already held is unloaded first.
    /// </summary>
    protected virtual void LoadCharacter()
    {
        UnloadCharacter();
        character.GetComponent<Character>().IsLoaded = true;
        GameObject skeleton = null;
		string path = DownloadUtils.GetCharacterPathInStreamingAssets(index);
		characterBundle = AssetBundle.LoadFromFile(path);
		if (characterBundle != null)
		{
			skeleton = characterBundle.LoadAsset("Character" + index) as GameObject;
		}
        character.GetComponent<Character>().InitializeSkeleton(skeleton);
    }

    /// <summary>
    /// IsLoaded is set before the first yield, so a second call that starts while the bundle is
    /// still loading returns at once instead of loading it twice.
    /// </summary>
    public IEnumerator LoadCharacterAsync()
    {
        if (isDownloaded && ! character.GetComponent<Character>().IsLoaded)
        {
            character.GetComponent<Character>().IsLoaded = true;
            GameObject skeleton = null;
            string path = DownloadUtils.GetCharacterPathInStreamingAssets(index);
            AssetBundleCreateRequest assetBundleRequest = AssetBundle.LoadFromFileAsync(path);
            yield return assetBundleRequest;
            if (assetBundleRequest != null && assetBundleRequest.assetBundle != null)
            {
				characterBundle = assetBundleRequest.assetBundle;
                AssetBundleRequest loadRequest = characterBundle.LoadAssetAsync("Character" + index);
                yield return loadRequest;
                skeleton = loadRequest.asset as GameObject;
            }
            character.GetComponent<Character>().InitializeSkeleton(skeleton);
        }
    }

    public void ScrollUp()
    {
        StopBob();
        float yCurrentPosition = weeksContent.transform.localPosition.y;
        GameObject arrow = weeksContent.transform.Find("TopLabel").Find("TopLabelArrows").gameObject;
        float yFinalPosition = 1200f;
        
        // Toggles between positions: the content scrolls to 1200 unless it is already above 1100,
        // in which case it scrolls back to 0.
        if (yCurrentPosition > yFinalPosition - 100) {
            yFinalPosition = 0;
        }

        // The duration scales with distance, at 0.0003 seconds per unit; going from 0 to 1200
        // takes 0.36 seconds.
        float absDiff = Mathf.Abs(yFinalPosition - yCurrentPosition);

        // The ScrollRect is disabled while the tween runs so user scrolling can't fight it, and
        // the final callback turns it back on.
        weeksContent.GetComponentInParent<ScrollRect>().enabled = false;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(
            weeksContent.transform.DOLocalMoveY(yFinalPosition, 0.0003f * absDiff).SetEase(Ease.OutSine)
        ).AppendCallback(() => {
            weeksContent.GetComponentInParent<ScrollRect>().enabled = true;
        });
    }

    public void Bob()
    {
        Debug.Log("weeksContent.transform.localPosition.y = " + weeksContent.GetComponent<RectTransform>().rect.position);
        // Bobbing starts only when the content is near the top, at y of 30 or less. Each cycle
        // rises to 200 in 0.7 seconds, bounces back to 0 in 0.4 seconds, then waits 3 seconds, and
        // it loops forever under the id "bob".
        if (weeksContent.transform.localPosition.y <= 30)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(
                weeksContent.transform.DOLocalMoveY(200f, 0.7f).SetEase(Ease.InSine)
            ).Append(
                weeksContent.transform.DOLocalMoveY(0, 0.4f).SetEase(Ease.OutBounce, 10)
            ).AppendInterval(3).SetLoops(-1).SetId("bob");
        }
    }

    public void StopBob()
    {
        // Killing the loop partway would leave the content displaced, so y is reset to 0, but only
        // when a bob was running.
        if (DOTween.IsTweening("bob"))
        {
            DOTween.Kill("bob");
            weeksContent.transform.localPosition = new Vector3(weeksContent.transform.localPosition.x, 0, weeksContent.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Looks the container up by path rather than returning the weeksContent field.
    /// </summary>
    public GameObject GetWeeksContent()
    {
        return transform.Find("Weeks").Find("WeeksContent").gameObject;
    }

    public void OnDownloadCompleted()
    {
        message.text = string.Empty;
        StartCoroutine(LoadAndConfigureAsync());
    }

    public void OnDownloadFailed(string error)
    {
        message.text = error;
    }

    public void RefreshWeeks()
    {
        // Everything Configure instantiated goes (weeks, racer section, countdown, offer, stats,
        // bottom); the prefab's own children stay.
        foreach (Transform child in transform.Find("Weeks").Find("WeeksContent"))
        {
            // Unity appends "(Clone)" to the names of instantiated objects, which is how generated
            // children are told apart from the prefab's own.
            if (child.name.EndsWith("(Clone)"))
                Destroy(child.gameObject);
        }
        StartCoroutine(LoadAndConfigureAsync());
    }

    protected void SetBackground(Sprite bg)
    {
        // The same sprite goes on the background and its ReverseBackground child, both at native
        // size, and the default background is hidden.
        Image background = transform.Find("Background").GetComponent<Image>();
        background.sprite = bg;
        background.SetNativeSize();
        background.transform.localScale = Vector3.one;

        Image reverseBackground = background.transform.Find("ReverseBackground").GetComponent<Image>();
        reverseBackground.sprite = bg;
        reverseBackground.SetNativeSize();

        transform.Find("DefaultBackground").gameObject.SetActive(false);
    }

    protected virtual void SetAspect(AssetBundle assetBundle, Color binColor)
    {
        // The sheet may hold several sprites; only the one named exactly "world_background_top" is
        // used, and if none matches the background stays as it was.
        Sprite[] backgrounds = assetBundle.LoadAssetWithSubAssets<Sprite>("world_background_top");
        foreach (Sprite sprite in backgrounds)
        {
            if (sprite.name == "world_background_top")
            {
                SetBackground(sprite);
                break;
            }
        }

        GameObject topLabel = transform.Find("Weeks").Find("WeeksContent").Find("TopLabel").gameObject;
        topLabel.transform.localScale = Vector3.one;
        topLabel.GetComponent<Image>().color = binColor;
        // Odd indices show TopLabelPattern1 and even ones show TopLabelPattern2, which matches the
        // (index - 1) % 2 pattern value passed to weeks and the countdown.
        if ((index - 1) % 2 == 0)
            topLabel.transform.Find("TopLabelPattern2").gameObject.SetActive(false);
        else
            topLabel.transform.Find("TopLabelPattern1").gameObject.SetActive(false);

        // The character is loaded eagerly only within two worlds of the current one; for example,
        // with current world 5, worlds 3 to 7 load it here.
        if (index >= MainMenuController.CurrentWorldIndex - 2 &&
            index <= MainMenuController.CurrentWorldIndex + 2)
        {
            LoadCharacter();
        }

        if (DeviceUtils.IsIPhoneX())
        {
            Vector3 characterPosition = character.transform.localPosition;
            characterPosition.y += 355;
            character.transform.localPosition = characterPosition;
        }
    }

    protected virtual void Configure(AssetBundle assetBundle)
    {
        Color binColor;
        // Any world past the length of binColors falls back to unknownGuyColor.
        if (index - 1 >= binColors.Length)
        {
            ColorUtility.TryParseHtmlString(unknownGuyColor, out binColor);
        }
        else
        {
            ColorUtility.TryParseHtmlString(binColors[index - 1], out binColor);
        }

        SetAspect(assetBundle, binColor);
        GameObject weeksContent = transform.Find("Weeks").Find("WeeksContent").gameObject;

        int totalNumberOfWeeks = SubscriptionManager.GetInstance().GetNumberOfEligibleWeeks();
        // This world's week count comes from whole and partial blocks. With 10 eligible weeks and
        // WEEKS_IN_WORLD of 4, worlds 1 and 2 show 4 weeks, world 3 shows 2, and later worlds show
        // 0.
        int weeksPerBookbin = totalNumberOfWeeks / SubscriptionManager.WEEKS_IN_WORLD;
        int lastWeeksPerBookbin = totalNumberOfWeeks % SubscriptionManager.WEEKS_IN_WORLD;

        int displayedWeeks = 0; 
        if (index <= weeksPerBookbin)
        {
            displayedWeeks = SubscriptionManager.WEEKS_IN_WORLD;
        }
        else if (index == weeksPerBookbin + 1)
        {
            displayedWeeks = lastWeeksPerBookbin;
        }
        
        if (StarSystemHelper.IsRacerUnlocked(index))
        {
            Sprite thumbnail = assetBundle.LoadAsset<Sprite>("thumbnail");
            // The racer section exists only when the racer is unlocked, and
            // UnlockRacerWithAnimation needs it.
            racerSection = RacerSection.Create(racerSectionPrefab, thumbnail, index, binColor, (index - 1) % 2);
            racerSection.transform.SetParent(weeksContent.transform);
            racerSection.transform.localScale = Vector3.one;
        }

        for (int i = 0; i < displayedWeeks; i++)
        {
            // Week numbers run on across worlds: with WEEKS_IN_WORLD of 4, the first week of world
            // 3 is 1 + 2 × 4 = 9.
            int weekIndex = i + 1 + (index - 1) * SubscriptionManager.WEEKS_IN_WORLD;
            Week week = Week.Create(weekPrefab, weekIndex, (index - 1) % 2, binColor, this);
            week.transform.SetParent(weeksContent.transform);
            week.transform.localScale = Vector3.one;
            if (i == 0)
                week.separatorLine.SetActive(false);
        }

        // The countdown appears after a partial list of weeks, including an empty one, but only
        // for subscribers.
        if (UserManager.GetInstance().IsSubscriber() && displayedWeeks < SubscriptionManager.WEEKS_IN_WORLD)
        {
            WeekCountdown weekCountdown = WeekCountdown.Create(countdownPrefab, (index - 1) % 2, binColor);
            weekCountdown.transform.SetParent(weeksContent.transform);
            weekCountdown.transform.localScale = Vector3.one;
        }

        if (UserManager.GetInstance().IsDecideLaterOrExpired())
        {
            FakeWeekWithSubscribeButton fakeWeek = FakeWeekWithSubscribeButton.Create(fakeWeekPrefab, (index - 1) % 2, binColor);
            fakeWeek.transform.SetParent(weeksContent.transform);
            fakeWeek.transform.localScale = Vector3.one;
            fakeWeek.GetComponent<Image>().color = binColor;
        }

        if (FeaturesAbTestUtils.IsStatsEnabled())
        {
            worldStats = GameObject.Instantiate(worldStatsPrefab);
            worldStats.transform.localPosition = Vector3.zero;
            worldStats.transform.SetParent(weeksContent.transform);
            worldStats.transform.localScale = Vector3.one;
            worldStats.GetComponent<Image>().color = binColor;
            UpdateWorldStats();
        }

        GameObject weeksContainerBottom = GameObject.Instantiate(weeksContainerBottomPrefab, weeksContent.transform);
        weeksContainerBottom.GetComponent<Image>().color = binColor;

        // Forces the layout to rebuild now, so the content size is correct in the same frame as
        // the children added above.
        LayoutRebuilder.ForceRebuildLayoutImmediate(weeksContent.GetComponent<RectTransform>());

        isDownloaded = true;
    }

    protected IEnumerator LoadAndConfigureAsync()
    {
		// This path always reads from the documents folder with version 0, whatever the world
		// index.
		string path = "file://" + DownloadUtils.GetWorldPathInDocuments (index);
		WWW www = WWW.LoadFromCacheOrDownload(path, 0);
		yield return www;
		// On error the world asks DownloadManager for the bundle, and that download's outcome
		// arrives through OnDownloadCompleted or OnDownloadFailed.
		if (!string.IsNullOrEmpty (www.error)) {
            message.text = "Downloading";
            StartCoroutine(DownloadManager.GetInstance().DownloadWorld(this));
			yield break;
		}
		character.SetActive (true);
		Configure (www.assetBundle);
		// Configure's assets stay; the bundle is released so that a refresh can load it again.
		www.assetBundle.Unload(false);
		www.Dispose();
    }

    protected void LoadAndConfigure(int index)
    {
		string path = string.Empty;
		WWW www;
		// Worlds up to WORLDS_WHEN_YOU_START come from StreamingAssets with a cache hash; later
		// worlds come from the documents folder.
		if (index > SubscriptionManager.WORLDS_WHEN_YOU_START)
		{
			path = "file://" + DownloadUtils.GetWorldPathInDocuments (index);
			www = WWW.LoadFromCacheOrDownload (path, 0);
		}
		else
		{
			path = DownloadUtils.GetWorldPathInStreamingAssets (index);
			www = WWW.LoadFromCacheOrDownload (path, CacheUtils.GetHashForAssetBundle("world" + index + ".assetbundle"));
		}
        // Spins on the main thread until the request finishes, so Start doesn't return until the
        // bundle is read or has failed.
        while (!www.isDone)
        {

        }
		if (!string.IsNullOrEmpty(www.error)) {
            message.text = "Downloading";
            StartCoroutine(DownloadManager.GetInstance().DownloadWorld(this));
			return ;
		}
        character.SetActive(true);

        Configure( www.assetBundle );
        // Unloading with false releases the bundle but keeps the assets that Configure already
        // placed.
        www.assetBundle.Unload(false);
        www.Dispose();
    }

    public void LevelUpAnimation()
    {
        StarCounter.GetInstance().ShowWithAnimation();
        Character characterComponent = this.character.GetComponent<Character>();

        // Timeline from the start: the three effects play at 0.5, 0.7 and 0.9 seconds, each with a
        // sound. The happy animation plays at 1.4 seconds, the balloon at 2.4 seconds, and the
        // layer is activated at 3.4 seconds.
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.5f).AppendCallback(() =>
        {
            levelUpParticleEffect1.Play();
            SoundManager.GetInstance().Play("Tap Success", false);
        }).AppendInterval(0.2f).AppendCallback(() =>
        {

            levelUpParticleEffect2.Play();
            SoundManager.GetInstance().Play("Tap Success", false);
        }).AppendInterval(0.2f).AppendCallback(() =>
        {

            levelUpParticleEffect3.Play();
            SoundManager.GetInstance().Play("Tap Success", false);
        }).AppendInterval(0.5f).AppendCallback(() =>
        {
            characterComponent.PlayHappyAnimation();
        }).AppendInterval(1f).AppendCallback(() =>
        {
            characterComponent.ShowBalloonWithMessage(CharacterMessagesManager.GetInstance().GetLevelUpMessage());
        }).AppendInterval(1f).AppendCallback(() =>
		{
           MainMenuView.GetInstance().ActivateLayer();
		});
    }

    public bool UnlockRacerWithAnimation()
    {
        // Runs only if Configure created a racer section and the unlock flag is still set. The
        // flag is cleared at once, so the animation plays a single time, and the return value
        // tells the caller whether it played.
        if (racerSection && StarSystemHelper.GetRacerUnlockFlag(index))
        {
            Character characterComponent = this.character.GetComponent<Character>();
            racerSection.ShowWithAnimation();
            StarSystemHelper.SetRacerUnlockFlag(false, index);

            Sequence sequence = DOTween.Sequence();
            sequence.AppendCallback(() =>
            {
                characterComponent.PlaySurpriseAnimation();
            }).AppendInterval(1f).AppendCallback(() =>
            {
                // The balloon shows while the first-time flag is unset or true, and that flag is
                // keyed by the current world index rather than this world's index.
                if(CustomPlayerPrefs.GetBool("is_first_time_we_play_racer" + MainMenuController.CurrentWorldIndex, true))
                {
                    characterComponent.ShowBalloonWithMessage(CharacterMessagesManager.GetInstance().GetRacerUnlockMessage());
                }
            }).AppendInterval(1f).AppendCallback(() =>
            {
               MainMenuView.GetInstance().ActivateLayer();
            });
            return true;
        }
        return false;
    }

    public void UpdateButtonCallback()
    {
        // This world is passed as the ParentGateDelegate, so passing the gate calls
        // OnParentGateSuccess, which opens the store page.
        ParentGateManager.GetInstance().Open(this);
    }

    public void OnParentGateSuccess()
    {
        Application.OpenURL(EndPoints.GetStoreUrl());
    }

    public bool HasDownloadableWeeks()
    {
        // Looks only at active Week children; no weeks at all gives false.
        Week[] weeks = weeksContent.GetComponentsInChildren<Week>();
        foreach (Week week in weeks)
        {
            if (!week.isDownloaded)
            {
                return true;
            }
        }
        return false;
    }

    public void HideDownloadableWeekMessage() {
        // The balloon is hidden only for the world now in view, and only once every week is
        // downloaded.
        if (MainMenuController.CurrentWorldIndex == index && !HasDownloadableWeeks()) {
            character.GetComponent<Character>().HideBalloonWithAnimation();
        }
    }

    public void SetObjectsCount(int exerciseHash, int objectsCount, int objsFound)
    {
        // A later report for the same exercise hash is ignored, so the first counts stick.
        if(!statsObjectsPerExercise.ContainsKey(exerciseHash))
        {
            statsObjectsPerExercise[exerciseHash] = new WorldStats.FoundObjDefinition(objectsCount, objsFound);
        }
    }

    public void UpdateWorldStats()
    {
        // worldStats exists only when stats are enabled, so this check also keeps it from being
        // used while null.
        if (FeaturesAbTestUtils.IsStatsEnabled())
        {
            worldStats.GetComponent<WorldStats>().LoadValues(index, statsObjectsPerExercise);
        }
    }
    /// <summary>
    /// Returns the fixed name "update_button" for every world.
    /// </summary>
    public string GetReadableName () {
        return "update_button";
    }

}
