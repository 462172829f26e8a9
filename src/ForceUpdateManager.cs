/*
 * Handles the force-update button: it logs an AppsFlyer-only event and opens the parent gate with
 * itself as delegate, and only after the gate succeeds does it open the store URL.
 */
using UnityEngine;
using System.Collections.Generic;

using GalraNix;

public class ForceUpdateManager : MonoBehaviour, ParentGateDelegate
{
    public void UpdateButton()
    {
        // Tracking
        TrackForceUpdateButton();

        // Open parent gate
        ParentGateManager manager = ParentGateManager.GetInstance();
        manager.Open(this);
    }

    #region ParentGateDelegate methods

    public void OnParentGateSuccess()
    {
        Application.OpenURL(EndPoints.GetStoreUrl());
    }

    public string GetReadableName()
    {
        return "force_update";
    }

    #endregion ParentGateDelegate methods

    #region Tracking

    private void TrackForceUpdateButton()
    {
        // The event carries an empty property set and goes only to the services listed here.
        mixpanel.Value properties = new mixpanel.Value();
        List<HighlightsAnalytics.AnalyticsServices> includedServices = new List<HighlightsAnalytics.AnalyticsServices>();
        includedServices.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);

        HighlightsAnalytics.GetInstance().TrackEventWithProperties("force_update_button", properties, includedServices);
    }

    #endregion Tracking
}
