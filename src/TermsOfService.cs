/*
 * Opens the terms-of-service page in the shared web view, after logging an analytics event. Start
 * finds the WebViewContainer object and hides it by scaling it to zero. TermsOfServiceCallback
 * tracks the event first, so it is recorded even when the action given to ConnectionUtils does not
 * run.
 */
using UnityEngine;
using mixpanel;
using System.Collections.Generic;
using GalraNix;

public class TermsOfService : MonoBehaviour {

	private WebViewManager webViewManager;

	void Start() {
		webViewManager = GameObject.Find("WebViewContainer").GetComponent<WebViewManager>();
		webViewManager.transform.localScale = Vector3.zero;
	}
	
	public void TermsOfServiceCallback() {
		TrackTermsOfService();
		ConnectionUtils.PerformWithConnection(() => {
			webViewManager.ActiveWebView( EndPoints.GetTermsOfServiceUrl() );
		});
	}

	private void TrackTermsOfService() {
		Value properties = new Value();
		
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
		services.Add(HighlightsAnalytics.AnalyticsServices.MIXPANEL);
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("terms_and_conditions_button", properties, services);
	}
}
