using System;
using GalraNix;

/// <summary>
/// Build switches and the secret room's debug overrides. The switches are fixed for this build;
/// the DEBUG_ overrides are kept in the preferences so they outlive a restart.
/// </summary>
public static class CustomGlobals
{
	public static class Configuration
	{
		public static readonly bool DISABLE_CRASH_REPORTING = false;
		public static readonly bool SHOW_FAKE_RECEIPT_LABEL = false;
		// Stays off: only the store decides whether the user has paid.
		public static readonly bool FORCE_FAKE_RECEIPT = false;
		public static readonly bool SHOW_FPS = false;
		public static readonly bool FORCE_RATE_US_POPUP = false;
		public static readonly bool ENABLE_AUTOMATIC_WIN_BUTTON_IN_GAME = false;
		public static readonly bool FORCE_COHORT = false;
		// Used only when FORCE_COHORT is on.
		public static readonly HighlightsAbTest.Cohorts forcedCohort = HighlightsAbTest.Cohorts.A;
		// The weekday a new week is delivered.
		public static readonly DayOfWeek DELIVERY_DAY = DayOfWeek.Wednesday;

		private const string KEY_DEBUG_RACERS_LOCKED = "DEBUG_RACERS_LOCKED";
		private const string KEY_DEBUG_SUPER_CHALLENGES_LOCKED = "DEBUG_SUPER_CHALLENGES_LOCKED";
		private const string KEY_DEBUG_SHOW_ALL_WEEKS = "DEBUG_SHOW_ALL_WEEKS";
		private const string KEY_DEBUG_USE_TEST_BUNDLES = "DEBUG_USE_TEST_BUNDLES";
		private const string KEY_DEBUG_FORCE_CURRENT_WEEK = "DEBUG_FORCE_CURRENT_WEEK";
		private const string KEY_DEBUG_FORCE_COHORT = "DEBUG_FORCE_COHORT";

		/// <summary>
		/// The setter receives the lock status (the secret room negates its "unlock" toggle) and
		/// the getter answers whether the override unlocks them (StarSystemHelper unlocks on true,
		/// the secret room shows it on the "unlock" toggle). Locked by default.
		/// </summary>
		public static bool DEBUG_GetRacersLockStatus()
		{
			return !CustomPlayerPrefs.GetBool(KEY_DEBUG_RACERS_LOCKED, true);
		}

		public static void DEBUG_SetRacersLockStatus(bool locked)
		{
			CustomPlayerPrefs.SetBool(KEY_DEBUG_RACERS_LOCKED, locked);
		}

		/// <summary>
		/// Same reading as the racers' override.
		/// </summary>
		public static bool DEBUG_GetSuperChallengesLockStatus()
		{
			return !CustomPlayerPrefs.GetBool(KEY_DEBUG_SUPER_CHALLENGES_LOCKED, true);
		}

		public static void DEBUG_SetSuperChallengesLockStatus(bool locked)
		{
			CustomPlayerPrefs.SetBool(KEY_DEBUG_SUPER_CHALLENGES_LOCKED, locked);
		}

		public static bool DEBUG_GetShowAllWeeks()
		{
			return CustomPlayerPrefs.GetBool(KEY_DEBUG_SHOW_ALL_WEEKS, false);
		}

		public static void DEBUG_SetShowAllWeeks(bool value)
		{
			CustomPlayerPrefs.SetBool(KEY_DEBUG_SHOW_ALL_WEEKS, value);
		}

		public static bool DEBUG_GetUseTestBundles()
		{
			return CustomPlayerPrefs.GetBool(KEY_DEBUG_USE_TEST_BUNDLES, false);
		}

		public static void DEBUG_SetUseTestBundles(bool value)
		{
			CustomPlayerPrefs.SetBool(KEY_DEBUG_USE_TEST_BUNDLES, value);
		}

		/// <summary>
		/// -1 means no week is forced.
		/// </summary>
		public static int DEBUG_GetForceCurrentWeek()
		{
			return CustomPlayerPrefs.GetInt(KEY_DEBUG_FORCE_CURRENT_WEEK, -1);
		}

		public static void DEBUG_SetForceCurrentWeek(int week)
		{
			CustomPlayerPrefs.SetInt(KEY_DEBUG_FORCE_CURRENT_WEEK, week);
		}

		/// <summary>
		/// NONE when nothing is forced. The secret room stores UNSET for "not forced" while the
		/// splash tests for NONE, so UNSET (and no stored value) reads as NONE.
		/// </summary>
		public static HighlightsAbTest.Cohorts DEBUG_GetForceCohort()
		{
			string stored = CustomPlayerPrefs.GetString(KEY_DEBUG_FORCE_COHORT, HighlightsAbTest.Cohorts.NONE.ToString());
			HighlightsAbTest.Cohorts cohort = (HighlightsAbTest.Cohorts)Enum.Parse(typeof(HighlightsAbTest.Cohorts), stored);
			return cohort == HighlightsAbTest.Cohorts.UNSET ? HighlightsAbTest.Cohorts.NONE : cohort;
		}

		public static void DEBUG_SetForceCohort(HighlightsAbTest.Cohorts cohort)
		{
			CustomPlayerPrefs.SetString(KEY_DEBUG_FORCE_COHORT, cohort.ToString());
		}
	}
}
