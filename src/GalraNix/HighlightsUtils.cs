using UnityEngine;

namespace GalraNix
{
    // A static class that holds a some static functions
    public static class HighlightsUtils
    {
        /// <summary>
        /// Every Highlights class logs through this single method.
        /// </summary>
        public static void Log(string message)
        {
            Debug.Log(message);
        }
    }
}
