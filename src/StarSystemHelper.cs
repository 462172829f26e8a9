/*
 * Reads and writes player progress in CustomPlayerPrefs and derives levels and unlocks from it.
 * Per-game stars, best time and found objects are keyed by game index in the week and by week
 * index. The setters keep only improvements while updating running star totals. Star levels use
 * fixed thresholds of 1, 7, 30 and 60. Racer and super challenge unlocks are computed from stored
 * stars unless debug configuration forces them, and separate persisted flags record unlock states
 * by index.
 */
using UnityEngine;
using GalraNix;

public static class StarSystemHelper
{
	/*--------------------------------------------------------------------------------------------------------+*/
	/* == VARIABLES ==														                                  */
	/*--------------------------------------------------------------------------------------------------------+*/
	private const string KEY_TOTAL_NUMBER_OF_DISTINCT_STARS = "total_number_of_distinct_stars";
	/// <summary>
	/// Total stars count every award, replays included; decide-later stars count awards made while
	/// not subscribed; distinct stars count only per-game improvements.
	/// </summary>
	private const string KEY_TOTAL_NUMBER_OF_STARS = "total_number_of_stars";
	private const string KEY_DECIDE_LATER_NUMBER_OF_STARS = "decide_later_number_of_stars";
	private const string KEY_NEXT_RACER_TO_DOWNLOAD = "next_racer_to_download";

	/// <summary>
	/// Format strings whose {0} takes the week or racer index, for example flag_racer_3_unlocked.
	/// </summary>
	private const string KEY_FLAG_SUPERCHALLENGE_UNLOCKED = "flag_superchallenge_{0}_unlocked";
	private const string KEY_FLAG_RACER_UNLOCKED = "flag_racer_{0}_unlocked";

	/*--------------------------------------------------------------------------------------------------------+*/
	/* == PRIVATE METHODS ==													                              */
	/*--------------------------------------------------------------------------------------------------------+*/
	private static string GetKeyForHiddenPicturesCollectedStars(int indexInWeek, int weekIndex)
	{
		// Game 3 of week 12 gives hp3_w12_collected_stars; the best-time and found-objects keys
		// below follow the same pattern.
		return "hp" + indexInWeek + "_w" + weekIndex + "_collected_stars";
	}

	private static string GetKeyForRacerHiScore(int racerIndex)
	{
		return "racer" + racerIndex + "_hi_score";
	}

	private static string GetKeyForRacerMaxScore(int racerIndex)
	{
		return "racer" + racerIndex + "_max_score";
	}

	private static string GetKeyForRacerUnlocked(int racerIndex)
	{
		return string.Format("racer_{0}_unlocked", racerIndex);
	}
 
 	/*--------------------------------------------------------------------------------------------------------+*/
	/* == PUBLIC METHODS ==													                                  */
	/*--------------------------------------------------------------------------------------------------------+*/
	public static int GetStarsForLevel(int level)
	{
		// Stars needed to reach each level; any other level, negatives included, gets 1000000.
		switch(level)
		{
			case 0:
				return 0;
			case 1:
				return 1;
			case 2:
				return 7;
			case 3:
				return 30;
			case 4:
				return 60;
			default:
				return 1000000;
		}
	}

	public static int GetLevelFromStars(int stars)
	{
		// Inverse of GetStarsForLevel: 29 stars gives level 2, 30 gives 3, and negatives give 0.
		if(stars >= 60)
		{
			return 4;
		}
		else if(stars >= 30)
		{
			return 3;
		}
		else if(stars >= 7)
		{
			return 2;
		}
		else if(stars >= 1)
		{
			return 1;
		}
		else
		{
			return 0;
		}
	}

	public static int GetStarsToNextLevel(int stars)
	{
		// Returns the next level's threshold, not the remaining count: 10 stars returns 30, which
		// means 20 more. From 60 on it returns 1000000, the same as GetStarsForLevel(5).
		if(stars >= 60)
		{
			return 1000000;
		}
		if(stars >= 30)
		{
			return 60;
		}
		else if(stars >= 7)
		{
			return 30;
		}
		else if(stars >= 1)
		{
			return 7;
		}
		else
		{
			return 1;
		}
	}

