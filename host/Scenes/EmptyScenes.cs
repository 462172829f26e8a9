using UnityEngine;

namespace Host
{
    /// <summary>Scenes the code loads that are not part of it: registered empty, so loading them is the result.</summary>
    public static class EmptyScenes
    {
        public static void Register()
        {
            Runtime.RegisterScene("Scenes/OfferScreen", () => { });
            Runtime.RegisterScene("Scenes/Racer", () => { });
        }
    }
}
