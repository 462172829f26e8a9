/*
 * Fills one world's stats card from the saved hidden-picture results and a found-object table, and
 * forwards taps on a stat to the shared popup. Awake caches the four stat controls and the popup
 * by name. LoadValues resets and recomputes the totals, then each Set method writes its value text
 * and fill images. A tap logs an analytics event, clones the tapped control and hands the clone,
 * this card's color and a fixed comparison string to the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using mixpanel;
using DG.Tweening;

public class WorldStats : MonoBehaviour
{
    #region Types
    public enum Stats
    {
        AverageStars = 0,
        BestTime = 1,
        PuzzlesPlayed = 2,
        ObjectsFound = 3
    }

    /// <summary>
    /// Found and total object counts for one entry of the table that LoadValues sums.
    /// </summary>
    public struct FoundObjDefinition
    {
        public int max;
        public int found;

        public FoundObjDefinition(int max, int found)
        {
            this.max = max;
            this.found = found;
        }
    }
    #endregion

    #region Variables
    int worldIndex;

    Transform averageStars;
    Transform bestTime;
    Transform puzzlesPlayed;
    Transform objectsFound;
    GameObject worldStatsPopup;

    int iStarsCollected;
    /// <summary>
    /// Counts played puzzles, one per puzzle with stars, so the average is stars per played puzzle.
    /// </summary>
    int iMaxStarsCollectable;
    /// <summary>
    /// A value of -1 means no puzzle has been played yet.
    /// </summary>
    float fBestTime;
    int iPuzzlesPlayed;
    int iObjectsFound;
    int iMaxFindableObjects;
    #endregion

    #region Private Methods
    void Awake() {
        Transform stats = this.transform.Find("Stats");

        averageStars = stats.Find("AverageStars");
        bestTime = stats.Find("BestTime");
        puzzlesPlayed = stats.Find("PuzzlesPlayed");
        objectsFound = stats.Find("ObjectsFound");
        // GameObject.Find only sees active objects; if it returns null, taps still log analytics
        // but open nothing.
        worldStatsPopup = GameObject.Find("WorldStatsPopup");
    }

    // Public methods
    public void LoadValues(int worldIndex, Dictionary<int, FoundObjDefinition> foundObjDefinition)
    {
        this.worldIndex = worldIndex;
        SetTitle();
        // Must run before the loop below, because it zeroes the object counters that the loop adds
        // into.
        FetchStatsFromExercises();

        foreach(FoundObjDefinition def in foundObjDefinition.Values)
        {
            iObjectsFound += def.found;
            iMaxFindableObjects += def.max;
        }

        SetAverageStars();
        SetBestTime();
        SetPuzzlesPlayed();
        SetObjectsFound();
    }
    #endregion

    #region Helpers
    string GetFormattedTime()
    {
        TimeSpan time = TimeSpan.FromSeconds(fBestTime);
        // Minutes are total minutes, so 3725 seconds shows as 62:05 rather than wrapping at an
        // hour.
        return string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
    }

    void SetTitle()
    {
        this.transform.Find("Title").GetComponent<Text>().text = string.Format("WORLD {0} STATS", worldIndex);
    }

    void FetchStatsFromExercises()
    {
        iStarsCollected = 0;
        iMaxStarsCollectable = 0;
        fBestTime = -1f;
        iPuzzlesPlayed = 0;
        iObjectsFound = 0;
        iMaxFindableObjects = 0;

        // World N covers weeks 4N-3 through 4N, each with six hidden-picture puzzles; world 2
        // reads weeks 5 to 8.
        int lastWeekIndex = SubscriptionManager.WEEKS_IN_WORLD * worldIndex;
        for (int i = lastWeekIndex - SubscriptionManager.WEEKS_IN_WORLD + 1; i <= lastWeekIndex; ++i)
        {
            for (int j = 0; j < 6; ++j)
            {
                int starsCollected = StarSystemHelper.GetCollectedStarsForHiddenPictures(j + 1, i);
                // A puzzle with zero stars counts as not played and adds nothing, not even its
                // time.
                if (starsCollected == 0) { continue; }

                iPuzzlesPlayed++;
                iStarsCollected += starsCollected;
                iMaxStarsCollectable += 1;

                float time = StarSystemHelper.GetBestTimeForHiddenPictures(j + 1, i);
                // The -1 check lets the first played puzzle's time replace the sentinel.
                if (time < fBestTime || fBestTime == -1f)
                {
                    fBestTime = time;
                }
            }
        }
    }

    void SetValue(Transform control, string value)
    {
        control.Find("Value").GetComponent<Text>().text = value;
    }

    void SetAverageStars()
    {
        if(iMaxStarsCollectable == 0)
        {
            SetValue(averageStars, "N/A");
            for(int i = 1; i < 4; i++)
            {
                averageStars.Find("Star" + i).Find("Fill").GetComponent<Image>().fillAmount = 0;
            }
        }
        else
        {
            float value = (float) iStarsCollected / (float) iMaxStarsCollectable;
            // The N format uses the culture's default number of decimals, typically two.
            SetValue(averageStars, string.Format("{0:N}", value));
            for (int i = 1; i < 4; i++)
            {
                // Each star shows the part of the average above its index, and fillAmount is
                // clamped to 0..1. For example, an average of 2.5 fills stars 1 and 2 fully and
                // star 3 half.
                averageStars.Find("Star" + i).Find("Fill").GetComponent<Image>().fillAmount = value - (i - 1);
            }
        }
    }

    void SetBestTime()
    {
        if(fBestTime == -1f)
        {
            SetValue(bestTime, "N/A");
        }
        else
        {
            SetValue(bestTime, GetFormattedTime());
        }
    }

    void SetPuzzlesPlayed()
    {
        SetValue(puzzlesPlayed, iPuzzlesPlayed.ToString());
    }

    void SetObjectsFound()
    {
        SetValue(objectsFound, string.Format("{0}/{1}", iObjectsFound, iMaxFindableObjects));
        // With zero findable objects the bar is empty instead of dividing by zero.
        objectsFound.Find("Image").Find("Fill").GetComponent<Image>().fillAmount = (iMaxFindableObjects == 0) ? 0f : (float) iObjectsFound / (float) iMaxFindableObjects;
    }
    #endregion

    #region Callbacks
    public void AverageStarsButtonCallback()
    {
        OnComponentClicked(averageStars, Stats.AverageStars);
    }

    public void BestTimeButtonCallback()
    {
        OnComponentClicked(bestTime, Stats.BestTime);
    }

    public void PuzzlesPlayedButtonCallback()
    {
        OnComponentClicked(puzzlesPlayed, Stats.PuzzlesPlayed);
    }

    public void ObjectsFoundButtonCallback()
    {
        OnComponentClicked(objectsFound, Stats.ObjectsFound);
    }

    public void OnComponentClicked(Transform statObject, Stats statsType)
    {
        // The event is sent even when no popup exists.
        TrackStatsButton(statsType);
        if (worldStatsPopup == null) { return; }

        string worldAverage = WorldStatsWorldAverages.GetWorldAverage(worldIndex, statsType);

        // The clone goes to the popup, which reparents it and destroys it on Close, while the
        // original stays on this card.
        Transform statsCopyButton = Instantiate(statObject);
        // Disabling the copy's Button keeps it from responding to taps inside the popup.
        statsCopyButton.GetComponent<Button>().enabled = false;
        worldStatsPopup.GetComponent<WorldStatsPopup>().Open(worldIndex, statsCopyButton, gameObject.GetComponent<Image>().color, worldAverage);
    }
    #endregion

    #region Analytics
    private void TrackStatsButton(Stats statsType)
    {
        // The stat name is the only event property, and the event goes to the two listed trackers.
        Value analyticProperties = new Value();
        analyticProperties["tap_stats_type"] = statsType.ToString();
        
        List<GalraNix.HighlightsAnalytics.AnalyticsServices> trackers = new List<GalraNix.HighlightsAnalytics.AnalyticsServices>();
        trackers.Add(GalraNix.HighlightsAnalytics.AnalyticsServices.APPSFLYER);
        trackers.Add(GalraNix.HighlightsAnalytics.AnalyticsServices.MOBILEPUSH);
        GalraNix.HighlightsAnalytics.GetInstance().TrackEventWithProperties("tap_stats", analyticProperties, trackers);
    }
    #endregion
}
