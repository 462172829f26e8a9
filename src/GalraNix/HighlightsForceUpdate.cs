/*
 * Decides whether the running app build meets a minimum version read from a JSON payload. The
 * first instance to wake becomes the shared one and survives scene loads, and callers reach it
 * through GetInstance. IsCurrentVersionSupported parses the JSON, takes the minimum from the
 * "version_android" key, compares it with Application.version as System.Version values, and logs
 * the outcome.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

namespace GalraNix
{
    public class HighlightsForceUpdate : MonoBehaviour
    {
        [Space(10)]
        [Header("Debug")]
        public string editorMinimumVersion = "1.0.0";

        private static HighlightsForceUpdate sharedInstance = null;

        void Awake()
        {
            // if the singleton hasn't been initialized yet
            if (sharedInstance == null)
            {
                sharedInstance = this;
                DontDestroyOnLoad(this);//keep it alive when we change scenes
            }
        }

        /// MIDDLEWARE

        public static HighlightsForceUpdate GetInstance()
        {
            return sharedInstance;
        }

        public bool IsCurrentVersionSupported(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            System.Version currentVersion = new System.Version(GetCurrentVersion());
            // Both strings must parse as System.Version, or the constructor throws. Parts compare
            // numerically, so "1.2" is below "1.10.0"; a missing part counts as lower, so "1.2" is
            // also below "1.2.0".
            System.Version minimumVersion = new System.Version(GetMinimumVersion(dict));

            if (!IsCurrentVersionAtLeastMinimum(currentVersion, minimumVersion))
            {
                HighlightsUtils.Log("current version is outdated");
                return false;
            }
            HighlightsUtils.Log("current version is ok");
            return true;
        }

        private bool IsCurrentVersionAtLeastMinimum(System.Version currentVersion, System.Version minimumVersion)
        {
            return (currentVersion >= minimumVersion);
        }

        private string GetCurrentVersion()
        {
            return Application.version;

        }

        private string GetMinimumVersion(Dictionary<string, object> dict)
        {
            // If the JSON top level is not an object, dict is null and this throws. A missing key
            // throws KeyNotFoundException, and the cast requires a JSON string.
            return (string)dict["version_android"];
        }
    }
}
