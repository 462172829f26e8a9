using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GalraNix
{
    /// <summary>
    /// Analytics facade over the tracking services. The services are not present here: what would
    /// be sent is printed (e.g. "[analytics] event splash_screen {} -> APPSFLYER"). Super and people
    /// properties are kept in memory, day timers in the preferences.
    /// </summary>
    public class HighlightsAnalytics
    {
        public enum AnalyticsServices { APPSFLYER, MIXPANEL, MOBILEPUSH }

        private const string TIMER_START_PREFIX = "ANALYTICS_TIMER_START_";
        private const string TIMER_STOP_PREFIX = "ANALYTICS_TIMER_STOP_";

        private static HighlightsAnalytics sharedInstance;

        public readonly Dictionary<string, mixpanel.Value> superProperties = new Dictionary<string, mixpanel.Value>();
        public readonly Dictionary<string, mixpanel.Value> peopleProperties = new Dictionary<string, mixpanel.Value>();
        // App group + tag -> the apps of the group registered on this device.
        private readonly Dictionary<string, List<string>> appGroups = new Dictionary<string, List<string>>();
        private string appName;

        public static HighlightsAnalytics GetInstance()
        {
            if (sharedInstance == null)
            {
                sharedInstance = new HighlightsAnalytics();
            }
            return sharedInstance;
        }

        /// <summary>
        /// The event goes only to the services listed (an empty list: to none of them).
        /// </summary>
        public void TrackEventWithProperties(string eventName, mixpanel.Value properties, List<AnalyticsServices> services)
        {
            Debug.Log("[analytics] event " + eventName + " " + properties + " -> " + (services.Count == 0 ? "none" : string.Join(", ", services)));
        }

        /// <summary>
        /// flush: send at once instead of with the next batch.
        /// </summary>
        public void RegisterSuperAndPeopleProperty(string name, mixpanel.Value value, bool flush = false)
        {
            superProperties[name] = value;
            peopleProperties[name] = value;
            Debug.Log("[analytics] super+people " + name + " = " + value + (flush ? " (flush)" : string.Empty));
        }

        public void RegisterSuperAndPeoplePropertyWithDateTime(string name, DateTime value)
        {
            RegisterSuperAndPeopleProperty(name, FormatDate(value));
        }

        public void RegisterPeopleProperty(string name, mixpanel.Value value, bool flush = false)
        {
            peopleProperties[name] = value;
            Debug.Log("[analytics] people " + name + " = " + value + (flush ? " (flush)" : string.Empty));
        }

        public void RegisterPeoplePropertyWithDateTime(string name, DateTime value)
        {
            RegisterPeopleProperty(name, FormatDate(value));
        }

        public void TrackRevenue(double revenue, mixpanel.Value properties)
        {
            Debug.Log("[analytics] revenue " + revenue.ToString(CultureInfo.InvariantCulture) + " " + properties);
        }

        /// <summary>
        /// Starts (or restarts) a day timer now.
        /// </summary>
        public void StartTimerWithKey(string key)
        {
            CustomPlayerPrefs.SetString(TIMER_START_PREFIX + key, DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture));
            CustomPlayerPrefs.SetString(TIMER_STOP_PREFIX + key, string.Empty);
        }

        /// <summary>
        /// Starts the timer only if it was never started.
        /// </summary>
        public void StartTimerWithKeyOnce(string key)
        {
            if (string.IsNullOrEmpty(CustomPlayerPrefs.GetString(TIMER_START_PREFIX + key, string.Empty)))
            {
                StartTimerWithKey(key);
            }
        }

        /// <summary>
        /// Stops a started timer now; a timer never started stays absent.
        /// </summary>
        public void StopTimerWithKey(string key)
        {
            if (!string.IsNullOrEmpty(CustomPlayerPrefs.GetString(TIMER_START_PREFIX + key, string.Empty)))
            {
                CustomPlayerPrefs.SetString(TIMER_STOP_PREFIX + key, DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Whole days from the start to the stop (or to now while running); -1 when never started.
        /// </summary>
        public int GetTimerInDaysByKey(string key)
        {
            string start = CustomPlayerPrefs.GetString(TIMER_START_PREFIX + key, string.Empty);
            if (string.IsNullOrEmpty(start))
            {
                return -1;
            }
            string stop = CustomPlayerPrefs.GetString(TIMER_STOP_PREFIX + key, string.Empty);
            long endTicks = string.IsNullOrEmpty(stop) ? DateTime.Now.Ticks : long.Parse(stop, CultureInfo.InvariantCulture);
            return (int)TimeSpan.FromTicks(endTicks - long.Parse(start, CultureInfo.InvariantCulture)).TotalDays;
        }

        /// <summary>
        /// Today's date as sent in event properties.
        /// </summary>
        public string GetFormattedDate()
        {
            return FormatDate(DateTime.Now);
        }

        private static string FormatDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Registers this app in the group shared by the maker's apps, so the others can see it.
        /// </summary>
        public void RegisterAppWithinGroups(string appGroup, string tag, string appName)
        {
            this.appName = appName;
            List<string> apps;
            if (!appGroups.TryGetValue(appGroup + "/" + tag, out apps))
            {
                apps = new List<string>();
                appGroups[appGroup + "/" + tag] = apps;
            }
            if (!apps.Contains(appName))
            {
                apps.Add(appName);
            }
        }

        /// <summary>
        /// Sends which other apps of the group are installed (only this one is on this device).
        /// </summary>
        public void TrackOtherAppsInstalledWithinGroup(string appGroup, string tag)
        {
            List<string> apps;
            appGroups.TryGetValue(appGroup + "/" + tag, out apps);
            List<string> others = apps == null ? new List<string>() : apps.FindAll(app => app != appName);
            RegisterPeopleProperty("other_apps_installed", string.Join(",", others));
        }
    }
}