	public static int GetCollectedStarsForHiddenPictures(int indexInWeek, int weekIndex)
	{
		return CustomPlayerPrefs.GetInt(GetKeyForHiddenPicturesCollectedStars(indexInWeek, weekIndex), 0);
	}

	public static void SetCollectedStarsForHiddenPictures(int indexInWeek, int weekIndex, int stars)
	{
		// Running totals grow by every award. For example, with 1 star stored, an award of 3 adds
		// 3 to the total and 2 to distinct stars, then stores 3. Replaying with 2 later adds 2 to
		// the total but leaves distinct stars and the stored 3 unchanged.
		if(!UserManager.GetInstance().IsSubscriber())
		{
			CustomPlayerPrefs.SetInt(KEY_DECIDE_LATER_NUMBER_OF_STARS, StarSystemHelper.GetDecideLaterNumberOfStars() + stars);
		}
		CustomPlayerPrefs.SetInt(KEY_TOTAL_NUMBER_OF_STARS, StarSystemHelper.GetTotalNumberOfStars() + stars);

		int oldCollectedStars = GetCollectedStarsForHiddenPictures(indexInWeek, weekIndex);
		if(stars > oldCollectedStars)
		{
			CustomPlayerPrefs.SetInt(KEY_TOTAL_NUMBER_OF_DISTINCT_STARS, StarSystemHelper.GetTotalNumberOfDistinctStars() + (stars - oldCollectedStars));

			CustomPlayerPrefs.SetInt(GetKeyForHiddenPicturesCollectedStars(indexInWeek, weekIndex), stars);
			CustomPlayerPrefs.Save(); //force save to prevent lost data when application is closed
		}
	}

	public static bool GetCollectedAllStarsForWeek(int weekIndex)
	{
		// Game indices are 1-based here, and every game from 1 to 6 needs at least 3 stars.
		for(int i = 1; i <= 6; i++)
		{
			if(GetCollectedStarsForHiddenPictures(i, weekIndex) < 3)
			{
				return false;
			}
		}

		return true;
	}

	public static int GetTotalNumberOfDistinctStars()
	{
		return CustomPlayerPrefs.GetInt(KEY_TOTAL_NUMBER_OF_DISTINCT_STARS, 0);
	}

	public static int GetTotalNumberOfStars()
	{
		return CustomPlayerPrefs.GetInt(KEY_TOTAL_NUMBER_OF_STARS, 0);
	}

	public static int GetDecideLaterNumberOfStars()
	{
		return CustomPlayerPrefs.GetInt(KEY_DECIDE_LATER_NUMBER_OF_STARS, 0);
	}

	public static int GetRacerHiScore(int racerIndex)
  {
		return CustomPlayerPrefs.GetInt(GetKeyForRacerHiScore(racerIndex), 0);
	}

	public static void SetRacerHiScore(int racerIndex, int score)
  {
		int oldScore = CustomPlayerPrefs.GetInt(GetKeyForRacerHiScore(racerIndex), 0);

		// Only a higher score replaces the stored one, unlike SetRacerMaxScore, which always
		// overwrites.
		if(score > oldScore)
    {
			CustomPlayerPrefs.SetInt(GetKeyForRacerHiScore(racerIndex), score);
		}
	}

	public static int GetRacerMaxScore(int racerIndex)
  {
		return CustomPlayerPrefs.GetInt(GetKeyForRacerMaxScore(racerIndex), 0);
	}

	public static void SetRacerMaxScore(int racerIndex, int score)
  {
		CustomPlayerPrefs.SetInt(GetKeyForRacerMaxScore(racerIndex), score);
	}

	private static string GetKeyForHiddenPicturesBestTime(int indexInWeek, int weekIndex)
	{
		return "hp" + indexInWeek + "_w" + weekIndex + "_best_time";
	}

	private static string GetKeyForHiddenPicturesFoundObjects(int indexInWeek, int weekIndex)
	{
		return "hp" + indexInWeek + "_w" + weekIndex + "_found_objects";
	}

