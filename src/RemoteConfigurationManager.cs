/*
 * Loads the app's configuration at startup, from a server when a connection is available and from
 * local defaults otherwise. Configure stores the delegate and chooses the path. The remote path
 * downloads the configuration and checks the app version against it. It then passes the data to
 * the A/B test, subscription and special content managers, sets isInitialized and notifies the
 * delegate. An unsupported version tracks an event and loads the ForceUpdate scene without
 * notifying the delegate, and a failed download falls back to the defaults.
 */
using GalraNix;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RemoteConfigurationManager : MonoBehaviour
{
	private static RemoteConfigurationManager sharedInstance = null;

    private RemoteConfigurationDelegate theDelegate;
	private DayOfWeek deliveryDay = CustomGlobals.Configuration.DELIVERY_DAY;

	[HideInInspector]
	public bool isInitialized;

	public static RemoteConfigurationManager GetInstance()
	{
		return sharedInstance;
	}

	public void Awake()
	{
		deliveryDay = CustomGlobals.Configuration.DELIVERY_DAY;
		// Only the first instance to wake becomes the shared one; later instances are never
		// returned by GetInstance.
		if (sharedInstance == null)
		{
			sharedInstance = this;
		}
	}

	public void Configure(RemoteConfigurationDelegate theDelegate)
	{
		this.theDelegate = theDelegate;

		ConnectionUtils.PerformWithConnection(() =>
		{
			StartCoroutine(RemoteInitialize());
		}, () =>
		{
			DefaultInitialize();
		});
	}

	public DayOfWeek GetDeliveryDay()
	{
		return deliveryDay;
	}

	private IEnumerator RemoteInitialize()
	{
		Debug.Log("remote initialize");
		WWW www = new WWW(EndPoints.GetConfigurationUrl());
		yield return www;
	
        if (string.IsNullOrEmpty(www.error))
		{
			string text = Regex.Unescape(www.text);
			if (HighlightsForceUpdate.GetInstance().IsCurrentVersionSupported(text))
            {
				HighlightsAbTest.GetInstance().InitWithRemoteData(text);

				Dictionary<string, object> dictionary = Json.Deserialize(text) as Dictionary<string, object>;
				// MiniJSON yields integers as long, so the value is unboxed as long before
				// narrowing to int; a missing "weeks" key throws here.
				long weeks = (long)dictionary["weeks"];
				SubscriptionManager.GetInstance().SetAvailableWeeksOnServer((int)weeks);
				SpecialContentManager.GetInstance().GetValidContentFromJson(dictionary);
				isInitialized = true;

				theDelegate.OnRemoteConfigurationComplete();
			}
			else
			{
				TrackForceUpdateAppear();
				SceneManager.LoadScene("ForceUpdate");
				yield break;
			}
		}
		else
		{
			DefaultInitialize();
		}
	}

	private void DefaultInitialize()
	{
		Debug.Log("default initialize");
		HighlightsAbTest.GetInstance().InitWithLocalData();

		// Unlike the remote path, subscription weeks and special content are left untouched here.
		isInitialized = true;
		
        theDelegate.OnRemoteConfigurationComplete();
	}

	private void TrackForceUpdateAppear()
	{
		mixpanel.Value properties = new mixpanel.Value();
		List<HighlightsAnalytics.AnalyticsServices> services = new List<HighlightsAnalytics.AnalyticsServices>();
		services.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("force_update_pop_up", properties, services);
	}
}
