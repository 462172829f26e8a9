using System.Text.RegularExpressions;
using UnityEngine;

namespace GalraNix
{
    /// <summary>
    /// E-mail collection: checks an address and registers it with the mailing list. The mailing
    /// service is not present here: the registration is printed and the address kept in the
    /// preferences with the "already collected" flag.
    /// </summary>
    public class HighlightsEmail
    {
        private const string KEY_EMAIL_ADDRESS = "HIGHLIGHTS_EMAIL_ADDRESS";
        private const string KEY_EMAIL_COLLECTED = "HIGHLIGHTS_EMAIL_COLLECTED";

        private static HighlightsEmail sharedInstance;

        public static HighlightsEmail GetInstance()
        {
            if (sharedInstance == null)
            {
                sharedInstance = new HighlightsEmail();
            }
            return sharedInstance;
        }

        /// <summary>
        /// Something, "@", a domain with a dot, and no spaces.
        /// </summary>
        public bool IsEmailValid(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public void RegisterEmail(string email)
        {
            Debug.Log("[email] register " + email);
            CustomPlayerPrefs.SetString(KEY_EMAIL_ADDRESS, email);
            CustomPlayerPrefs.SetBool(KEY_EMAIL_COLLECTED, true);
        }

        public bool IsEmailAlreadyCollected()
        {
            return CustomPlayerPrefs.GetBool(KEY_EMAIL_COLLECTED, false);
        }
    }
}
