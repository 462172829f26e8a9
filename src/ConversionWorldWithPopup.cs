/*
 * Extends the offer screen with layout adjustments for tablets and the iPhone X, applied in Start
 * after the base creates its loading screens. On tablets the terms block is scaled to 90% and, if
 * needsiPadFix is set, the dialog's y is set to iPadRealY. The iPhone X check comes after the
 * tablet check, so when both apply, iPhoneXRealY is the y that remains.
 */
using UnityEngine;
using GalraNix;
using UnityEngine.UI;

public class ConversionWorldWithPopup : ConversionWorld
{
    public bool needsiPadFix = false;
    public float iPadRealY = 0;
    public bool needsiPhoneXFix = false;
    public float iPhoneXRealY = 0;
    public Transform dialogReference;
    public Transform termsAndConditionsReference;
    public string alternativeFinePrintText = string.Empty;

    protected override void Start()
    {
        base.Start();
        if (DeviceUtils.IsTablet())
        {
            termsAndConditionsReference.localScale = Vector3.one * 0.9f;
            if (needsiPadFix)
            {
                // The two-argument Vector3 constructor sets z to 0, so only x is kept from the old
                // position.
                dialogReference.localPosition = new Vector3(dialogReference.localPosition.x,
                                                        iPadRealY);
            }
        }
        if (DeviceUtils.IsIPhoneX() && needsiPhoneXFix)
        {
            dialogReference.localPosition = new Vector3(dialogReference.localPosition.x,
                                                        iPhoneXRealY);
        }
    }

    /// <summary>
    /// Follows the same steps as the base: hides the item on an empty price and otherwise fills the
    /// "Text" template.
    /// </summary>
    protected override void SetPrice(Transform item)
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
}
