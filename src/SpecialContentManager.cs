/*
 * Tracks special content offers through per-name CustomPlayerPrefs flags for active, downloaded
 * and revealed. GetValidContentFromJson fills validContent from a parsed JSON dictionary and
 * records each entry's active flag; the other methods read those flags by name. The singleton is
 * set in Start, so GetInstance returns null before then.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialContentManager : MonoBehaviour
{
    private const string KEY_IS_SPECIAL_WEEK_DOWNLOADED = "IS_SPECIAL_WEEK_DOWNLOADED_";
    private const string KEY_IS_SPECIAL_WEEK_ACTIVE = "IS_SPECIAL_WEEK_ACTIVE_";
    /// <summary>
    /// Saved prefs depend on this exact prefix, so changing it loses stored reveal flags.
    /// </summary>
    private const string KEY_IS_SPECIAL_WEEK_REVEALED = "KEY_IS_SPECIAL_WEEK_REVEALED_";

    private bool newOfferMessageDisplayed;

    [HideInInspector]
    public List<SpecialContentDefinition> validContent;

    private static SpecialContentManager sharedInstance;

    public static SpecialContentManager GetInstance()
    {
        return sharedInstance;
    }

    // Start is called before the first frame update
    void Start()
    {
        validContent = new List<SpecialContentDefinition>();
        sharedInstance = this;
    }

    public SpecialContentDefinition GetOfferFromIndex(int index)
    {
        // index counts from the end: with 3 entries, -1 gives the last and -3 the first; values
        // outside -Count..-1 throw.
        Debug.Log(validContent[validContent.Count + index]);
        return validContent[validContent.Count + index];
    }

    public void GetValidContentFromJson(Dictionary<string, object> json)
    {
        List<object> specialContent = json["specialContent"] as List<object>;

        // Each entry needs a bool "isActive", and a missing key throws. The list is never cleared,
        // so a second call appends entries again.
        foreach (Dictionary<string, object> specialContentEntry in specialContent)
        {
            bool isActive = (bool)specialContentEntry["isActive"];

            SpecialContentDefinition def = new SpecialContentDefinition();
            def.name = specialContentEntry["name"] as string;
            def.title = specialContentEntry["title"] as string;

            if (isActive || CustomPlayerPrefs.GetBool(KEY_IS_SPECIAL_WEEK_DOWNLOADED + def.name, false))
            {
                validContent.Add(def);
            }

            // The active flag is saved for every entry, kept or not, so an offer that stops being
            // active is stored as false.
            CustomPlayerPrefs.SetBool(KEY_IS_SPECIAL_WEEK_ACTIVE + def.name, isActive);
        }
    }

    public bool ShouldDisplaySpecialContent(string name)
    {
        return CustomPlayerPrefs.GetBool(KEY_IS_SPECIAL_WEEK_ACTIVE + name, false)
            || (CustomPlayerPrefs.GetBool(KEY_IS_SPECIAL_WEEK_DOWNLOADED + name, false) && UserManager.GetInstance().IsSubscriber());
    }

    public void SaveSpecialContentDownloaded(string name)
    {
        CustomPlayerPrefs.SetBool(KEY_IS_SPECIAL_WEEK_DOWNLOADED + name, true);
    }

    public void ClearSpecialContentAfterSubscription()
    {
        if(UserManager.GetInstance().IsDecideLaterOrExpired())
        {
            foreach(SpecialContentDefinition def in validContent)
            {
                // Inactive offers lose their downloaded flag, so the next JSON load keeps them
                // only if active.
                if(!CustomPlayerPrefs.GetBool(KEY_IS_SPECIAL_WEEK_ACTIVE + def.name, false))
                {
                    CustomPlayerPrefs.SetBool(KEY_IS_SPECIAL_WEEK_DOWNLOADED + def.name, false);
                }
            }
        }
    }

    public bool IsMessageDisplayed()
    {
        // False comes back only on the first call per instance and true afterwards, so a message
        // can show once.
        bool wasDisplayed = newOfferMessageDisplayed;

        if(!newOfferMessageDisplayed)
        {
            newOfferMessageDisplayed = true;
        }

        return wasDisplayed;
    }

    public bool HasNewOffer()
    {
        foreach(SpecialContentDefinition def in validContent)
        {
            if(!CustomPlayerPrefs.GetBool(KEY_IS_SPECIAL_WEEK_DOWNLOADED + def.name, false))
            {
                return true;
            }
        }

        return false;
    }

    public string GetActiveOfferName()
    {
        foreach(SpecialContentDefinition def in validContent)
        {
            // The first active entry in list order wins; with none, string.Empty comes back and
            // the reveal key below is just the prefix.
            if(CustomPlayerPrefs.GetBool(KEY_IS_SPECIAL_WEEK_ACTIVE + def.name, false))
            {
                return def.name;
            }
        }
        return string.Empty;
    }

    public bool IsActiveOfferRevealed()
    {
        return CustomPlayerPrefs.GetBool(KEY_IS_SPECIAL_WEEK_REVEALED + GetActiveOfferName(), false);
    }

    public void SetActiveOfferRevealed()
    {
        CustomPlayerPrefs.SetBool(KEY_IS_SPECIAL_WEEK_REVEALED + GetActiveOfferName(), true);
    }
}
