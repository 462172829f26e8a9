/*
 * Registers a builder for the ParentPage scene with Runtime; the builder adds ParentPageLayer to a
 * new root first, so that the Close button under the root's Canvas and Panel can be wired to the
 * layer's CloseButtonCallback.
 */
using UnityEngine;

namespace Host
{
    /// <summary>"Scenes/ParentPage", loaded additively after the parent gate: ParentPageLayer and its Close button.</summary>
    public static class ParentPageScene
    {
        public static void Register()
        {
            Runtime.RegisterScene("Scenes/ParentPage", () =>
            {
                ParentPageLayer layer = Scenes.Obj("ParentPageLayer").AddComponent<ParentPageLayer>();
                GameObject panel = Scenes.Obj("Panel", Scenes.Obj("Canvas", layer.gameObject));
                Scenes.LocalizedLabel("Title", panel, "parentPageTitle");
                Scenes.Button("CloseButton", panel, layer.CloseButtonCallback);
            });
        }
    }
}
