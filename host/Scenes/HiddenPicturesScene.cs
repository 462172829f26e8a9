using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "Scenes/HiddenPictures", the puzzle: the managers, the picture (HP_Image) inside the visible
    /// area (ContentFitter) with the wrong-guess catcher as its first child (the hidden objects
    /// follow it, so their sibling index is their index plus one), the list of objects to find,
    /// the star meter, the hint circle and the buttons wired as the scene wires them. The canvas
    /// covers the 1024x768 screen, so screen points are canvas points.
    /// Also registers the glow materials the puzzle and the menu load from Resources.
    /// </summary>
    public static class HiddenPicturesScene
    {
        public static void Register()
        {
            foreach (string material in new[] { "DailyChallengeMaterial", "SuperChallenge", "RacerMaterial", "RacerHintMaterial" })
            {
                string path = "Materials/" + material;
                Runtime.RegisterResource(path, () => new Material(Shader.Find("UI/" + material)) { name = material });
            }

            Runtime.RegisterScene("Scenes/HiddenPictures", Build);
        }

        static GameObject Rect(string name, GameObject parent, float x, float y, float width, float height)
        {
            GameObject go = Scenes.Obj(name, parent);
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
            return go;
        }

        static GameObject Particles(string name)
        {
            return Runtime.Prefab(() =>
            {
                GameObject go = new GameObject(name);
                go.AddComponent<ParticleSystem>();
                return go;
            });
        }

        static void Build()
        {
            GameObject canvas = Rect("Canvas", null, 512, 384, 1024, 768);
            HiddenPicturesLayer layer = canvas.AddComponent<HiddenPicturesLayer>();

            // The picture and the area it may be seen (and touched) in.
            GameObject contentFitter = Rect("ContentFitter", canvas, 0, 80, 1024, 608);
            GameObject picture = Rect("HP_Image", contentFitter, 0, 0, 1024, 608);
            picture.AddComponent<Image>();
            picture.AddComponent<PinchZoom>();

            GameObject catcherObject = Rect("WrongGuessCatcher", picture, 0, 0, 1024, 608);
            catcherObject.AddComponent<Image>().color = Color.clear;
            WrongGuessCatcher catcher = catcherObject.AddComponent<WrongGuessCatcher>();
            catcherObject.AddComponent<Button>().onClick.AddListener(catcher.OnClickCallback);
            catcher.wrongGuessLayer = Scenes.Obj("WrongGuessLayer", catcherObject);
            catcher.wrongDot = Runtime.Prefab(() =>
            {
                GameObject dot = new GameObject("WrongDot", typeof(RectTransform), typeof(Image));
                dot.GetComponent<Image>().color = Color.red;
                return dot;
            });

            GameObject circle = Rect("HintCircle", contentFitter, 0, 0, 160, 160);
            circle.AddComponent<Image>().color = new Color(1, 1, 1, 0);
            circle.transform.localScale = Vector3.one * HintCircle.maxScale;
            HintCircle hintCircle = circle.AddComponent<HintCircle>();
            circle.AddComponent<Button>().onClick.AddListener(hintCircle.FadeOutCallBack);

            // The list of objects to find along the bottom; its first child holds the cells.
            GameObject menu = Rect("MenuObjects", canvas, 0, -304, 1024, 160);
            MenuObjects menuObjects = menu.AddComponent<MenuObjects>();
            menuObjects.selectedColor = new Color(1f, 0.85f, 0.3f, 1f);
            Rect("Content", menu, 0, 0, 1024, 160).AddComponent<GridLayoutGroup>().cellSize = new Vector2(160, 220);

            // Three bars of the star meter, each with its fill (first child) and star.
            GameObject starSystemObject = Rect("StarSystem", canvas, -400, 350, 300, 40);
            StarSystem starSystem = starSystemObject.AddComponent<StarSystem>();
            starSystem.starOn = Runtime.BlankSprite("star_on", 32, 32);
            starSystem.starOff = Runtime.BlankSprite("star_off", 32, 32);
            starSystem.material = new Material(Shader.Find("UI/StarPulse")) { name = "StarPulse" };
            starSystem.starBars = new StarBar[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject bar = Rect("StarBar" + (i + 1), starSystemObject, -100 + i * 100, 0, 100, 40);
                Scenes.Obj("Fill", bar).AddComponent<Image>();
                StarBar starBar = bar.AddComponent<StarBar>();
                starBar.stars = new[] { Scenes.Obj("Star", bar).AddComponent<Image>() };
                starSystem.starBars[i] = starBar;
            }

            // Buttons: the Button sits on the parent of HintButton and PauseButton.
            GameObject hint = Rect("Hint", canvas, 440, 300, 100, 100);
            hint.AddComponent<Image>();
            hint.AddComponent<Button>().onClick.AddListener(layer.HintButtonCallback);
            GameObject hintButton = Scenes.Obj("HintButton", hint);
            hintButton.AddComponent<Image>();
            Scenes.Obj("Progress", hintButton).AddComponent<Image>();
            hintButton.AddComponent<HintButton>();
            // Taps behind the hint button never find an object.
            Rect("HintBackground", canvas, 440, 300, 120, 120);

            GameObject pause = Rect("Pause", canvas, 440, 180, 100, 100);
            pause.AddComponent<Image>();
            pause.AddComponent<Button>().onClick.AddListener(layer.PauseButtonCallback);
            GameObject pauseButton = Scenes.Obj("PauseButton", pause);
            pauseButton.AddComponent<Image>();
            pauseButton.AddComponent<OrientableButton>();

            Button orientation = Scenes.Button("OrientationButton", canvas, layer.OrientationButtonCallback);
            orientation.onClick.AddListener(menuObjects.OrientationButtonCallback);
            orientation.gameObject.AddComponent<OrientableButton>();
            Scenes.Button("Home", canvas, layer.HomeButtonCallback);
            Scenes.Button("WinButton", canvas, layer.WinButtonCallback);

            GameObject pausePanel = Rect("PausePanel", canvas, 0, 0, 1024, 768);
            pausePanel.AddComponent<PausePanel>();
            Scenes.LocalizedLabel("Title", pausePanel, "pauseTitle");
            Scenes.Button("ResumeButton", pausePanel, layer.UnpauseButtonCallback).gameObject.AddComponent<OrientableButton>();
            Scenes.Button("QuitButton", pausePanel, layer.HomeButtonCallback);

            Image dailyChallengeLabel = Rect("DailyChallengeLabel", canvas, 0, 200, 400, 100).AddComponent<Image>();

            AnimationsManager animations = Scenes.Obj("AnimationsManager").AddComponent<AnimationsManager>();
            animations.objFoundFeedback = Particles("ObjFoundFeedback");
            animations.objFoundTrail = Particles("ObjFoundTrail");
            animations.objFoundMenuFeedback = Particles("ObjFoundMenuFeedback");
            animations.endGameParticles = Particles("EndGameParticles");
            animations.racerHintSparkle = Particles("RacerHintSparkle");

            HiddenPicturesManager manager = Scenes.Obj("HiddenPicturesManager").AddComponent<HiddenPicturesManager>();
            manager.fittedRect = menu.GetComponent<RectTransform>();
            manager.dailyChallengeLabel = dailyChallengeLabel;
        }
    }
}
