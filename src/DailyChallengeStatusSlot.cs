/*
 * Shows one day's state in the daily-challenges popup. SetChallenge resets the slot to the lowered
 * label and the prefab's status sprite, then centres the status image and picks a sprite or fade
 * by state. SetAsCurrent switches to the raised label and stretches the status image to fill the
 * slot with the icon from the popup's atlas. Calling SetChallenge after SetAsCurrent undoes it.
 * Awake requires a "Popup" object with DailyChallengesPopup in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeStatusSlot : MonoBehaviour
{
	public Sprite Done;
	public Sprite Missed;
	public Sprite LabelUp;
	public Sprite LabelDown;

	Image statusImage;
	Sprite upComingStatus;
	private DailyChallengesPopup parentPopup;

	private void Awake()
	{
		statusImage = transform.Find("Status").GetComponent<Image>();
		// Caches the prefab sprite so SetChallenge can restore it when a slot is reused.
		upComingStatus = statusImage.sprite;
		parentPopup = GameObject.Find("Popup").GetComponent<DailyChallengesPopup>();
	}

	public void SetChallenge(Challenge localChallenge)
	{
		// Resets the alpha so a fade from an earlier UpComing state does not carry over.
		GetComponent<Image>().color = Color.white;
		Image img = GetComponent<Image>();
		img.sprite = LabelDown;
		img.SetNativeSize();
		statusImage.sprite = upComingStatus;

		RectTransform rectTransform = statusImage.GetComponent<RectTransform>();
		// Centred anchors with zero offsets give a point rect, so SetNativeSize below sets the
		// actual size.
		rectTransform.anchorMin = Vector2.one * 0.5f;
		rectTransform.anchorMax = Vector2.one * 0.5f;
		rectTransform.offsetMin = Vector2.zero;
		rectTransform.offsetMax = Vector2.zero;
		
		switch (localChallenge.CurrentState)
		{
		case Challenge.State.Done:
			statusImage.sprite = Done;
			break;
		case Challenge.State.Missed:
			statusImage.sprite = Missed;
			break;
		// UpComing keeps the status sprite from the prefab; only the label fades.
		case Challenge.State.UpComing:
			GetComponent<Image>().color = new Color(1,1,1,0.5f);
			break;
		default:
			break;
		}

		statusImage.SetNativeSize();
	}

	public void SetAsCurrent()
	{
		Image img = GetComponent<Image>();
		img.sprite = LabelUp;
		img.SetNativeSize();
		
		statusImage.sprite = parentPopup.iconAtlas.GetSprite(DailyChallengesManager.GetInstance().GetIconName());
		
		RectTransform rectTransform = statusImage.GetComponent<RectTransform>();
		// Anchors stretched from corner to corner with zero offsets make the status image fill its
		// parent. The colour is not reset here.
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.one;
		rectTransform.offsetMin = Vector2.zero;
		rectTransform.offsetMax = Vector2.zero;
	}
}
