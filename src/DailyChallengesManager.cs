using System;
using System.Globalization;
using UnityEngine.Events;

/// <summary>
/// One challenge a day, shown as a strip of seven days counted from the first day the challenges
/// were used. Today's state and whether it was seen are kept in the preferences. A change of date
/// is noticed on the next access and then told to the listeners.
/// </summary>
public class DailyChallengesManager
{
    private const int DAYS_IN_STRIP = 7;
    private const string DATE_FORMAT = "yyyyMMdd";
    private const string KEY_START_DATE = "daily_challenges_start_date";
    private const string KEY_STATE = "daily_challenge_{0}_state";
    private const string KEY_SEEN = "daily_challenge_{0}_seen";

    // Objects hidden in the puzzles' content (every week has them), one per day in turn.
    private static readonly string[] objectNames = { "ball", "kite", "apple", "boat", "hat", "fish", "star", "key", "bell", "cup" };

    private static DailyChallengesManager sharedInstance;

    private DateTime today;
    private Challenge[] challenges;
    private Challenge currentChallenge;
    private UnityAction onDateChanged;

    public bool ShouldShowAnimation { get; set; }

    public static DailyChallengesManager GetInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new DailyChallengesManager();
        }
        sharedInstance.CheckDate();
        return sharedInstance;
    }

    public void StartListening(UnityAction listener)
    {
        onDateChanged += listener;
    }

    public void StopListening(UnityAction listener)
    {
        onDateChanged -= listener;
    }

    /// <summary>
    /// Rebuilds the strip when the date is not the one it was built for; listeners hear of it
    /// only when an earlier strip existed.
    /// </summary>
    private void CheckDate()
    {
        if (challenges != null && DateTime.Today == today)
        {
            return;
        }

        bool dateChanged = challenges != null;
        today = DateTime.Today;

        string startText = CustomPlayerPrefs.GetString(KEY_START_DATE, "");
        DateTime start;
        if (!DateTime.TryParseExact(startText, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out start) || start > today)
        {
            start = today;
            CustomPlayerPrefs.SetString(KEY_START_DATE, start.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            CustomPlayerPrefs.Save();
        }

        int daysSinceStart = (today - start).Days;
        int todayInStrip = daysSinceStart % DAYS_IN_STRIP;
        DateTime stripStart = today.AddDays(-todayInStrip);

        challenges = new Challenge[DAYS_IN_STRIP];
        for (int day = 0; day < DAYS_IN_STRIP; day++)
        {
            DateTime date = stripStart.AddDays(day);
            Challenge challenge = new FindObjectChallenge(day, objectNames[(int)(date.Ticks / TimeSpan.TicksPerDay % objectNames.Length)]);
            Challenge.State stored = (Challenge.State)CustomPlayerPrefs.GetInt(GetKey(KEY_STATE, date), (int)Challenge.State.Entered);

            if (day < todayInStrip)
            {
                challenge.CurrentState = stored == Challenge.State.Done ? Challenge.State.Done : Challenge.State.Missed;
            }
            else if (day == todayInStrip)
            {
                challenge.CurrentState = stored;
            }
            else
            {
                challenge.CurrentState = Challenge.State.UpComing;
            }
            challenges[day] = challenge;
        }
        currentChallenge = challenges[todayInStrip];

        if (dateChanged && onDateChanged != null)
        {
            onDateChanged();
        }
    }

    private static string GetKey(string format, DateTime date)
    {
        return string.Format(format, date.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
    }

    private void SetCurrentState(Challenge.State state)
    {
        currentChallenge.CurrentState = state;
        CustomPlayerPrefs.SetInt(GetKey(KEY_STATE, today), (int)state);
        CustomPlayerPrefs.Save();
    }

    /// <summary>
    /// Name of today's icon in the challenge sprite atlas: "icon_" and the object's name.
    /// </summary>
    public string GetIconName()
    {
        return "icon_" + ((FindObjectChallenge)currentChallenge).GetObjectName();
    }

    public Challenge GetCurrentChallenge()
    {
        return currentChallenge;
    }

    public Challenge[] GetChallenges()
    {
        return challenges;
    }

    public bool IsChallengeNew()
    {
        return !CustomPlayerPrefs.GetBool(GetKey(KEY_SEEN, today), false);
    }

    public void SetChallengeAlreadySeen()
    {
        CustomPlayerPrefs.SetBool(GetKey(KEY_SEEN, today), true);
        CustomPlayerPrefs.Save();
    }

    /// <summary>
    /// Accepting today's challenge makes finds count for it.
    /// </summary>
    public void ActivateChallenge()
    {
        if (currentChallenge.CurrentState == Challenge.State.Entered)
        {
            SetCurrentState(Challenge.State.Active);
        }
    }

    /// <summary>
    /// False for a challenge of an earlier date (the strip was rebuilt since) or none.
    /// </summary>
    public bool CheckIsCurrentChallenge(Challenge challenge)
    {
        return challenge != null && challenge == currentChallenge;
    }

    /// <summary>
    /// The menu then opens the popup with the stamp animation once.
    /// </summary>
    public void SetChallengeAchieved()
    {
        SetCurrentState(Challenge.State.Done);
        ShouldShowAnimation = true;
    }
}
