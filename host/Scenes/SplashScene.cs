using UnityEngine;
using UnityEngine.UI;
using GalraNix;

namespace Host
{
    /// <summary>
    /// "Scenes/Splash", the first scene: the logo, the build-info and FPS labels, and the managers
    /// the other scenes reach through GetInstance(). HighlightsForceUpdate and
    /// HighlightsPushNotifications keep their root with DontDestroyOnLoad(this), so the managers
    /// that never call it themselves live under that same root and outlive the splash with it.
    /// </summary>
    public static class SplashScene
    {
        public static void Register()
        {
            Runtime.RegisterScene("Scenes/Splash", () =>
            {
                Managers();
                GameObject canvas = Scenes.Obj("Canvas");
                Image logo = Scenes.Obj("HighlightsLogo", canvas).AddComponent<Image>();
                logo.color = Color.black;
                GameObject buildInfo = Scenes.Label("BuildInfoLabel", null, "Build " + Application.version).gameObject;
                GameObject fps = Scenes.Obj("FPSLabel");
                fps.AddComponent<HUDFPS>();

                SplashScreenManager splash = Scenes.Obj("SplashScreenManager").AddComponent<SplashScreenManager>();
                splash.highlightsLogo = logo;
                splash.buildInfoLabel = buildInfo;
                splash.showFPSLabel = fps;
            });
        }

        /// <summary>
        /// The managers that live across scenes. The tests that begin at a later scene build them
        /// first, in a boot scene of their own, as the splash would have.
        /// </summary>
        public static void Managers()
        {
            GameObject managers = Scenes.Obj("Managers");
            managers.AddComponent<HighlightsForceUpdate>();
            managers.AddComponent<HighlightsPushNotifications>();
            Scenes.Obj("RemoteConfigurationManager", managers).AddComponent<RemoteConfigurationManager>();
            GameObject subscription = Scenes.Obj("SubscriptionManager", managers);
            subscription.AddComponent<SubscriptionManager>();
            Scenes.Obj("Purchaser", subscription).AddComponent<Purchaser>();
            Scenes.Obj("DecideLaterManager", managers).AddComponent<DecideLaterManager>();
            Scenes.Obj("SpecialContentManager", managers).AddComponent<SpecialContentManager>();
            Scenes.Obj("HiddenPicturesLocalizationManager", managers).AddComponent<HiddenPicturesLocalizationManager>();
        }
    }
}
