/*
 * Drives the horizontally scrolling menu of worlds. It builds the world pages under worldsContent
 * and runs an entry animation once Init is called. Each frame it shows or hides the arrows,
 * settings button, star counter and daily challenges button, depending on how far the current
 * world's weeks content has scrolled up. The current page is the static
 * MainMenuController.CurrentWorldIndex. Page-switch and swipe-start events from
 * CustomHorizontalScrollSnap are hooked up only at the end of an entry flow. A touch blocker gates
 * input during intros. A swipe blocker, set when a swipe starts, pauses the per-frame logic until
 * ShowArrows clears it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Spine.Unity;
using Spine;

public class MainMenuView : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged, so GetInstance
    /// keeps returning that first one.
    /// </summary>
    private static MainMenuView sharedInstance;

	public GameObject worldPrefab;
	public GameObject emailWorldPrefab;
    public GameObject conversionWorldPrefab;
	/// <summary>
	/// Static so it can be set before this view exists; the entry animation consumes it once,
	/// playing the level-up animation and clearing it.
	/// </summary>
	public static bool isLevelingUp = false;
    public DailyChallengesButton dailyChallengesButton;

	[Space]
	public GameObject worldsContent;
    public GameObject webViewContainer;
    public GameObject blockTouchLayer;
	public GameObject blockSwipeLayer;
    public GameObject superChallengeFailPopup;
    public Image leftArrow;
    public Image rightArrow;

    /// <summary>
    /// Set once AddConversionWorld adds the conversion page; it takes that page out of the bob
    /// count and changes the right-arrow rule in ShowArrows.
    /// </summary>
    private bool popupCVRLoaded;
    private const float CHANCES_TO_SEE_CHARACTER_MESSAGE_ON_PAGE_SWITCHED = 0.5f;
    private const float TIME_BEFORE_BOB = 5;
    private const float ARROW_FADE_TIME = 0.2f;
    private bool isFirstTimeUserExperience;
    public bool enableCharacterTap  = false;

    private Coroutine bobCoroutine;
    private Coroutine onEnterAnimationCoroutine;
    /// <summary>
    /// Number of leading pages allowed to bob, set by OnWorldsAdded; while it is zero,
    /// BobAfterSeconds bobs nothing.
    /// </summary>
    private int worldsThatShouldBob = 0;

	private CustomHorizontalScrollSnap horizontalScrollSnap;
	private SkeletonGraphic seasonalAnimation;
	private bool seasonalAnimationTapped = false;

    public MainMenuController mainMenuController;

    public static MainMenuView GetInstance()
    {
        return sharedInstance;
    }

    public void HideWebViewContainer()
    {
        // Scaling to zero hides the container while leaving its GameObject active.
        webViewContainer.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Reopens input after an intro: removes the touch blocker, allows character taps and reruns
    /// the arrow check, which also clears the swipe blocker.
    /// </summary>
    public void ActivateLayer()
    {
        blockTouchLayer.SetActive(false);
        enableCharacterTap = true;
        ShowArrows();
    }

    public void DeactivateLayer()
    {
        blockTouchLayer.SetActive(true);
        enableCharacterTap = false;
    }

    public void ShowArrow(Image arrow)
    {
        arrow.DOFade(1, ARROW_FADE_TIME);
    }

    public void HideArrow(Image arrow, bool immediate)
    {
        // With immediate the fade lasts zero seconds, used when an arrow must already be invisible
        // before anything is drawn.
        arrow.DOFade(0, immediate ? 0 : ARROW_FADE_TIME);
    }

    void Awake()
    {
        if (sharedInstance == null)
        {
            sharedInstance = this;
        }

        // Scale is reset to one before deactivating, so OpenSuperChallengeFailPopup only has to
        // reactivate it.
        superChallengeFailPopup.transform.localScale = Vector3.one;
        superChallengeFailPopup.SetActive(false);
        // Init uses this reference, so Init has to run after Awake.
        horizontalScrollSnap = GetComponent<CustomHorizontalScrollSnap>();
    }

    public void Init()
    {
        horizontalScrollSnap.Init();
        // Jumps without animation to the stored world so the menu reopens on the last visited
        // page.
        horizontalScrollSnap.MoveTo(MainMenuController.CurrentWorldIndex, false);
        if(DeviceUtils.IsTablet())
        {
            // On tablets both arrows are raised by 400 local units.
            leftArrow.transform.localPosition += new Vector3(0f, 400f, 0f);
            rightArrow.transform.localPosition += new Vector3(0f, 400f, 0f);
        }

        // The first page has no left neighbour and the last has no right one; those arrows are
        // hidden instantly so they do not flash before the entry animation.
        if (MainMenuController.CurrentWorldIndex == 0)
        {
            HideArrow(leftArrow, true);
        }
        else if (MainMenuController.CurrentWorldIndex == mainMenuController.worlds.Length - 1)
        {
            HideArrow(rightArrow, true);
        }

        // The handle is kept so StopOnEnterAnimation can cancel the intro.
        onEnterAnimationCoroutine = StartCoroutine(OnEnterAnimation());
    }

    void Update()
    {
        // While a swipe is in progress the swipe blocker is active and nothing here runs.
        if(!blockSwipeLayer.activeSelf)
        {
            // The arrow check waits for running fades to end, so a show or hide is not restarted
            // every frame.
            if (!DOTween.IsTweening(leftArrow) && !DOTween.IsTweening(rightArrow))
            {
                // ShowArrows returns false when the weeks content has scrolled close to the
                // arrows; then both fade out and character taps are turned off.
                if (ShowArrows())
                {
                    enableCharacterTap = true;
                }
                else
                {
                    HideArrows();
                    enableCharacterTap = false;
                }
            }

            if (mainMenuController.ShouldUpdateUI())
            {
                GameObject weeksContent = mainMenuController.GetCurrentWorld().GetWeeksContent();

                // Compares world-space heights: with the settings button at y 5 and the weeks
                // content at y 1.5 the difference is 3.5, under 4, so the top bar items hide; at 4
                // or more they come back.
                float diff = SettingsAndParentPageButton.GetInstance().transform.position.y - weeksContent.transform.position.y;
                if (diff < 4.0f)
                {
                    SettingsAndParentPageButton.GetInstance().Hide();
                    StarCounter.GetInstance().HideWithAnimation();
                    dailyChallengesButton.HideWithAnimation();
                }
                else
                {
                    SettingsAndParentPageButton.GetInstance().Show();
                    StarCounter.GetInstance().ShowWithAnimation();
                    dailyChallengesButton.ShowWithAnimation();
                }

                // A page whose character is unknown has an UpdateButton child, which is scaled to
                // zero or one by the same 4-unit rule instead of being deactivated.
                if (mainMenuController.GetCurrentWorld().character.GetComponent<Character>().isUnknown)
                {
                    GameObject updateUnknownWorldButton = mainMenuController.GetCurrentWorld().transform.Find("UpdateButton").gameObject;
                    float updateUnknownWorldButtonDiff = updateUnknownWorldButton.transform.position.y - weeksContent.transform.position.y;

                    if (updateUnknownWorldButtonDiff < 4.0f)
                    {
                        updateUnknownWorldButton.transform.localScale = Vector3.zero;
                    }
                    else
                    {
                        updateUnknownWorldButton.transform.localScale = Vector3.one;
                    }
                }
            }
            else
            {
                SettingsAndParentPageButton.GetInstance().Hide();
            }
        }
    }

    /// <summary>
    /// Runs when a swipe starts; the swipe blocker halts Update's logic until ShowArrows runs
    /// again.
    /// </summary>
    public void HideArrowsAndBlockSwipe()
    {
        blockSwipeLayer.SetActive(true);
        enableCharacterTap = false;
        HideArrows();
    }

    public void HideArrows()
    {
        // Running fades are killed first so a fade-in still in progress cannot override the
        // fade-out.
        DOTween.Kill(leftArrow);
        DOTween.Kill(rightArrow);
        HideArrow(leftArrow, false);
        HideArrow(rightArrow, false);
    }

    /// <summary>
    /// Returns whether the arrows may be shown. The height check applies only when the index is
    /// inside the world array; an out-of-range index skips it and shows them. Either way the swipe
    /// blocker is cleared and character taps are enabled.
    /// </summary>
    public bool ShowArrows()
    {
        bool activeArrows = true;
        if (MainMenuController.CurrentWorldIndex < mainMenuController.worlds.Length)
        {
            GameObject weeksContent = mainMenuController.GetCurrentWorld().GetWeeksContent();
            float diffPosY = leftArrow.transform.position.y - weeksContent.transform.position.y;
            if (diffPosY < 4.0f)
            {
                activeArrows = false;
            }
        }

        if (activeArrows)
        {
            DOTween.Kill(leftArrow);
            DOTween.Kill(rightArrow);
            if (MainMenuController.CurrentWorldIndex > 0)
            {
                ShowArrow(leftArrow);
            }
            else
            {
                HideArrow(leftArrow, true);
            }

            // The right arrow shows on the first page, on any page before the last, or on the last
            // page when the user chose decide-later or has expired and no conversion page was
            // added; otherwise it is hidden instantly.
            if (MainMenuController.CurrentWorldIndex == 0 || 
                MainMenuController.CurrentWorldIndex < mainMenuController.worlds.Length - 1 || 
                (UserManager.GetInstance().IsDecideLaterOrExpired() && !popupCVRLoaded && MainMenuController.CurrentWorldIndex <= mainMenuController.worlds.Length - 1))
            {
                ShowArrow(rightArrow);
            }
            else
            {
                HideArrow(rightArrow, true);
            }

            blockSwipeLayer.SetActive(false);
            enableCharacterTap = true;
            return true;
        }

        blockSwipeLayer.SetActive(false);
        enableCharacterTap = true;
        return false;
    }

    /// <summary>
    /// Blocks input and hides the arrows, then runs one flow: a deep-link decide-later jump to page
    /// 2, the bonus-content scroll, a first-time scroll back from page 3, or a half-second pause.
    /// Afterwards the current world gets a racer unlock, a level-up or a character message, and the
    /// bob timer and scroll events are set up.
    /// </summary>
    IEnumerator OnEnterAnimation()
    {
        DeactivateLayer();
        HideArrow(leftArrow, true);
        HideArrow(rightArrow, true);
        mainMenuController.SetIsFirstTimeUserExperienceFlag(false);

        if (mainMenuController.IsDecideLaterFromUniversalLinkFlow())
        {
            horizontalScrollSnap.MoveTo(2, false);
            MainMenuController.CurrentWorldIndex = 2;
            mainMenuController.TrackConversionScreen("deep_linking");
        }
        else if (mainMenuController.IsBonusContentAnimationFlow())
        {
            // The bonus flow stops here because OnEnterScrollToOfferSecondPart does the bob and
            // event setup itself; continuing would subscribe the same handlers a second time.
            yield return OnEnterScrollToOffer();
            yield break;
        }
        else if (mainMenuController.IsFirstTimeUserExperienceAnimationFlow())
        {
            yield return OnEnterScrollToFirstWorld();
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(ARROW_FADE_TIME);

        if (MainMenuController.CurrentWorldIndex < mainMenuController.worlds.Length)
        {
            // When a racer unlock animation plays, or in the level-up branch, ActivateLayer is not
            // called here, so the touch blocker stays on.
            if (UnlockRacerWithAnimation(mainMenuController.GetCurrentWorld()))
            {
            }
            else if (isLevelingUp)
            {
                mainMenuController.GetCurrentWorld().LevelUpAnimation();
                isLevelingUp = false;
            }
            else
            {
                // A message is triggered only if an arrow is more than half visible, meaning the
                // weeks content has not pushed the arrows away.
                if(leftArrow.color.a > 0.5f || rightArrow.color.a > 0.5f)
                {
                    TriggerCharacterMessage(mainMenuController.GetCurrentWorld());
                }

                ActivateLayer();
            }
        }

        bobCoroutine = StartCoroutine(BobAfterSeconds());
    	
        // Subscribed only after the intro, so swipes made during it neither reach the controller
        // nor hide arrows; OnDestroy removes both handlers.
        CustomHorizontalScrollSnap.OnEndPageSwitched += mainMenuController.OnWorldSwitched;
        CustomHorizontalScrollSnap.OnStartSwipe += HideArrowsAndBlockSwipe;
    }

    /// <summary>
    /// Records the x position of page 0, jumps to page 2 for subscribers or page 1 otherwise, then
    /// tweens the content back to page 0 over two seconds.
    /// </summary>
    private IEnumerator OnEnterScrollToOffer()
    {
        MainMenuController.CurrentWorldIndex = 0;
        horizontalScrollSnap.MoveTo(0, false);
        float endPosition = worldsContent.transform.localPosition.x;

        // move to the appropriate world
        if(UserManager.GetInstance().IsSubscriber())
        {
            horizontalScrollSnap.MoveTo(2, false);
        }
        else
        {
            horizontalScrollSnap.MoveTo(1, false);
        }

        yield return new WaitForSeconds(ARROW_FADE_TIME);

        worldsContent.transform.DOLocalMoveX(endPosition, 2);

        yield return new WaitForSeconds(2);

        // Play different animation depending on seasonality
        if(mainMenuController.IsBonusContentAnimationRevealFlow() && SeasonalImage.TryToLoadAssetBundle())
        {
            // The Spine skeleton from the seasonal bundle is parented to page 0, starts 1000 units
            // up and drops to the origin in one second.
            seasonalAnimation = Instantiate(SeasonalImage.assetBundle.LoadAsset<GameObject>("SeasonalAnimation"), mainMenuController.GetWorldAtIndex(0).transform).GetComponent<SkeletonGraphic>();
            seasonalAnimation.Initialize(false);
            seasonalAnimation.transform.position = new Vector3(0f, 1000f, 0f);

            seasonalAnimation.material.shader = Shader.Find("Spine/Outline");
            seasonalAnimation.GetComponentInChildren<Button>().onClick.AddListener(OnSeasonalAnimationTapEvent);

            seasonalAnimation.transform.DOMove(Vector3.zero, 1);
            // Shake is queued three times back to back. The wait below is the first entry's
            // duration times three, after which the tap is simulated unless the user has tapped
            // already.
            seasonalAnimation.AnimationState.SetAnimation(0, "shake", false);
            seasonalAnimation.AnimationState.AddAnimation(0, "shake", false, 0);
            seasonalAnimation.AnimationState.AddAnimation(0, "shake", false, 0);
            
            yield return new WaitForSeconds(seasonalAnimation.AnimationState.GetCurrent(0).animation.Duration * 3);

            OnSeasonalAnimationTapEvent();
        }
        else
        {
            OnEnterScrollToOfferSecondPart();
        }
    }

    /// <summary>
    /// Runs on a button tap or after the timeout; the flag makes any second call return, so the
    /// sound, handler and second part happen only once.
    /// </summary>
    void OnSeasonalAnimationTapEvent()
    {
        if (seasonalAnimationTapped) return;
        seasonalAnimationTapped = true;
        SoundManager.GetInstance().Play("Puzzle Race Reveal");

		seasonalAnimation.AnimationState.SetAnimation(0, "tap", false);
		// This Complete handler hides the skeleton only after the "tap" animation, not after a shake.
		seasonalAnimation.AnimationState.Complete += delegate (TrackEntry trackEntry)
		{
            if(trackEntry.animation.name == "tap")
            {
                seasonalAnimation.gameObject.SetActive(false);
            }
		};

		// The second part runs two seconds after the tap, independent of when the tap animation
		// completes.
		Sequence seq = DOTween.Sequence();
        seq.AppendInterval(2f);
        seq.AppendCallback(delegate
        {
            OnEnterScrollToOfferSecondPart();
        });
    }

	/// <summary>
	/// Ends the bonus flow: shows the bonus message on page 0's character, reopens input, and
	/// starts the bob timer and scroll events as the normal entry path does.
	/// </summary>
	void OnEnterScrollToOfferSecondPart()
	{
		TriggerNewBonusPuzzleCharacterMessage();
		ActivateLayer();
		bobCoroutine = StartCoroutine(BobAfterSeconds());
		CustomHorizontalScrollSnap.OnEndPageSwitched += mainMenuController.OnWorldSwitched;
		CustomHorizontalScrollSnap.OnStartSwipe += HideArrowsAndBlockSwipe;
	}

	/// <summary>
	/// Records the current position, jumps to page 3, then tweens back to the recorded position
	/// over two seconds.
	/// </summary>
	private IEnumerator OnEnterScrollToFirstWorld()
	{
        float endPosition = worldsContent.transform.localPosition.x;

        horizontalScrollSnap.MoveTo(3, false);
           
        yield return new WaitForSeconds(ARROW_FADE_TIME);

        // Scroll to world 1
        worldsContent.transform.DOLocalMoveX(endPosition, 2);

        yield return new WaitForSeconds(2);
	}

    public void StopOnEnterAnimation()
    {
        // Relies on Init having started the coroutine.
        StopCoroutine(onEnterAnimationCoroutine);
    }

    IEnumerator BobAfterSeconds()
    {
        // Waits five seconds, then bobs the current world only if the controller allows it and the
        // index is below worldsThatShouldBob, so a conversion page left out of that count never
        // bobs.
        yield return new WaitForSeconds(TIME_BEFORE_BOB);

        if (mainMenuController.ShouldBob && (MainMenuController.CurrentWorldIndex < worldsThatShouldBob))
            mainMenuController.GetCurrentWorld().Bob();
    }

    /// <summary>
    /// Stops the bob on the world just left and restarts the five-second wait for the new page.
    /// </summary>
    public void ResetBob(int previousWorldIndex)
    {
        mainMenuController.GetWorldAtIndex(previousWorldIndex).StopBob();
        StopCoroutine(bobCoroutine);
        bobCoroutine = StartCoroutine(BobAfterSeconds());
    }

    public void StopBobAnimation()
    {
        StopCoroutine(bobCoroutine);
    }

    void OnDestroy()
    {
        Input.multiTouchEnabled = true;

        CustomHorizontalScrollSnap.OnEndPageSwitched -= mainMenuController.OnWorldSwitched;
        CustomHorizontalScrollSnap.OnStartSwipe -= HideArrowsAndBlockSwipe;
    }

    public void AddEmailWorld(int eligibleWorlds)
    {
        // The email page is created with index 0, while AddWorlds numbers its pages from 1.
        EmailAndSeasonalWorld worldView = EmailAndSeasonalWorld.Create(emailWorldPrefab, 0, eligibleWorlds);
        worldView.transform.SetParent(worldsContent.transform);
        worldView.transform.localScale = Vector3.one;
    }

    public void AddWorlds(int eligibleWorlds)
    {
        for (int worldIndex = 0; worldIndex < eligibleWorlds; ++worldIndex)
        {
            // Worlds are numbered from 1; eligibleWorlds 3 gives pages 1, 2 and 3.
            World worldView = World.Create(worldPrefab, worldIndex + 1, eligibleWorlds);
            worldView.transform.SetParent(worldsContent.transform);
            worldView.transform.localScale = Vector3.one;
        }
    }

    public void AddConversionWorld()
    {
        // The conversion page is an ordinary world with index 2 of 2 whose character is disabled,
        // and the conversion overlay is created as its child.
        World worldView = World.Create(worldPrefab, 2, 2);
        worldView.transform.SetParent(worldsContent.transform);
        worldView.transform.localScale = Vector3.one;
        worldView.character.GetComponent<Character>().isDisabled = true;

        ConversionWorld cvrWorldView = ConversionWorld.Create(conversionWorldPrefab, worldView.transform);
        popupCVRLoaded = true;
        cvrWorldView.transform.localScale = Vector3.one;
    }

    public void OnWorldsAdded()
    {
        // With four worlds and a conversion page the count is 3, so indices 0 to 2 may bob.
        worldsThatShouldBob = mainMenuController.worlds.Length;
        if(popupCVRLoaded)
        {
            worldsThatShouldBob--;
        }
    }

    public bool UnlockRacerWithAnimation(World world)
    {
        return world.UnlockRacerWithAnimation();
    }

    public void ResetWeekContentPosition(int indexPage)
    {
        // para resetear la posicion del weekscontent de los demás mundos, cuando movemos el container y se queda cortado
        ScrollRect[] containerContents = ExtensionMethods.GetAllComponentsInChildren<ScrollRect>(transform);
        // Index i counts ScrollRects in hierarchy order and is compared with the page index, so
        // each page must hold one ScrollRect, in page order.
        for (int i = 0; i < (containerContents.Length); ++i)
        {
            if (i != indexPage)
            {
                containerContents[i].StopMovement();
                containerContents[i].transform.Find("WeeksContent").localPosition = Vector3.zero;
            }
        }
    }

    public void HideCharacterMessage(World world)
    {
        // Worlds that are not downloaded are left untouched.
        if(world.isDownloaded)
        {
            Character activeCharacter = world.GetComponentInChildren<Character>();
            activeCharacter.HideBalloon();
        }
    }

    public void TriggerCharacterMessage(World world)
    {
        if(world.isDownloaded)
        {
            Character activeCharacter = world.GetComponentInChildren<Character>();
            activeCharacter.TriggerGeneralMessage();
        }
    }

	private void TriggerNewBonusPuzzleCharacterMessage()
	{
		// Always uses page 0, where the seasonal animation is placed.
		Character activeCharacter = mainMenuController.GetWorldAtIndex(0).GetComponentInChildren<Character>();
		activeCharacter.TriggerBonusPuzzleMessage();
	}

    public void MoveToNextWorld()
    {
        // Arrow taps are ignored unless the arrow is almost fully visible, so a fading or hidden
        // arrow cannot change the page.
        if( rightArrow.color.a > 0.9f )
        {
            HideArrowsAndBlockSwipe();
            SoundManager.GetInstance().Play("Arrow Swipe");
            horizontalScrollSnap.NextScreen();
        }
    }

    public void MoveToPreviousWorld()
    {
        if( leftArrow.color.a > 0.9f )
        {
            HideArrowsAndBlockSwipe();
            SoundManager.GetInstance().Play("Arrow Swipe");
            horizontalScrollSnap.PreviousScreen();
        }
    }

    public void OpenSuperChallengeFailPopup() 
    { 
        superChallengeFailPopup.SetActive(true);
    }

    public void CloseSuperChallengeFailPopup()
    { 
        SoundManager.GetInstance().Play("Closing Sound");
        superChallengeFailPopup.SetActive(false); 
    }

	public void GoToWorld(int worldIndex)
	{
		horizontalScrollSnap.MoveTo(worldIndex, false);
	}

	public void SetBinPositionInWorld(World world, Vector3 position)
	{
		world.weeksContent.transform.localPosition = position;
	}

    public void SetDailyChallengesButtonState(DailyChallengesButton.State state)
    {
        dailyChallengesButton.SetState(state);
    }

    public void HideDailyChallengesButton()
    {
        dailyChallengesButton.gameObject.SetActive(false);
    }

    public void OpenDailyChallengesPopup()
    {
        SoundManager.GetInstance().Play("Nav Buttons");

        DailyChallengesPopup.Open(false);
    }
}
