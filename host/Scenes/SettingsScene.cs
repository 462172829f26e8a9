using UnityEngine;

namespace Host
{
    /// <summary>
    /// "Scenes/Settings", loaded additively over the menu: AppSettingsLayer with its Close button
    /// and the terms-of-service button (it opens the menu's WebViewContainer).
    /// </summary>
    public static class SettingsScene
    {
        public static void Register()
        {
            Runtime.RegisterScene("Scenes/Settings", () =>
            {
                AppSettingsLayer layer = Scenes.Obj("AppSettingsLayer").AddComponent<AppSettingsLayer>();
                GameObject panel = Scenes.Obj("Panel", Scenes.Obj("Canvas", layer.gameObject));
                Scenes.LocalizedLabel("Title", panel, "settingsTitle");
                Scenes.Button("CloseButton", panel, layer.CloseButtonCallback);
                GameObject terms = Scenes.Obj("TermsOfServiceButton", panel);
                TermsOfService termsOfService = terms.AddComponent<TermsOfService>();
                terms.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(termsOfService.TermsOfServiceCallback);
            });
        }
    }
}
