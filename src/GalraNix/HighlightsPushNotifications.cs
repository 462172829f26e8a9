/*
 * Records, once per install, that the push prompt was shown, and reports it to analytics. The
 * first instance to wake becomes shared, survives scene loads and loads its flag from PlayerPrefs.
 * PromptForPushNotifications writes the same PlayerPrefs key. Update polls that key through
 * IsPushAccepted until it reads 1, then sends a "push_accepted" event and a date property through
 * HighlightsAnalytics.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using mixpanel;

namespace GalraNix
{
    public class HighlightsPushNotifications : MonoBehaviour
    {
        [DllImport("__Internal", EntryPoint = "RegisterForNotifications")]
        private static extern void RegisterForNotifications();

        [DllImport("__Internal", EntryPoint = "OpenIOSSettings")]
        private static extern void OpenIOSSettings();

        private static HighlightsPushNotifications sharedInstance = null;
        /// <summary>
        /// Holds 0 until the accepted event has been sent and 1 afterwards. It is loaded from
        /// PlayerPrefs at startup, so a relaunch after a prompt does not send the event again.
        /// </summary>
        private int isTokenRegistered;
        //we don't know if it worked in the native plugins, so we just track if the push popup was launched
        private string TOKEN_COLLECTED_TAG = "TOKEN_COLLECTED_TAG";

        void Awake()
        {
            // if the singleton hasn't been initialized yet
            if (sharedInstance == null)
            {
                isTokenRegistered = PlayerPrefs.GetInt(TOKEN_COLLECTED_TAG, 0);
                sharedInstance = this;
                DontDestroyOnLoad(this);//keep it alive when we change scenes

            }
        }

        void Update()
        {
            if (isTokenRegistered == 0)
            {
                if (IsPushAccepted())
                {
                    isTokenRegistered = 1;
                    TrackPushAccepted();
                }
            }
        }

        /// MIDDLEWARE

        public static HighlightsPushNotifications GetInstance()
        {
            return sharedInstance;
        }

        public void PromptForPushNotifications()
        {
            HighlightsUtils.Log("prompting for push notifications");
            // Only the key is written here; the analytics event follows on the next Update in
            // which the flag still holds 0.
            PlayerPrefs.SetInt(TOKEN_COLLECTED_TAG, 1);
        }

        public void OpenSettings()
        {
            HighlightsUtils.Log("opening settings");
        }

        public bool IsPushAccepted()
        {
            return PlayerPrefs.GetInt(TOKEN_COLLECTED_TAG, 0) == 1;
        }

        public void TrackPushNotificationOpenRate(string pushData)
        {

        }

        private void TrackPushAccepted()
        {
            Value properties = new Value();
            // Sends the event with an empty property set and an empty service list.
            HighlightsAnalytics.GetInstance().TrackEventWithProperties("push_accepted", properties, new List<HighlightsAnalytics.AnalyticsServices>());
            // DateTime.Now gives local time, not UTC.
            HighlightsAnalytics.GetInstance().RegisterPeoplePropertyWithDateTime("date_push_accepted", System.DateTime.Now);
        }
    }
}
