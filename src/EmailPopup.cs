/*
 * Shows a modal email form and checks the user's submission. Open stores the delegate and reveals
 * the panel by scaling it up. SubmitEmail first requires the terms toggle, then a valid address,
 * and only then, once a connection is available, registers the email, sets the stored flag and
 * calls the delegate. Both valid and invalid results are tracked with analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GalraNix;

public class EmailPopup : MonoBehaviour {
	public Text emailText;
	public Toggle termsOfServiceToggle;
	public GameObject mainPanel;

	private EmailPopupDelegate theDelegate;
	/// <summary>
	/// Set in Start, so GetInstance returns null until this popup's Start has run.
	/// </summary>
	private static EmailPopup sharedInstance;

	public static EmailPopup GetInstance() {
		return EmailPopup.sharedInstance;
	}

	// Use this for initialization
	void Start () {
		sharedInstance = this;
		// The panel starts hidden; visibility is switched by scale, not by activating the object.
		Close();	
	}

	public virtual void Open(EmailPopupDelegate theDelegate) {
		this.theDelegate = theDelegate;
		mainPanel.transform.localScale = Vector3.one;
	}

	public void Close() {
		mainPanel.transform.localScale = Vector3.zero;
	}

	public void SubmitEmail() {
		SoundManager.GetInstance().Play("Nav Buttons", false);
		string email = emailText.text;

		HighlightsEmail emailManager = HighlightsEmail.GetInstance();
		// A missing terms acceptance shows its alert without tracking anything. Only an invalid
		// address is tracked as a failed submit.
		if(!termsOfServiceToggle.isOn) {
			AlertDialog.CreateLocalizedDialog("acceptTermsMessage");
		} else if (emailManager.IsEmailValid(email) == false) {
			TrackEmailSubmit(false);
			AlertDialog.CreateLocalizedDialog("world0EmailError");
		} else {
			Action action = () => {
				TrackEmailSubmit(true);
				emailManager.RegisterEmail(email);
				EmailAndSeasonalWorld.SetEMailGiven(true);
				// Deactivates the whole popup object rather than calling Close, and the delegate
				// set by the last Open is then notified.
				gameObject.SetActive(false);
				theDelegate.OnEmailCollected();
			};

			ConnectionUtils.PerformWithConnection(action);
		}
	}

	protected virtual void TrackEmailSubmit(bool result) {
		mixpanel.Value pairs = new mixpanel.Value();
		pairs["result"] = result ? "valid" : "invalid";
		List<HighlightsAnalytics.AnalyticsServices> allowedServices = new List<HighlightsAnalytics.AnalyticsServices>();
		allowedServices.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("email_received", pairs, allowedServices);
	}
}
