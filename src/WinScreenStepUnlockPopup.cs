/*
 * Win screen step for an unlock popup. The constructor caches the light rays, title and subtitle,
 * localizes both texts and records the start position. TurnOn slides the popup to
 * popupMoveTargetX, bounces it to 110% scale, pops in the rays and texts, holds, slides it to the
 * mirrored x and ends the step.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WinScreenStepUnlockPopup : WinScreenStep
{
	GameObject popup;
	Image lightRays;
	Transform title, subtitle;

	Vector3 origPos;

	public WinScreenStepUnlockPopup(GameObject popup) : base()
	{
		this.popup = popup;
		lightRays = popup.transform.Find("LightRays").GetComponent<Image>();
		origPos = popup.transform.localPosition;

		title = popup.transform.Find("Title");
		subtitle  = popup.transform.Find("Subtitle");

		// Language
		title.GetComponent<Text>().text =  LocalizationHelper.GetLocalizedString(title.GetComponent<Text>().text);
		subtitle.GetComponent<Text>().text =  LocalizationHelper.GetLocalizedString(subtitle.GetComponent<Text>().text);
	}
	
	public override void TurnOn()
	{
		// Mirrors the start x, so a popup that starts at x -800 leaves toward x 800.
		Vector3 offScreenPos = new Vector3(-origPos.x, origPos.y, origPos.z);
		Vector3 origScale = popup.transform.localScale;
		
		// The rays keep spinning until the final callback kills this looping sequence, so they
		// stop only when the step finishes.
		Sequence spinningRays = DOTween.Sequence()
			.Append(lightRays.transform.DOLocalRotate(new Vector3(0f, 0f, -90f), 1f).SetEase(Ease.Linear))
			.SetLoops(-1);

		DOTween.Sequence()
			.Append(popup.transform.DOLocalMove(new Vector3(WinScreenManager.GetInstance().popupMoveTargetX, origPos.y, 0f), 0.5f))
			.Append(popup.transform.DOScale(origScale * 1.1f, 0.4f).SetEase(Ease.OutBounce))
			.AppendInterval(0.1f)
			.Append(lightRays.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBounce))
			.Join(title.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBounce))
			.Join(subtitle.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBounce))
			.Append(popup.transform.DOScale(origScale, 1f))
			.AppendInterval(1f)
			.Append(popup.transform.DOLocalMove(offScreenPos, 0.5f))
			.AppendInterval(0.5f)
			.AppendCallback(() => { spinningRays.Kill(false); TurnOff(); });
	}
}
