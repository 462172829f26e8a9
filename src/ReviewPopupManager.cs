using UnityEngine;
using System.Collections.Generic;
using GalraNix;

/// <summary>
/// The "rate us" popup that HighlightsRateUs opens through PromptForReview. Rate marks the rating
/// as given and opens the store page; Close only hides the popup. The view comes from the
/// "Prefabs/ReviewPopup" prefab, instantiated on first use in each scene.
/// </summary>
public class ReviewPopupManager : MonoBehaviour, HighlightsRateUsDelegate
{
	public GameObject panel;

	private static ReviewPopupManager sharedInstance;

	public static ReviewPopupManager GetInstance()
	{
		if(sharedInstance == null)
		{
			GameObject popup = Instantiate(Resources.Load("Prefabs/ReviewPopup", typeof(GameObject))) as GameObject;
			sharedInstance = popup.GetComponent<ReviewPopupManager>();
		}
		return sharedInstance;
	}

	void Awake()
	{
		sharedInstance = this;
	}

	public void PromptForReview()
	{
		panel.SetActive(true);
	}

	public bool IsOpen()
	{
		return panel.activeSelf;
	}

	public void CloseButtonCallback()
	{
		panel.SetActive(false);
	}

	public void RateButtonCallback()
	{
		CustomPlayerPrefs.SetBool(HighlightsRateUs.HAS_USER_GIVEN_RATINGS_FLAG, true);
		panel.SetActive(false);
		Application.OpenURL(EndPoints.GetStoreUrl());
	}

	public void TrackPopup()
	{
		mixpanel.Value properties = new mixpanel.Value();
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.MIXPANEL);
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("review_popup", properties, services);
	}
}
