/*
 * Drives a slide-in menu button whose label expands to reveal settings and parents-page entries,
 * and opens those pages as additive scenes. A single lockButtons flag keeps actions from
 * overlapping. It is set while the label tweens open or closed or while a scene loads, and cleared
 * when the tween's final callback runs or the load completes. The parents page goes through
 * ParentGateManager, which receives this object as its ParentGateDelegate; OnParentGateSuccess
 * then starts the load. GetInstance returns whichever instance last ran Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using GalraNix;
using System.Collections;
using System.Collections.Generic;
using mixpanel;


public class SettingsAndParentPageButton : MonoBehaviour, ParentGateDelegate
{
	private bool lockButtons;
	private GameObject hlButtonLabel;
	private GameObject hlButtonArrow;
	private float originalPositionX;
	private float buttonPositionX;
	public bool isOpen;
	
	/// <summary>
	/// Stays null until Start runs, so GetInstance returns null before then.
	/// </summary>
	private static SettingsAndParentPageButton sharedInstance = null;
	
	public static SettingsAndParentPageButton GetInstance()
	{
		return sharedInstance;
	}
	
	void Start()
	{
		sharedInstance = this;

		hlButtonArrow = GameObject.Find("HLButtonArrow");
		hlButtonLabel = GameObject.Find("HLButtonLabel");
		
		// The label's starting x is kept as its closed position, and CloseLabel tweens back to it.
		originalPositionX = hlButtonLabel.transform.localPosition.x;
		buttonPositionX = transform.localPosition.x;
		
		// The button starts 500 units left of its layout position and stays there until Show
		// tweens it back to buttonPositionX.
		transform.localPosition = new Vector3(buttonPositionX - 500f, transform.localPosition.y, transform.localPosition.z);
	}
	
	public void Show()
	{
		transform.DOLocalMoveX(buttonPositionX, 0.5f).SetEase(Ease.OutElastic, 1.3f, 1f);
	}
		
	public void Hide()
	{
		// Hide pushes the button 650 units left, farther than the 500-unit offset it starts at.
		transform.DOLocalMoveX(buttonPositionX - 650, 0.5f);
	}
	
	public void SettingsButtonCallback()
	{
		// Tracking and the sound happen on every tap; only the scene load is skipped while locked.
		TrackSettings();
		SoundManager.GetInstance().Play("Nav Buttons");
		
		if (!lockButtons)
			StartCoroutine(LoadSettingsPage());
	}
	
	public void ParentPageButtonCallback()
	{
		TrackParentsPage();
		SoundManager.GetInstance().Play("Nav Buttons");
		
		// The lock is not checked here; the gate decides whether the parents page loads.
		ParentGateManager.GetInstance().Open (this);
	}
	
	public void SettingsAndParentPageButtonCallback()
	{
		if (!lockButtons)
		{
			if (!isOpen)
				OpenLabel();
			else
				CloseLabel();
		}
	}
	
	public void CloseButtonLayerCallback()
	{
		if (!lockButtons)
		{
			// CloseLabel does nothing unless the label is open, so a call while it is closed has
			// no effect.
			CloseLabel();
		}
	}
	
	private void OpenLabel()
	{
		SoundManager.GetInstance().Play("Nav Open");
		// isOpen flips only in the sequence's closing callback, and the lock stays set until then,
		// so taps during the tween are ignored.
		lockButtons = true;
		
		DOTween.Sequence()
			.Append(hlButtonLabel.transform.DOLocalMoveX(-1f, 0.5f).SetEase(Ease.OutElastic, 1.3f, 1f))
			.AppendCallback(() => 
			{
				isOpen = true;
				lockButtons = false;
				// The arrow turns 180 degrees around y while open; CloseLabel sets it back to 0.
				hlButtonArrow.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			});

	}
	
	public void CloseLabel()
	{
		
		if (isOpen)
		{
			SoundManager.GetInstance().Play("Nav Closed");
			lockButtons = true;
			
			DOTween.Sequence()
				.Append(hlButtonLabel.transform.DOLocalMoveX(originalPositionX, 0.5f).SetEase(Ease.OutElastic, 1.2f, 1f))
				.AppendCallback(() => 
				{
					isOpen = false;
					lockButtons = false;
					hlButtonArrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
				});
		}
	}
	
	IEnumerator LoadSettingsPage()
	{
		lockButtons = true;
		
		AsyncOperation settingsPageLoadingOperation = SceneManager.LoadSceneAsync("Scenes/Settings", LoadSceneMode.Additive);
		// Yielding the operation waits until the additive load finishes, and lockButtons stays
		// true meanwhile, so repeated taps do not start a second copy of the scene.
		yield return settingsPageLoadingOperation;
		
		lockButtons = false;
	}
	
	IEnumerator LoadParentPage()
	{
		lockButtons = true;
		
		AsyncOperation parentPageLoadingOperation = SceneManager.LoadSceneAsync("Scenes/ParentPage", LoadSceneMode.Additive);
		yield return parentPageLoadingOperation;
		
		lockButtons = false;
	}

	public void OnParentGateSuccess()
	{
		StartCoroutine(LoadParentPage());
	}

	public string GetReadableName()
	{
		// Returns the same string used as the analytics event name in TrackParentsPage.
		return "parents_page";
	}

	private void TrackParentsPage()
	{
		// The event carries an empty property set and goes to the AppsFlyer and Mixpanel services
		// only.
		Value properties = new Value();
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
		services.Add(HighlightsAnalytics.AnalyticsServices.MIXPANEL);

		HighlightsAnalytics.GetInstance().TrackEventWithProperties("parents_page", properties, services);
	}

	private void TrackSettings()
	{
		Value properties = new Value();
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
		services.Add(HighlightsAnalytics.AnalyticsServices.MIXPANEL);

		HighlightsAnalytics.GetInstance().TrackEventWithProperties("settings", properties, services);
	}
}
