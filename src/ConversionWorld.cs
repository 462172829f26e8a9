/*
 * Runs a subscription offer screen. Awake fills in the text templates and hides the iOS price item
 * and the restore button. The button callbacks then start the subscribe or restore flows, which
 * finish through the delegate callbacks. Subscribing goes through a connection check, then the
 * parent gate, then Subscribe, then a receipt check. Restoring goes through Restore, then a
 * receipt check. Both flows end in OnReceiptCheckCompleted, which either loads the menu or closes
 * the overlay. Every step shares the subscribeLoadingScreen overlay that Start creates, so the
 * callbacks depend on Start having run.
 */
using UnityEngine;
using System.Collections.Generic;
using GalraNix;
using UnityEngine.UI;

public class ConversionWorld : MonoBehaviour, SubscribeDelegate, ReceiptCheckDelegate, ParentGateDelegate, RestorePurchasesDelegate, RemoteOperationDelegate
{

    /// <summary>
    /// Its text starts out as a template; Awake swaps in the localized string with the free-trial
    /// day count filled in.
    /// </summary>
    public Text title;
    public Transform priceItemIOS;
    public Transform priceItemAndroid;

    private Text message;
    /// <summary>
    /// Overlay opened before the subscribe and restore calls and closed on failure or on a
    /// non-subscriber receipt result. It is left open while the menu scene loads.
    /// </summary>
    private AsyncProcessLoadingScreen subscribeLoadingScreen;

    private SceneLoadingScreen loadingScreen;

    /// <summary>
    /// GetComponent returns null if the prefab has no ConversionWorld component.
    /// </summary>
    public static ConversionWorld Create(GameObject prefab, Transform parent)
    {
        GameObject newObj = Instantiate(prefab, parent);
        ConversionWorld conversionWorld = newObj.GetComponent<ConversionWorld>();
        return conversionWorld;
    }

    /// <summary>
    /// The price comes from the product id chosen by the A/B test. A null or empty price hides the
    /// whole item. Otherwise the price is substituted into the child "Text" template.
    /// </summary>
    protected virtual void SetPrice(Transform item)
    {
        string price = SubscriptionManager.GetInstance().GetPrice(HighlightsAbTest.GetInstance().GetProductId());
        if (string.IsNullOrEmpty(price))
        {
            item.gameObject.SetActive(false);
        }
        else
        {
            Text text = item.Find("Text").GetComponent<Text>();
            text.text = LocalizationHelper.GetLocalizedStringWithPlaceholder(text.text, price);
        }
    }

    void Awake()
    {
        title.text = LocalizationHelper.GetLocalizedStringWithPlaceholder(title.text, HighlightsAbTest.GetInstance().GetFreeTrialPeriodInDays().ToString());

        // Only non-Android platforms pick the button label by offer segment. Any segment other
        // than U, V or W keeps the prefab text.
        if (Application.platform != RuntimePlatform.Android)
        {
            var text = GameObject.Find("SubscribeButton").transform.GetChild(0).GetComponent<Text>();
            switch (HighlightsAbTest.GetInstance().offerScreenSegment)
            {
                case HighlightsAbTest.OfferScreenSegment.U:
                    text.text = LocalizationHelper.GetLocalizedString("nonSubCvrCTA2");
                    break;
                case HighlightsAbTest.OfferScreenSegment.V:
                    text.text = LocalizationHelper.GetLocalizedString("nonSubCvrCTA3");
                    break;
                case HighlightsAbTest.OfferScreenSegment.W:
                    text.text = LocalizationHelper.GetLocalizedString("nonSubCvrCTA4");
                    break;
            }
        }


        // The Android price item is the only one filled, whatever the platform.
        SetPrice(priceItemAndroid);
        priceItemIOS.gameObject.SetActive(false);
        GameObject.Find("RestorePurchaseButton").SetActive(false);
    }