	public static float GetBestTimeForHiddenPictures(int indexInWeek, int weekIndex)
	{
		return CustomPlayerPrefs.GetFloat(GetKeyForHiddenPicturesBestTime(indexInWeek, weekIndex), -1.0f);
	}

	public static void SetBestTimeForHiddenPictures(int indexInWeek, int weekIndex, float time)
	{
		float oldBestTime = GetBestTimeForHiddenPictures(indexInWeek, weekIndex);
		// -1 marks that no time is recorded, so the first finish is always stored; after that only
		// a smaller time replaces it.
		if(time < oldBestTime || oldBestTime == -1)
		{
			CustomPlayerPrefs.SetFloat(GetKeyForHiddenPicturesBestTime(indexInWeek, weekIndex), time);
			CustomPlayerPrefs.Save(); //force save to prevent lost data when application is closed
		}
	}

	public static int GetObjectsFoundForHiddenPictures(int indexInWeek, int weekIndex)
	{
		return CustomPlayerPrefs.GetInt(GetKeyForHiddenPicturesFoundObjects(indexInWeek, weekIndex), 0);
	}

	public static void SetObjectsFoundForHiddenPictures(int indexInWeek, int weekIndex, int number)
	{
		int oldNumber = GetObjectsFoundForHiddenPictures(indexInWeek, weekIndex);
		// Keeps the highest count; a lower or equal number is ignored.
		if(number > oldNumber)
		{
			CustomPlayerPrefs.SetInt(GetKeyForHiddenPicturesFoundObjects(indexInWeek, weekIndex), number);
			CustomPlayerPrefs.Save(); //force save to prevent lost data when application is closed
		}
	}

	//*** RULES TO UNLOCK RACERS ***//
	static int exercisesForIntroUnlockRacer = 2;
	/// <summary>
	/// Thresholds shared by the unlock rules below.
	/// </summary>
	static int starsRequiredToUnlockRacer = 6;
	static int weekThatUnlocksRacer = 2;

	//** Intro rule **
	private static bool CheckUnlockIntroRule(int index)
  {
		// The racer index selects a block of weeks, (index-1)*WEEKS_IN_WORLD+1 through
		// index*WEEKS_IN_WORLD. This rule needs two games in the block with any stars and returns
		// as soon as the second is found.
		int exercisesWithStars = 0;
		int endWeek = index * SubscriptionManager.WEEKS_IN_WORLD;
		for(int w = endWeek - SubscriptionManager.WEEKS_IN_WORLD + 1; w <= endWeek; w++)
    {
			for(int e = 0; e < SubscriptionManager.GAMES_IN_WEEK; e++)
      {
				if(StarSystemHelper.GetCollectedStarsForHiddenPictures(e + 1, w) > 0)
				{
					exercisesWithStars++;
					if(exercisesForIntroUnlockRacer <= exercisesWithStars)
          {
						return true;
					}
				}
			}
		}

		return false;
	}

	//** Catch-up rule 1 (6 stars in 4 weeks) **
	private static bool CheckUnlockRule1(int index)
  {
		// Sums stars across every game of the block and returns once the sum reaches 6.
		int starsInBlock = 0;
		int endWeek = index * SubscriptionManager.WEEKS_IN_WORLD;
		for(int w = endWeek - SubscriptionManager.WEEKS_IN_WORLD + 1; w <= endWeek; w++)
    {
			for(int e = 0; e < SubscriptionManager.GAMES_IN_WEEK; e++)
      {
				starsInBlock += StarSystemHelper.GetCollectedStarsForHiddenPictures(e + 1, w);
				if(starsRequiredToUnlockRacer <= starsInBlock)
        {
					return true;
				}
			}
		}

		return false;
	}

	//** Catch-up rule 2 (last exercise of any week) **
	private static bool CheckUnlockRule2(int index)
  {
		// Unlocks if game 6 of any week in the block has a star.
		int endWeek = index * SubscriptionManager.WEEKS_IN_WORLD;
		for(int w = endWeek - SubscriptionManager.WEEKS_IN_WORLD + 1; w <= endWeek; w++)
    {
			if(StarSystemHelper.GetCollectedStarsForHiddenPictures(6, w) > 0)
      {
				return true;
			}
		}

		return false;
	}

