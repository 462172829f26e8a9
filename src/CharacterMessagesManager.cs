/*
 * Picks the localized text that the character shows in its balloon. It is a scene singleton: Awake
 * stores the instance that GetInstance returns, so callers get null before it wakes. Message keys
 * are built from the current world index. GetGenericMessage shows a world's first message only
 * once per world, saved through CustomPlayerPrefs, and after that it picks between two messages
 * without repeating the last one shown.
 */
using UnityEngine;

public class CharacterMessagesManager : MonoBehaviour
{
    private const int NUMBER_OF_CUSTOM_MESSAGES = 2;
    private const string KEY_IS_FIRST_TIME_WE_SEE_THIS_WORLD = "is_first_time_we_see_world";

    /// <summary>
    /// Text of the last message returned by GetGenericMessage. It is used to avoid showing the same
    /// text twice in a row.
    /// </summary>
    private string lastMessage = string.Empty;

    private static CharacterMessagesManager sharedInstance;

    public static CharacterMessagesManager GetInstance()
    {
        return sharedInstance;
    }

    private void Awake()
    {
        sharedInstance = this;
    }

    public string GetBonusPuzzleMessage()
    {
        return LocalizationHelper.GetLocalizedString("character0Message3");
    }

    public string GetWeekToDownloadMessage()
    {
        return LocalizationHelper.GetLocalizedString("characterdownloadprompt");
    }

    public string GetRacerUnlockMessage()
    {
        int currentWorld = MainMenuController.CurrentWorldIndex;
        return LocalizationHelper.GetLocalizedString("racerUnlockMessage" + currentWorld);
    }

    public string GetLevelUpMessage()
    {
        // The level comes from the total stars minus the decide-later stars. It is put into the
        // placeholder of levelUpMessage.
        return LocalizationHelper.GetLocalizedStringWithPlaceholder("levelUpMessage", StarSystemHelper.GetLevelFromStars(StarSystemHelper.GetTotalNumberOfStars() - StarSystemHelper.GetDecideLaterNumberOfStars()).ToString());
    }

    public string GetBarFillMessage()
    {
        return LocalizationHelper.GetLocalizedString("barFillMessage");
    }

    public string GetLevelInfoMessage()
    {
        return LocalizationHelper.GetLocalizedString("characterLevelInfo");
    }

    public bool ShouldShowMessage(int percentage)
    {
        // Range(0, 10) yields 0 to 9. So percentage 3 returns true for 3 of the 10 outcomes, 10 or
        // more always returns true, and 0 or less never does.
        int randomValue = Random.Range(0, 10);
        if (randomValue < percentage)
        {
            return true;
        }

        return false;
    }

    public string GetGenericMessage()
    {
        string message = string.Empty;
        int currentWorld = MainMenuController.CurrentWorldIndex;
        // The flag is stored per world, for example the key plus "2" for world 2. It reads as true
        // until it is first set.
        bool firstTimeWeSeeThisWorld = CustomPlayerPrefs.GetBool(KEY_IS_FIRST_TIME_WE_SEE_THIS_WORLD + currentWorld, true);

        if (firstTimeWeSeeThisWorld)
        {
            message = LocalizationHelper.GetLocalizedString("character" + currentWorld + "Message1");
            CustomPlayerPrefs.SetBool(KEY_IS_FIRST_TIME_WE_SEE_THIS_WORLD + currentWorld, false);
        }
        else
        {
            // Re-rolls until the text differs from the last one, unless both localized messages
            // are the same text.
            bool messagesDiffer = LocalizationHelper.GetLocalizedString("character" + currentWorld + "Message1") != LocalizationHelper.GetLocalizedString("character" + currentWorld + "Message2");
            do
            {
                // The int Range excludes the upper bound, so messageNumber is 1 or 2.
                int messageNumber = Random.Range(1, NUMBER_OF_CUSTOM_MESSAGES + 1);
                message = LocalizationHelper.GetLocalizedString("character" + currentWorld + "Message" + messageNumber);
            }
            while (messagesDiffer && message == lastMessage);
        }

        lastMessage = message;
        return message;
    }

    private string GetMessageForDecideLater()
    {
        string preMessage = LocalizationHelper.GetLocalizedString("character_conversion_message");
        // Returns the conversion message about half the time, and only if it was not the last
        // message shown. Otherwise it falls back to GetGenericMessage.
        bool oppCost = Random.value < .5f;
        if (preMessage != lastMessage && oppCost)
            return LocalizationHelper.GetLocalizedString("character_conversion_message");
        else
            return GetGenericMessage();
    }
}
