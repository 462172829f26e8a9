/*
 * Registers Build as the WinScreen scene builder. Build creates WinScreenLayer first, because the
 * star, popup and bottom buttons are wired to its callbacks. It then makes two roots, each with a
 * CanvasGroup, and fills the foreground with the character, stars, counter, popups, score, buttons
 * and particle objects. Objects that animate in are made invisible by Hidden, which zeroes their
 * local scale rather than deactivating them. Build ends with StickersHandler, which gets five
 * sticker prefabs, and WinScreenManager, which gets only the character.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "Scenes/WinScreen", loaded additively over the puzzle: the manager and layer, the two
    /// canvases the fade-in step fades, three stars (Fill, Overlay, StarParticleSystem), the star
    /// counter, the super-challenge and racer popups, the racer score, the stickers, the particle
    /// systems and the buttons (hidden until the last step grows them).
    /// </summary>
    public static class WinScreenScene
    {
        public static void Register()
        {
            Runtime.RegisterScene("Scenes/WinScreen", Build);
        }

        /// <summary>
        /// Zero scale leaves the object active, so its components still run and setting a non-zero
        /// scale brings it back; the same object is returned so calls can be chained.
        /// </summary>
        static GameObject Hidden(GameObject go)
        {
            go.transform.localScale = Vector3.zero;
            return go;
        }

        /// <summary>
        /// Each object gets a default ParticleSystem; none is configured here.
        /// </summary>
        static GameObject Particles(string name, GameObject parent)
        {
            GameObject go = Scenes.Obj(name, parent);
            go.AddComponent<ParticleSystem>();
            return go;
        }

        static GameObject Popup(string name, GameObject parent, float y, string title, string subtitle, string buttonName, UnityEngine.Events.UnityAction onClick)
        {
            GameObject popup = Scenes.Obj(name, parent);
            // Placed 1200 units left of its anchor, at height y: 150 for the super-challenge popup
            // and -150 for the racer popup.
            popup.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1200, y);
            // LightRays, Title and Subtitle start at zero scale, while Thumbnail and the button
            // keep their normal scale.
            Hidden(Scenes.Obj("LightRays", popup)).AddComponent<Image>();
            Scenes.Obj("Thumbnail", popup).AddComponent<Image>();
            // Label returns a component, so its gameObject is what gets hidden.
            Hidden(Scenes.Label("Title", popup, title).gameObject);
            Hidden(Scenes.Label("Subtitle", popup, subtitle).gameObject);
            Scenes.Button(buttonName, popup, onClick);
            return popup;
        }

        static void Build()
        {
            WinScreenLayer layer = Scenes.Obj("WinScreenLayer").AddComponent<WinScreenLayer>();

            GameObject background = Scenes.Obj("CanvasBackground");
            // CanvasGroup starts at its default alpha of 1, so nothing here makes either root
            // transparent.
            background.AddComponent<CanvasGroup>();
            Scenes.Obj("Background", background).AddComponent<Image>();

            GameObject foreground = Scenes.Obj("CanvasForeground");
            foreground.AddComponent<CanvasGroup>();

            GameObject character = Scenes.Obj("Character", foreground);
            // Fixed at 300 by 287; the character gets no Image here and is later handed to the
            // manager.
            character.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 287);

            GameObject stars = Scenes.Obj("Stars", foreground);
            // i runs 1 to 3, giving Star1 to Star3; all three report to the same parameterless
            // StarClickedCallback, so the callback receives no index for the star that was
            // clicked.
            for (int i = 1; i <= 3; i++)
            {
                GameObject star = Scenes.Obj("Star" + i, stars);
                star.AddComponent<Image>();
                star.AddComponent<WinScreenStar>();
                star.AddComponent<Button>().onClick.AddListener(layer.StarClickedCallback);
                // Fill and the particle holder start at zero scale while Overlay is visible, so
                // before any animation each star shows only its own Image and Overlay.
                Hidden(Scenes.Obj("Fill", star)).AddComponent<Image>();
                Scenes.Obj("Overlay", star).AddComponent<Image>();
                // This holder gets no ParticleSystem component, unlike the objects made by
                // Particles.
                Hidden(Scenes.Obj("StarParticleSystem", star));
            }

            GameObject counter = Scenes.Obj("StarCounter", foreground);
            StarCounterInWinScreen starCounter = counter.AddComponent<StarCounterInWinScreen>();
            starCounter.avatar = Scenes.Obj("Avatar", counter).AddComponent<Image>();
            starCounter.progressBar = Scenes.Obj("ProgressBar", counter).AddComponent<Image>();
            starCounter.whiteOverlay = Scenes.Obj("WhiteOverlay", counter).AddComponent<Image>();
            // The white overlay starts fully transparent, with alpha 0.
            starCounter.whiteOverlay.color = new Color(1, 1, 1, 0);
            // A new SpriteAtlas is assigned; no sprites are packed into it here.
            starCounter.atlas = new SpriteAtlas();

            Popup("SuperChallengePopup", foreground, 150, "superChallengeUnlockTitle", "unlockPopupSubtitle", "PlaySuperChallengeButton", layer.PlaySuperChallengeCallback);
            Popup("RacerPopup", foreground, -150, "racerUnlockTitle", "unlockPopupSubtitle", "PlayRacerButton", layer.PlayRacerCallback);

            GameObject racerScore = Scenes.Obj("RacerScore", foreground);
            Scenes.Label("Text", racerScore, "");
            // GoToOfferScreenButton gets a Button but no listener, and RacerScore's text starts
            // empty.
            Scenes.Obj("GoToOfferScreenButton", foreground).AddComponent<Button>();

            // The Buttons container and each of the three buttons are all at zero scale, so both
            // the group and a button must be scaled up before that button shows.
            GameObject buttons = Hidden(Scenes.Obj("Buttons", foreground));
            Hidden(Scenes.Button("HomeButton", buttons, layer.HomeButtonCallback).gameObject).AddComponent<Image>();
            Hidden(Scenes.Button("PlayAgainButton", buttons, layer.PlayAgainButtonCallback).gameObject).AddComponent<Image>();
            Hidden(Scenes.Button("PlayNextButton", buttons, layer.PlayNextButtonCallback).gameObject).AddComponent<Image>();

            // Confetti and Confetti_gold each hold a child named particle_confetti2, so that name
            // appears twice and is unique only within its parent.
            GameObject confetti = Particles("Confetti", foreground);
            Particles("particle_confetti2", confetti);
            GameObject confettiGold = Particles("Confetti_gold", foreground);
            Particles("particle_confetti2", confettiGold);
            Particles("StarsParticle", foreground);

            // One sticker per world (0 is the e-mail world); later worlds get the last one.
            StickersHandler stickers = Scenes.Obj("StickersHandler").AddComponent<StickersHandler>();
            // Five entries, indices 0 to 4, named Sticker0 to Sticker4.
            stickers.stickerPrefabs = new GameObject[5];
            for (int i = 0; i < stickers.stickerPrefabs.Length; i++)
            {
                // name is declared inside the loop body, so each lambda captures its own copy; if
                // Runtime.Prefab runs the factory later, capturing i instead would give every
                // factory the final value, 5.
                string name = "Sticker" + i;
                stickers.stickerPrefabs[i] = Runtime.Prefab(() =>
                {
                    // Built with new GameObject rather than Scenes.Obj, so it carries only a
                    // RectTransform and an Image and is given no parent.
                    GameObject sticker = new GameObject(name, typeof(RectTransform), typeof(Image));
                    sticker.GetComponent<Image>().sprite = Runtime.BlankSprite(name, 200, 200);
                    return sticker;
                });
            }

            // Created last, once everything above exists; only character is assigned here.
            WinScreenManager manager = Scenes.Obj("WinScreenManager").AddComponent<WinScreenManager>();
            manager.character = character;
        }
    }
}