	//** Catch-up rule 3 (2nd week, any exercise) **
	private static bool CheckUnlockRule3(int index)
  {
		// Looks only at the block's second week; for index 3 that is week 2*WEEKS_IN_WORLD+2. Any
		// game with a star there unlocks.
		int previousBlocks = index - 1;
		int unlockWeek = previousBlocks * SubscriptionManager.WEEKS_IN_WORLD + weekThatUnlocksRacer;
		for(int e = 0; e < SubscriptionManager.GAMES_IN_WEEK; e++)
    {
			if(StarSystemHelper.GetCollectedStarsForHiddenPictures(e + 1, unlockWeek) > 0)
      {
				return true;
			}
		}

		return false;
	}

	//** Catch-up rule 4 (3 stars in any exercise) **
	private static bool CheckUnlockRule4(int index)
  {
		int endWeek = index * SubscriptionManager.WEEKS_IN_WORLD;
		for(int w = endWeek - SubscriptionManager.WEEKS_IN_WORLD + 1; w <= endWeek; w++)
    {
			for(int e = 0; e < SubscriptionManager.GAMES_IN_WEEK; e++)
      {
				// Needs one game in the block with exactly 3 stars.
				if(StarSystemHelper.GetCollectedStarsForHiddenPictures(e + 1, w) == 3)
        {
					return true;
				}
			}
		}

		return false;
	}

	public static bool IsRacerUnlocked(int index)
  {
		// Index 0 stays locked even with the debug override.
		if(index == 0)
    {
			return false;
		}

		if(CustomGlobals.Configuration.DEBUG_GetRacersLockStatus())
    {
			return true;
		}

		if (1 == index)
		{
			return CheckUnlockIntroRule(index);
		}
		else //normal racers
		{
			// From index 2 on, rules cycle by (index-1)%4: index 2 uses rule 2, 3 uses rule 3, 4
			// uses rule 4, 5 uses rule 1 and 6 uses rule 2 again. Mathf.Abs keeps the remainder
			// for negative indices between 0 and 3.
			switch(Mathf.Abs((index - 1) % 4))
			{
				case 0:
					return CheckUnlockRule1(index);
				case 1:
					return CheckUnlockRule2(index);
				case 2:
					return CheckUnlockRule3(index);
				case 3:
					return CheckUnlockRule4(index);
			}
		}

		return false;
	}

	public static bool IsSuperChallengeUnlocked(int week)
	{
		if(CustomGlobals.Configuration.DEBUG_GetSuperChallengesLockStatus())
		{
			return true;
		}

		// Every game from 1 to GAMES_IN_WEEK in the week needs at least one star; a single game at
		// zero keeps the challenge locked.
		for(int i = 0; i < SubscriptionManager.GAMES_IN_WEEK; i++)
		{
			if(GetCollectedStarsForHiddenPictures(i + 1, week) == 0)
			{
				return false;
			}
		}

		return true;
	}

	public static void SetSuperChallengeUnlockFlag(bool status, int weekIndex)
  {
		// These persisted flags are separate from the computed unlock checks, which never set
		// them; reads default to false.
		CustomPlayerPrefs.SetBool(string.Format(KEY_FLAG_SUPERCHALLENGE_UNLOCKED, weekIndex), status);
	}

	public static bool GetSuperChallengeUnlockFlag(int weekIndex)
  {
		return CustomPlayerPrefs.GetBool(string.Format(KEY_FLAG_SUPERCHALLENGE_UNLOCKED, weekIndex), false);
	}

	public static void SetRacerUnlockFlag(bool status, int racerIndex)
  {
		CustomPlayerPrefs.SetBool(string.Format(KEY_FLAG_RACER_UNLOCKED, racerIndex), status);
	}

	public static bool GetRacerUnlockFlag(int racerIndex)
  {
		return CustomPlayerPrefs.GetBool(string.Format(KEY_FLAG_RACER_UNLOCKED, racerIndex), false);
	}
}
