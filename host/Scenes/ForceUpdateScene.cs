/*
 * Registers a builder for the ForceUpdate scene; it creates the ForceUpdateManager first, so the
 * UpdateButton can be wired to its method, then a Canvas panel with a localized message.
 */
using UnityEngine;

namespace Host
{
    /// <summary>"ForceUpdate": a message and the Update button of ForceUpdateManager.</summary>
    public static class ForceUpdateScene
    {
        public static void Register()
        {
            Runtime.RegisterScene("ForceUpdate", () =>
            {
                ForceUpdateManager manager = Scenes.Obj("ForceUpdateManager").AddComponent<ForceUpdateManager>();
                GameObject panel = Scenes.Obj("Panel", Scenes.Obj("Canvas"));
                Scenes.LocalizedLabel("Message", panel, "forceUpdateMessage");
                Scenes.Button("UpdateButton", panel, manager.UpdateButton);
            });
        }
    }
}
