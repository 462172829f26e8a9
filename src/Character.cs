/*
 * Drives a Spine-animated character in the UI together with its speech balloon. Awake finds the
 * "Balloon" child, and InitializeSkeleton must then build the character from a prefab before any
 * balloon message or animation can run. If the prefab has no SkeletonGraphic, the trigger methods
 * do nothing. A tap picks a message from CharacterMessagesManager based on the current world and
 * shows it in the balloon with a DOTween scale. It also cycles between two tap animations, each
 * with a sound, and reports a "tap_character" analytics event.
 */
using DG.Tweening;
using mixpanel;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Character : MonoBehaviour
{
    private Image balloon;
    private Text balloonMessage;
    private SkeletonGraphic skeletonAnimation;

    /// <summary>
    /// Index of the next tap animation. PlayTapAnimation keeps it between 0 and
    /// NUMBER_OF_TAP_ANIMATIONS - 1.
    /// </summary>
    private int tapAnimationIndex;
    private const int NUMBER_OF_TAP_ANIMATIONS = 2;

    public bool IsLoaded { get; set; }

    /// <summary>
    /// Blocks only balloon messages. isDisabled blocks balloon messages and also the tap, surprise
    /// and happy animations.
    /// </summary>
    public bool isUnknown;

    [HideInInspector]
    public bool isDisabled;

    public void Unload()
    {
        // Removes only the SkeletonGraphic component found in the children, not its GameObject.
        // IsLoaded is not changed here.
        Destroy(GetComponentInChildren<SkeletonGraphic>());
    }

    private void Awake()
    {
        // Expects a direct child named "Balloon" that has an Image. A Text below it holds the
        // message.
        balloon = transform.Find("Balloon").gameObject.GetComponent<Image>();
        balloonMessage = balloon.GetComponentInChildren<Text>();
    }

    private void SetSkin()
    {
        string currentEvent = SpecialContentManager.GetInstance().GetActiveOfferName();

        // The default skin is looked up first; an event skin is tried only when the default exists
        // and an offer is active, and if "snail_" plus the offer name is not in the data, the
        // default skin stays.
        Spine.Skin skin = skeletonAnimation.SkeletonData.FindSkin("snail_default");
        if (skin != null && !string.IsNullOrEmpty(currentEvent))
        {
            skin = skeletonAnimation.SkeletonData.FindSkin("snail_" + currentEvent) ?? skin;
        }
        skeletonAnimation.Skeleton.SetSkin(skin);
        skeletonAnimation.Skeleton.SetSlotsToSetupPose();
    }

    /// <summary>
    /// Used for prefabs that have no SkeletonGraphic: the object is centered on this character at
    /// double scale.
    /// </summary>
    public void InitializeAnimation(GameObject animationObject)
    {
        animationObject.transform.SetParent(transform);
        animationObject.transform.localPosition = Vector3.zero;
        animationObject.transform.localScale = Vector3.one * 2;
    }

    public void InitializeSkeleton(GameObject prefab)
    {
        GameObject skeletonGO = Instantiate(prefab);
        skeletonAnimation = skeletonGO.GetComponent<SkeletonGraphic>();
        // When this is null, skeletonAnimation stays null, so TriggerGeneralMessage,
        // TriggerBonusPuzzleMessage and OnStarCounterClick skip their messages and animations.
        if (skeletonAnimation == null)
        {
            // Prefab is animation
            InitializeAnimation(skeletonGO);
            return;
        }

        skeletonGO.transform.SetParent(transform);
        skeletonGO.transform.localPosition = Vector3.zero;
        skeletonGO.transform.localScale = Vector3.one;

        // Set correct idle animation
        Spine.Animation idleAnimation = skeletonAnimation.SkeletonData.FindAnimation("idle");

        // Builds the Skeleton and AnimationState that SetSkin and SetAnimation use, so it has to
        // run before both.
        skeletonAnimation.Initialize(false);
        SetSkin();
        skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);

        // Moves the balloon under the skeleton. It follows only the position of the "balloon"
        // bone, so it moves with the animation without turning or scaling with it.
        balloon.transform.SetParent(skeletonAnimation.transform);
        BoneFollowerGraphic boneFollower = balloon.GetComponent<BoneFollowerGraphic>();
        boneFollower.skeletonGraphic = skeletonAnimation;
        boneFollower.SetBone("balloon");
        boneFollower.followBoneRotation = false;
        boneFollower.followLocalScale = false;

        if (DeviceUtils.IsTablet())
        {
            transform.localScale = new Vector3(.9f, .9f, .9f);
        }

        Graphic skeletonImage = skeletonGO.GetComponent<SkeletonGraphic>();
        skeletonImage.material.shader = Shader.Find("Spine/Outline");
    }

    public void ShowBalloonWithMessage(string message)
    {
        if (isUnknown || isDisabled) 
        {
            return;
        }

        balloonMessage.text = message;

        // Grows from its current scale (zero after HideBalloon) to full size over half a second.
        // While this tween runs, the trigger methods ignore new taps.
        balloon.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutElastic);
    }

    public void HideBalloon()
    {
        balloon.transform.localScale = Vector3.zero;
    }

    public void HideBalloonWithAnimation()
    {
        balloon.transform.DOScale(Vector3.zero, 0.5f);
    }

    public void OnClick()
    {
        TriggerGeneralMessage();
    }

    public void TriggerBonusPuzzleMessage()
    {
        // While any balloon tween is running, showing or hiding, this call does nothing, so
        // repeated taps don't restart the bubble.
        if (DOTween.IsTweening(balloon.transform))
        {
            return;
        }

        if (skeletonAnimation)
        {
            var message = CharacterMessagesManager.GetInstance().GetBonusPuzzleMessage();
            ShowBalloonWithMessage(message);
        }
    }

    public void TriggerGeneralMessage()
    {
        if (DOTween.IsTweening(balloon.transform))
        {
            return;
        }

        if (skeletonAnimation)
        {
            PlayTapAnimation();
            string message;
            // World 0 always gets the generic message. Other worlds get the download prompt while
            // they still have weeks to download.
            if (MainMenuController.CurrentWorldIndex > 0
                && MainMenuController.GetInstance().worlds[MainMenuController.CurrentWorldIndex].HasDownloadableWeeks())
            {
                message = CharacterMessagesManager.GetInstance().GetWeekToDownloadMessage();
            }
            else
            {
                message = CharacterMessagesManager.GetInstance().GetGenericMessage();
            }
            TrackTap(MainMenuController.CurrentWorldIndex, message);
            ShowBalloonWithMessage(message);
        }
    }

    public void OnStarCounterClick()
    {
        if (DOTween.IsTweening(balloon.transform))
        {
            return;
        }

        if (skeletonAnimation)
        {
            PlayTapAnimation();
            var message = CharacterMessagesManager.GetInstance().GetLevelInfoMessage();
            ShowBalloonWithMessage(message);
        }
    }

    public void PlayTapAnimation()
    {
        if (isDisabled)
        {
            return;
        }

        // Trace: with index 0 this plays "tap1", moves the index to 1 and plays sound
        // "characterN_2". The next call plays "tap2", wraps the index to 0 and plays
        // "characterN_1". N is the current world index.
        string tapAnimationName = "tap" + (tapAnimationIndex + 1);
        tapAnimationIndex++;
        if (tapAnimationIndex >= NUMBER_OF_TAP_ANIMATIONS)
        {
            tapAnimationIndex = 0;
        }
        SoundManager.GetInstance().Play("character" + MainMenuController.CurrentWorldIndex + "_" + (tapAnimationIndex + 1), false);
        skeletonAnimation.AnimationState.SetAnimation(0, tapAnimationName, false);
        // Queues a looping idle after the one-shot tap so the character returns to rest.
        skeletonAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
    }

    private void PlayTapSoundAfterAnimation(Spine.TrackEntry track)
    {
        SoundManager.GetInstance().Play("character" + MainMenuController.CurrentWorldIndex + "_1", false);
        // Unsubscribes itself, so the sound plays only on the first Complete event after
        // PlaySurpriseAnimation subscribes it.
        skeletonAnimation.AnimationState.Complete -= PlayTapSoundAfterAnimation;
    }

    public void PlaySurpriseAnimation()
    {
        if (!skeletonAnimation || isDisabled)
        {
            return;
        }

        SoundManager.GetInstance().Play("character" + MainMenuController.CurrentWorldIndex + "_2", false);
        skeletonAnimation.AnimationState.SetAnimation(0, "tap1", false);
        // Order of playback: sound _2 with tap1, then tap2, then looping idle. The first
        // completion plays sound _1.
        skeletonAnimation.AnimationState.Complete += PlayTapSoundAfterAnimation;
        skeletonAnimation.AnimationState.AddAnimation(0, "tap2", false, 0);
        skeletonAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
    }

    public void PlayHappyAnimation()
    {
        if (!skeletonAnimation || isDisabled)
        {
            return;
        }

        SoundManager.GetInstance().Play("character" + MainMenuController.CurrentWorldIndex + "_1", false);
        skeletonAnimation.AnimationState.SetAnimation(0, "tap2", false);
        skeletonAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
    }

    private void TrackTap(int worldIndex, string message)
    {
        // Tags the event with the world's character name, for example "character3" for world 3. It
        // is sent to both AppsFlyer and Mixpanel.
        string characterName = "character" + worldIndex.ToString();
        Value mixpanelValue = new Value();
        mixpanelValue["character"] = characterName;

        System.Collections.Generic.List<GalraNix.HighlightsAnalytics.AnalyticsServices> services = new System.Collections.Generic.List<GalraNix.HighlightsAnalytics.AnalyticsServices>
        {
            GalraNix.HighlightsAnalytics.AnalyticsServices.APPSFLYER,
            GalraNix.HighlightsAnalytics.AnalyticsServices.MIXPANEL
        };

        GalraNix.HighlightsAnalytics.GetInstance().TrackEventWithProperties("tap_character", mixpanelValue, services);
    }
}
