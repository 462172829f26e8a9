/*
 * A placeholder week section that only offers a subscribe button. Pressing it plays a sound, sends
 * the "tap_subscribe_world1" event to the AppsFlyer service, and moves the main menu's horizontal
 * scroll snap to the next screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

using GalraNix;

public class FakeWeekWithSubscribeButton : MonoBehaviour {
	public static FakeWeekWithSubscribeButton Create(GameObject prefab, int patternIndex, Color backgroundColor) {
		GameObject instance = Instantiate(prefab);
		FakeWeekWithSubscribeButton fakeWeekSection = instance.GetComponent<FakeWeekWithSubscribeButton>();
		fakeWeekSection.Init(patternIndex, backgroundColor);
		return fakeWeekSection;
	}

	private void Init(int patternIndex, Color backgroundColor) {
	}

    public void SubscribeButtonCallback() {
        SoundManager.GetInstance().Play("Nav Buttons", false);
        TrackSubscribeButton();
        // Looks up the scroll snap on the main menu view on each press, so that view must carry
        // the component.
        MainMenuView.GetInstance().gameObject.GetComponent<UnityEngine.UI.Extensions.HorizontalScrollSnap>().NextScreen();
    }

    private void TrackSubscribeButton()
    {
        mixpanel.Value pairs = new mixpanel.Value();
        List<HighlightsAnalytics.AnalyticsServices> allowedServices = new List<HighlightsAnalytics.AnalyticsServices>();
        allowedServices.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
        HighlightsAnalytics.GetInstance().TrackEventWithProperties("tap_subscribe_world1", pairs, allowedServices);
    }
}