    /// <summary>
    /// Both screens are created here rather than in Awake, and every callback below that touches
    /// subscribeLoadingScreen needs them.
    /// </summary>
    protected virtual void Start()
    {
        loadingScreen = SceneLoadingScreen.Create();
        subscribeLoadingScreen = AsyncProcessLoadingScreen.Create();
    }

    /// <summary>
    /// Tracking and the sound run right away. The parent gate is opened inside
    /// PerformWithConnection, and its success leads to OnParentGateSuccess.
    /// </summary>
    public void SubscribeButtonCallback()
    {
        TrackSubscribeButton();
        SoundManager.GetInstance().Play("Nav Buttons");
        ConnectionUtils.PerformWithConnection(() =>
        {
            ParentGateManager.GetInstance().Open(this);
        });
    }

    public void RestoreButtonCallback()
    {
        TrackRestoreButton();
        SoundManager.GetInstance().Play("Nav Buttons");
        ConnectionUtils.PerformWithConnection(() =>
        {
            subscribeLoadingScreen.Open();
            subscribeLoadingScreen.SetMessage("Restore Purchases");
            SubscriptionManager.GetInstance().Restore(this);
        });
    }

    /// <summary>
    /// The overlay stays open and only its message changes. This call passes false, whereas the
    /// restore path passes true.
    /// </summary>
    public void OnSubscribeCompleted()
    {
        subscribeLoadingScreen.SetMessage("Receipt Check");
        SubscriptionManager.GetInstance().ReceiptCheck(this, false);
    }

    public void OnSubscribeFailed(bool userCancel)
    {
        subscribeLoadingScreen.Close();
    }

    /// <summary>
    /// A subscriber resets the week index to 0 and leaves for the menu. Otherwise the overlay
    /// closes, and the "restoreNothing" alert appears only when the manager flags this check as
    /// following a restore.
    /// </summary>
    public void OnReceiptCheckCompleted()
    {
        if (UserManager.GetInstance().IsSubscriber())
        {
            HiddenPicturesManager.currentWeekIndex = 0;
            loadingScreen.LoadScene("Scenes/Menu");
        }
        else
        {
            subscribeLoadingScreen.Close();
            if (SubscriptionManager.GetInstance().isReceiptCheckedAfterRestore)
            {
                AlertDialog.CreateLocalizedDialog("restoreNothing");
            }
        }
    }

    public void OnRestorePurchasesCompleted()
    {
        subscribeLoadingScreen.SetMessage("Receipt Check");
        SubscriptionManager.GetInstance().ReceiptCheck(this, true);
    }

    public void OnRestorePurchasesFailed()
    {
        subscribeLoadingScreen.Close();
    }

    public void OnParentGateSuccess()
    {
        subscribeLoadingScreen.Open();
        subscribeLoadingScreen.SetMessage("Subscribing");
        // The origin is stored before Subscribe starts, so it is already set when the purchase
        // callbacks run.
        CustomPlayerPrefs.SetString(SubscriptionManager.KEY_START_FREE_TRIAL_ORIGIN, "conversion_world");
        SubscriptionManager.GetInstance().Subscribe(this, false);
    }

    public string GetReadableName()
    {
        return "cvr_world";
    }

    private void TrackSubscribeButton()
    {
        // The event is sent with empty properties and only to the AppsFlyer service.
        mixpanel.Value properties = new mixpanel.Value();
        List<HighlightsAnalytics.AnalyticsServices> servicesUsed = new List<HighlightsAnalytics.AnalyticsServices>();
        servicesUsed.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
        HighlightsAnalytics.GetInstance().TrackEventWithProperties("tap_subscribe_cvr_world", properties, servicesUsed);

    }

    private void TrackRestoreButton()
    {
        mixpanel.Value properties = new mixpanel.Value();
        // Tags the restore event with the screen it came from.
        properties["source_restore"] = "cvr_screen";
        List<HighlightsAnalytics.AnalyticsServices> servicesUsed = new List<HighlightsAnalytics.AnalyticsServices>();
        servicesUsed.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
        HighlightsAnalytics.GetInstance().TrackEventWithProperties("restore_button", properties, servicesUsed);
    }
}
