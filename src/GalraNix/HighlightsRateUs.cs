namespace GalraNix
{
    /// <summary>
    /// Store-review prompting: trigger counters kept in the preferences are compared with their
    /// thresholds; the first prompt waits for racers played, later ones for puzzles solved since
    /// the last prompt.
    /// </summary>
    public class HighlightsRateUs
    {
        // Preference keys.
        public const string HAS_USER_GIVEN_RATINGS_FLAG = "RATE_US_HAS_USER_GIVEN_RATINGS";
        public const string IS_FIRST_SHOWING = "RATE_US_IS_FIRST_SHOWING";

        // Trigger counters and their thresholds.
        public const string RACERS_PLAYED_TRIGGER = "RATE_US_RACERS_PLAYED";
        public const int RACERS_PLAYED_THRESHOLD = 3;
        public const string PUZZLES_SINCE_LAST_REQUEST_TRIGGER = "RATE_US_PUZZLES_SINCE_LAST_REQUEST";
        public const int PUZZLES_SINCE_LAST_REQUEST_THRESHOLD = 10;

        private static HighlightsRateUs sharedInstance;

        public static HighlightsRateUs GetInstance()
        {
            if (sharedInstance == null)
            {
                sharedInstance = new HighlightsRateUs();
            }
            return sharedInstance;
        }

        public bool IsTriggerAboveOrEqualToThreshold(string trigger, int threshold)
        {
            return CustomPlayerPrefs.GetInt(trigger, 0) >= threshold;
        }

        public void IncrementTriggerByKey(string trigger)
        {
            CustomPlayerPrefs.SetInt(trigger, CustomPlayerPrefs.GetInt(trigger, 0) + 1);
        }

        public void ResetTriggerByKey(string trigger)
        {
            CustomPlayerPrefs.SetInt(trigger, 0);
        }

        public void PromptForReviewWithDelegate(HighlightsRateUsDelegate theDelegate)
        {
            theDelegate.PromptForReview();
        }
    }
}
