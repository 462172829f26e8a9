/*
 * Builds the main menu scene in code and registers two bundle prefab factories that make a
 * SkeletonGraphic root from a bundle's name and arguments. Build wires MainMenuController and
 * MainMenuView to each other and makes the horizontal pager whose content receives the world
 * pages. It then adds the overlay, the input blockers, the popups and the web view. A single
 * WorldParts instance builds each week, exercise, racer and stats prefab on first use and shares
 * it between both world page prefabs. Everything is laid out against one fixed page size, and
 * Hidden collapses objects to zero scale instead of deactivating them.
 */
using GalraNix;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// "Scenes/Menu": the main menu. MainCanvas holds WorldsMainMenu (horizontal ScrollRect,
    /// CustomHorizontalScrollSnap, MainMenuView) whose WorldsContent gets the world pages, the
    /// overlay buttons in ScreenContainer, and the popups. The world, week and section prefabs are
    /// built here as the scene file would reference them. Also the bundle-prefab builders for the
    /// character and seasonal bundles (a SkeletonGraphic whose data come from the bundle line).
    /// </summary>
    public static class MenuScene
    {
        // Standard paging: the menu indexes its worlds by page, so Endless mode's copies and
        // negative pages would point past the worlds array.
        const ScrollingMode Paging = ScrollingMode.Standard;
        /// <summary>
        /// One page is 1536 by 2048 units; the canvas, pager, world pages, weeks lists, blockers
        /// and web view all take that size, and a snap moves one page width.
        /// </summary>
        const int PageWidth = 1536, PageHeight = 2048;
        // The secret swipe code for the secret room.
        static readonly Swipe[] SecretCode = { Swipe.Up, Swipe.Down, Swipe.Up, Swipe.Down };

        public static void Register()
        {
            Runtime.RegisterScene("Scenes/Menu", Build);
            // Each character bundle entry yields a prefab whose root carries the bundle's name and
            // a SkeletonGraphic built from its arguments.
            Runtime.RegisterBundlePrefab("character", (name, args) => Runtime.Prefab(() => Skeleton(name, args)));
            // Seasonal bundles get the same skeleton plus a TapArea child with a Button, so the
            // figure can be tapped.
            Runtime.RegisterBundlePrefab("seasonal", (name, args) => Runtime.Prefab(() =>
            {
                GameObject root = Skeleton(name, args);
                Scenes.Obj("TapArea", root).AddComponent<Button>();
                return root;
            }));
        }

        static GameObject Skeleton(string name, string[] args)
        {
            GameObject root = Scenes.Obj(name);
            // The skeleton data asset is constructed straight from the bundle line's arguments;
            // nothing else about the animation is set here.
            root.AddComponent<SkeletonGraphic>().skeletonDataAsset = new SkeletonDataAsset(args);
            return root;
        }

        static void Build()
        {
            GameObject controllerObject = Scenes.Obj("MainMenuController");
            // CharacterMessagesManager and HighlightsGarvetra share the controller's object; the
            // latter's event has to be created here before a listener can be added to it.
            MainMenuController controller = controllerObject.AddComponent<MainMenuController>();
            controllerObject.AddComponent<CharacterMessagesManager>();
            HighlightsGarvetra garvetra = controllerObject.AddComponent<HighlightsGarvetra>();
            garvetra.secretCode = SecretCode;
            garvetra.OnGarvetraEntered = new UnityEvent();
            // Whenever HighlightsGarvetra invokes OnGarvetraEntered, the controller's
            // OnGarvetraEntered runs.
            garvetra.OnGarvetraEntered.AddListener(controller.OnGarvetraEntered);

            GameObject canvas = Scenes.Obj("MainCanvas");
            canvas.AddComponent<Canvas>();
            Size(canvas, PageWidth, PageHeight);

            // The pages: WorldsMainMenu's first MonoBehaviour is the ScrollRect PassDrag hands
            // horizontal drags to.
            GameObject menu = Scenes.Obj("WorldsMainMenu", canvas);
            Size(menu, PageWidth, PageHeight);
            ScrollRect pager = menu.AddComponent<ScrollRect>();
            // The pager scrolls horizontally only, while each world's weeks list scrolls
            // vertically only, so the two directions never compete.
            pager.vertical = false;
            GameObject worldsContent = Scenes.Obj("WorldsContent", menu);
            pager.content = worldsContent.GetComponent<RectTransform>();
            CustomHorizontalScrollSnap snap = menu.AddComponent<CustomHorizontalScrollSnap>();
            snap.scrollingMode = Paging;
            // Distance equals PageWidth, so each snap lands exactly one world page further.
            snap.Distance = PageWidth;
            MainMenuView view = menu.AddComponent<MainMenuView>();
            // View and controller hold references to each other, both set here before any frame
            // runs.
            view.mainMenuController = controller;
            controller.mainMenuView = view;
            view.worldsContent = worldsContent;

            // One WorldParts serves both world prefabs, so ordinary and e-mail worlds share the
            // same week, exercise and stats prefabs.
            WorldParts parts = new WorldParts();
            view.worldPrefab = Runtime.Prefab(() => parts.WorldPage<World>("World").gameObject);
            view.emailWorldPrefab = Runtime.Prefab(parts.EmailWorldPage);
            // The conversion page is a separate prefab with its own dialog, not built from
            // WorldPage.
            view.conversionWorldPrefab = Runtime.Prefab(ConversionView);

            // Overlay: arrows, the settings label, the star counter, daily challenges; they sit
            // above the weeks lists, which MainMenuView compares against (4 units).
            GameObject overlay = Scenes.Obj("ScreenContainer", canvas);
            overlay.AddComponent<ScreenContainer>();
            // The arrows sit 680 units left and right of the centre; the view stores their Image,
            // not the Button.
            view.leftArrow = ArrowButton("PreviousWorldButton", overlay, -680, controller.PreviousWorldCallback);
            view.rightArrow = ArrowButton("NextWorldButton", overlay, 680, controller.NextWorldCallback);
            SettingsButton(overlay);
            StarCounterButton(overlay);
            view.dailyChallengesButton = DailyChallenges(overlay, controller);
            // The overlay decoration uses seasonal_decorations_1 and is set to hide when no offer
            // is active, while each world page's bin decoration uses seasonal_decorations_0.
            SeasonalImage seasonal = Scenes.Obj("SeasonalDecoration", overlay).AddComponent<Image>().gameObject.AddComponent<SeasonalImage>();
            seasonal.spriteName = "seasonal_decorations_1";
            seasonal.hideIfNoActiveOffer = true;

            // Both blockers start inactive and transparent, and the view holds them to switch on.
            view.blockSwipeLayer = Blocker("BlockSwipeLayer", canvas);
            view.blockTouchLayer = Blocker("BlockTouchLayer", canvas);

            GameObject failPopup = Scenes.Obj("SuperChallengeFailPopup", canvas);
            Scenes.LocalizedLabel("Message", failPopup, "superChallengeFailMessage");
            Scenes.Button("CloseButton", failPopup, controller.SuperChallengeFailPopupCloseButtonCallback);
            view.superChallengeFailPopup = failPopup;

            WorldStatsPopupView(canvas);
            EmailPopupView(canvas);
            view.webViewContainer = WebViewContainer(canvas);
        }

        // ---------------------------------------------------------------- scene parts

        static Image ArrowButton(string name, GameObject parent, float x, UnityAction onClick)
        {
            Button button = Scenes.Button(name, parent, onClick);
            button.transform.localPosition = new Vector3(x, 0, 0);
            Image image = button.gameObject.AddComponent<Image>();
            // Making the image the target graphic lets the button's transitions act on it.
            button.targetGraphic = image;
            return image;
        }

        static void SettingsButton(GameObject parent)
        {
            GameObject root = Scenes.Obj("SettingsAndParentPageButton", parent);
            // Top left of the page; the label below is shifted another 400 units left and holds
            // the separate settings and parent-page buttons.
            root.transform.localPosition = new Vector3(-600, 900, 0);
            SettingsAndParentPageButton settings = root.AddComponent<SettingsAndParentPageButton>();
            root.AddComponent<Image>();
            root.AddComponent<Button>().onClick.AddListener(settings.SettingsAndParentPageButtonCallback);
            Scenes.Obj("HLButtonArrow", root).AddComponent<Image>();
            GameObject label = Scenes.Obj("HLButtonLabel", root);
            label.transform.localPosition = new Vector3(-400, 0, 0);
            label.AddComponent<Image>();
            Scenes.Button("SettingsButton", label, settings.SettingsButtonCallback);
            Scenes.Button("ParentPageButton", label, settings.ParentPageButtonCallback);
        }

        static void StarCounterButton(GameObject parent)
        {
            GameObject root = Scenes.Obj("StarCounter", parent);
            // Top right; the daily challenges button sits 200 units below it at (600, 700).
            root.transform.localPosition = new Vector3(600, 900, 0);
            StarCounter counter = root.AddComponent<StarCounter>();
            root.AddComponent<Button>().onClick.AddListener(counter.OnClick);
            counter.avatar = Scenes.Obj("Avatar", root).AddComponent<Image>();
            counter.progressBar = Scenes.Obj("ProgressBar", root).AddComponent<Image>();
            counter.atlas = new SpriteAtlas();
        }

        static DailyChallengesButton DailyChallenges(GameObject parent, MainMenuController controller)
        {
            GameObject root = Scenes.Obj("DailyChallengesButton", parent);
            root.transform.localPosition = new Vector3(600, 700, 0);
            DailyChallengesButton button = root.AddComponent<DailyChallengesButton>();
            // The click goes to the controller's callback; the DailyChallengesButton component
            // only gets its alert and icon references.
            root.AddComponent<Button>().onClick.AddListener(controller.DailyChallengesButtonCallback);
            button.alert = Scenes.Obj("Alert", root);
            button.alert.AddComponent<Image>();
            button.objectIcon = Scenes.Obj("ObjectIcon", root).AddComponent<Image>();
            button.iconAtlas = new SpriteAtlas();
            return button;
        }

        static GameObject Blocker(string name, GameObject parent)
        {
            GameObject layer = Scenes.Obj(name, parent);
            Size(layer, PageWidth, PageHeight);
            // An alpha of 0 draws nothing, yet the Image covers the whole page, so when active it
            // can catch pointer input meant for what lies below.
            layer.AddComponent<Image>().color = new Color(0, 0, 0, 0);
            // Inactive from the start, so nothing is blocked until the layer is activated.
            layer.SetActive(false);
            return layer;
        }

        static void WorldStatsPopupView(GameObject parent)
        {
            GameObject root = Scenes.Obj("WorldStatsPopup", parent);
            // Only the close button is wired to the popup; the SmartPanel children are named but
            // not assigned to any field.
            WorldStatsPopup popup = root.AddComponent<WorldStatsPopup>();
            GameObject main = Scenes.Obj("MainPanel", root);
            GameObject smart = Scenes.Obj("SmartPanel", main);
            Scenes.Obj("Center", smart).AddComponent<Image>();
            Scenes.Label("Value", smart, "");
            Scenes.Obj("StatsPanel", smart);
            Scenes.Button("CloseButton", main, popup.Close);
        }

        static void EmailPopupView(GameObject parent)
        {
            GameObject root = Scenes.Obj("EmailPopup", parent);
            EmailPopup popup = root.AddComponent<EmailPopup>();
            popup.mainPanel = Scenes.Obj("MainPanel", root);
            Scenes.LocalizedLabel("Title", popup.mainPanel, "emailPopupTitle");
            InputField input = Scenes.Input("EmailInput", popup.mainPanel);
            // The Text label is a child of the input field; the listener below keeps it in step
            // with the typed value.
            popup.emailText = Scenes.Label("Text", input.gameObject, "");
            // The input field draws its text in this child, which SubmitEmail reads.
            input.onValueChanged.AddListener(value => popup.emailText.text = value);
            popup.termsOfServiceToggle = Scenes.Toggle("TermsToggle", popup.mainPanel);
            GameObject terms = Scenes.Obj("TermsOfServiceButton", popup.mainPanel);
            TermsOfService termsOfService = terms.AddComponent<TermsOfService>();
            // Tapping the terms button calls TermsOfService's own callback; the conversion view
            // uses the same pairing.
            terms.AddComponent<Button>().onClick.AddListener(termsOfService.TermsOfServiceCallback);
            Scenes.Button("SubmitButton", popup.mainPanel, popup.SubmitEmail);
            Scenes.Button("CloseButton", popup.mainPanel, popup.Close);
        }

        static GameObject WebViewContainer(GameObject parent)
        {
            GameObject root = Scenes.Obj("WebViewContainer", parent);
            Size(root, PageWidth, PageHeight);
            WebViewManager manager = root.AddComponent<WebViewManager>();
            Scenes.Obj("WebViewObject", root).AddComponent<WebViewObject>();
            GameObject top = Scenes.Obj("ScreenContainer", root);
            top.AddComponent<ScreenContainer>();
            // The close button spans the page width and is 150 units tall, inside a
            // ScreenContainer separate from the overlay's.
            Button close = Scenes.Button("WebViewCloseButton", top, manager.CloseWebView);
            Size(close.gameObject, PageWidth, 150);
            return root;
        }

        // ---------------------------------------------------------------- world prefabs

        /// <summary>The prefabs a world instantiates into its weeks list, built once per scene.</summary>
        class WorldParts
        {
            /// <summary>
            /// Cache of built prefabs: each property builds its prefab on first read and returns
            /// the same object after that.
            /// </summary>
            GameObject week, countdown, fakeWeek, racer, emailRacer, emailWeek, bottom, bottomIPhoneX, stats, exercise, special;
            /// <summary>
            /// Reading Week builds it, and WeekView in turn reads Exercise and Special, so those
            /// are built then too; EmailWeek later reuses them.
            /// </summary>
            public GameObject Week => week ?? (week = Runtime.Prefab(WeekView));
            public GameObject Countdown => countdown ?? (countdown = Runtime.Prefab(CountdownView));
            public GameObject FakeWeek => fakeWeek ?? (fakeWeek = Runtime.Prefab(FakeWeekView));
            public GameObject Racer => racer ?? (racer = Runtime.Prefab(() => RacerView<RacerSection>("RacerSection").gameObject));
            public GameObject EmailRacer => emailRacer ?? (emailRacer = Runtime.Prefab(EmailRacerView));
            public GameObject EmailWeek => emailWeek ?? (emailWeek = Runtime.Prefab(EmailWeekView));
            public GameObject Bottom => bottom ?? (bottom = Runtime.Prefab(() => Plain("WeeksContainerBottom")));
            public GameObject BottomIPhoneX => bottomIPhoneX ?? (bottomIPhoneX = Runtime.Prefab(() => Plain("WeeksContainerBottomIPhoneX")));
            public GameObject Stats => stats ?? (stats = Runtime.Prefab(WorldStatsView));
            public GameObject Exercise => exercise ?? (exercise = Runtime.Prefab(ExerciseView));
            public GameObject Special => special ?? (special = Runtime.Prefab(SpecialView));

            GameObject WeekView()
            {
                GameObject root = Scenes.Obj("Week");
                Week week = root.AddComponent<Week>();
                Scenes.Label("Title", root, "");
                Patterns(root);
                root.AddComponent<Image>();
                week.separatorLine = Scenes.Obj("SeparatorLine", root);
                week.separatorLine.AddComponent<Image>();
                Scenes.Obj("Thumbnails", root);
                GameObject download = Scenes.Obj("DownloadSection", root);
                Button button = Scenes.Button("DownloadButton", download, week.OnDownloadButtonClickCallback);
                button.gameObject.AddComponent<Image>();
                week.downloadArrow = Scenes.Obj("DownloadArrow", button.gameObject);
                week.downloadArrow.AddComponent<Image>();
                week.downloadProgressBar = Scenes.Obj("DownloadProgressBar", button.gameObject);
                // The download progress bar starts empty.
                week.downloadProgressBar.AddComponent<Image>().fillAmount = 0;
                Scenes.Obj("Particles", root).AddComponent<ParticleSystem>();
                week.exerciseButtonPrefab = Exercise;
                week.specialExerciseButtonPrefab = Special;
                return root;
            }

            GameObject ExerciseView()
            {
                GameObject root = Scenes.Obj("ExerciseButton");
                root.AddComponent<ExerciseButton>();
                root.AddComponent<Image>();
                root.AddComponent<Button>();
                GameObject stars = Scenes.Obj("Stars", root);
                // Stars0 to Stars3 under a Stars holder, all left at normal scale.
                for (int i = 0; i < 4; i++) Scenes.Obj("Stars" + i, stars).AddComponent<Image>();
                return root;
            }

            GameObject SpecialView()
            {
                GameObject root = Scenes.Obj("SpecialExerciseButton");
                root.AddComponent<SpecialExerciseButton>();
                root.AddComponent<Image>();
                root.AddComponent<Button>();
                GameObject stars = Scenes.Obj("Stars", root);
                // Special buttons get four stars and five Locked markers, all collapsed by Hidden.
                for (int i = 0; i < 4; i++) Hidden(Scenes.Obj("Stars" + i, stars)).AddComponent<Image>();
                for (int i = 0; i < 5; i++) Hidden(Scenes.Obj("Locked" + i, stars)).AddComponent<Image>();
                return root;
            }

            GameObject CountdownView()
            {
                GameObject root = Scenes.Obj("WeekCountdown");
                root.AddComponent<WeekCountdown>();
                root.AddComponent<Image>();
                Patterns(root);
                GameObject countdown = Scenes.Obj("Countdown", root);
                countdown.AddComponent<Image>();
                Scenes.Label("Days", countdown, "");
                Scenes.LocalizedLabel("DaysLabel", countdown, "countdownDays");
                Scenes.LocalizedLabel("Message", root, "countdownMessage");
                return root;
            }

            GameObject FakeWeekView()
            {
                GameObject root = Scenes.Obj("FakeWeekWithSubscribeButton");
                FakeWeekWithSubscribeButton fake = root.AddComponent<FakeWeekWithSubscribeButton>();
                root.AddComponent<Image>();
                Button button = Scenes.Button("SubscribeWeekButton", root, fake.SubscribeButtonCallback);
                button.gameObject.AddComponent<Image>();
                Scenes.LocalizedLabel("Text", button.gameObject, "character_conversion_message");
                return root;
            }

            /// <summary>
            /// Shared layout for plain racer sections and the e-mail racer: background, two
            /// patterns, RacerButton, a thumbnail outline with a score label, and particles.
            /// </summary>
            static T RacerView<T>(string name) where T : RacerSection
            {
                GameObject root = Scenes.Obj(name);
                T racer = root.AddComponent<T>();
                root.AddComponent<Image>();
                Patterns(root);
                GameObject button = Scenes.Obj("RacerButton", root);
                button.AddComponent<Image>();
                button.AddComponent<Button>();
                GameObject outline = Scenes.Obj("ThumbnailOutline", root);
                outline.AddComponent<Image>();
                Scenes.Label("RacerScore", outline, "");
                Scenes.Obj("Outline", outline).AddComponent<Image>();
                Scenes.Obj("Particles", root).AddComponent<ParticleSystem>();
                return racer;
            }

            GameObject EmailRacerView()
            {
                EmailRacer racer = RacerView<EmailRacer>("EmailRacer");
                // RacerView made the RacerButton child; it is looked up by name here to fill the
                // field RacerView does not set.
                racer.racerButton = racer.transform.Find("RacerButton").gameObject;
                Button play = Scenes.Button("PlayButton", racer.gameObject, racer.PlayButtonCallback);
                play.gameObject.AddComponent<Image>();
                racer.playButton = play.gameObject;
                return racer.gameObject;
            }

            GameObject EmailWeekView()
            {
                GameObject weekObject = Scenes.Obj("EmailWeek");
                weekObject.AddComponent<Image>();
                EmailWeek week = weekObject.AddComponent<EmailWeek>();
                Scenes.LocalizedLabel("Title", weekObject, "bonusPuzzlesTitle");
                Scenes.Obj("Pattern1", weekObject).AddComponent<Image>();
                // ThumbnailsContainer starts collapsed while the separate Thumbnails object keeps
                // its scale.
                Hidden(Scenes.Obj("ThumbnailsContainer", weekObject));
                Scenes.Obj("Thumbnails", weekObject);
                Scenes.Obj("DownloadSection", weekObject);
                Scenes.Obj("Particles", weekObject).AddComponent<ParticleSystem>();
                Button play = Scenes.Button("PlayButton", weekObject, week.PlayButtonCallback);
                play.gameObject.AddComponent<Image>();
                week.playButton = play.gameObject;
                week.exerciseButtonPrefab = Exercise;
                week.specialExerciseButtonPrefab = Special;
                return weekObject;
            }

            GameObject WorldStatsView()
            {
                GameObject root = Scenes.Obj("WorldStats");
                WorldStats stats = root.AddComponent<WorldStats>();
                root.AddComponent<Image>();
                Scenes.Label("Title", root, "");
                GameObject panel = Scenes.Obj("Stats", root);
                GameObject average = Stat("AverageStars", panel, stats.AverageStarsButtonCallback);
                // AverageStars gets Star1 to Star3, each with a Fill image; ObjectsFound gets one
                // Fill under its Image child.
                for (int i = 1; i < 4; i++) Scenes.Obj("Fill", Scenes.Obj("Star" + i, average)).AddComponent<Image>();
                Stat("BestTime", panel, stats.BestTimeButtonCallback);
                Stat("PuzzlesPlayed", panel, stats.PuzzlesPlayedButtonCallback);
                GameObject found = Stat("ObjectsFound", panel, stats.ObjectsFoundButtonCallback);
                Scenes.Obj("Fill", Scenes.Obj("Image", found)).AddComponent<Image>();
                return root;
            }

            static GameObject Stat(string name, GameObject parent, UnityAction onClick)
            {
                // Each stat is a button whose click goes to its WorldStats callback, with an empty
                // Value label.
                GameObject stat = Scenes.Button(name, parent, onClick).gameObject;
                Scenes.Label("Value", stat, "");
                return stat;
            }

            /// <summary>The parts World.cs finds by name and the prefabs it instantiates.</summary>
            public T WorldPage<T>(string name) where T : World
            {
                GameObject root = Scenes.Obj(name);
                // The page is one full page in size, matching the pager's snap distance.
                Size(root, PageWidth, PageHeight);
                T world = root.AddComponent<T>();
                Scenes.Obj("DefaultBackground", root).AddComponent<Image>();
                Image background = Scenes.Obj("Background", root).AddComponent<Image>();
                Scenes.Obj("ReverseBackground", background.gameObject).AddComponent<Image>();
                Scenes.Obj("LeftBg", root).AddComponent<Image>();
                Scenes.Obj("RightBg", root).AddComponent<Image>();
                GameObject decoration = Scenes.Obj("SeasonalBinDecoration", root);
                decoration.AddComponent<Image>();
                SeasonalImage seasonal = decoration.AddComponent<SeasonalImage>();
                seasonal.spriteName = "seasonal_decorations_0";
                world.seasonalBinDecoration = decoration;

                // The character: tapping it plays a tap animation and a message in its balloon.
                GameObject character = Scenes.Obj("Character", root);
                character.transform.localPosition = new Vector3(0, 400, 0);
                Character characterComponent = character.AddComponent<Character>();
                // A fully transparent Image gives the Character's button something to be hit on
                // without drawing anything.
                character.AddComponent<Image>().color = new Color(0, 0, 0, 0);
                character.AddComponent<Button>().onClick.AddListener(characterComponent.OnClick);
                // The speech balloon starts collapsed and carries a BoneFollowerGraphic.
                GameObject balloon = Hidden(Scenes.Obj("Balloon", character));
                balloon.AddComponent<Image>();
                balloon.AddComponent<BoneFollowerGraphic>();
                Scenes.Label("Text", balloon, "");
                world.character = character;

                Scenes.Label("Message", root, "");
                Button update = Scenes.Button("UpdateButton", root, world.UpdateButtonCallback);
                // The update button starts collapsed at y 600.
                Hidden(update.gameObject).transform.localPosition = new Vector3(0, 600, 0);

                for (int i = 1; i <= 3; i++) Scenes.Obj("LevelUpParticles" + i, root).AddComponent<ParticleSystem>();
                // The particle systems are fetched back by name after the loop creates them.
                world.levelUpParticleEffect1 = root.transform.Find("LevelUpParticles1").GetComponent<ParticleSystem>();
                world.levelUpParticleEffect2 = root.transform.Find("LevelUpParticles2").GetComponent<ParticleSystem>();
                world.levelUpParticleEffect3 = root.transform.Find("LevelUpParticles3").GetComponent<ParticleSystem>();

                // The vertical list of week bins; drags on it go through PassDrag, and the first
                // one stops the bob (the EventTrigger gets its entry in World.Start).
                GameObject weeks = Scenes.Obj("Weeks", root);
                // The weeks list sits 200 units below the page centre and is itself a full page
                // tall.
                weeks.transform.localPosition = new Vector3(0, -200, 0);
                Size(weeks, PageWidth, PageHeight);
                ScrollRect scroll = weeks.AddComponent<ScrollRect>();
                scroll.horizontal = false;
                GameObject content = Scenes.Obj("WeeksContent", weeks);
                scroll.content = content.GetComponent<RectTransform>();
                content.AddComponent<VerticalLayoutGroup>();
                content.AddComponent<EventTrigger>();
                content.AddComponent<PassDrag>();
                world.weeksContent = content;
                // TopLabel is the first child of the weeks content and starts collapsed; clicking
                // it scrolls the list up.
                GameObject topLabel = Hidden(Scenes.Obj("TopLabel", content));
                topLabel.AddComponent<Image>();
                topLabel.AddComponent<Button>().onClick.AddListener(world.ScrollUp);
                Scenes.Obj("TopLabelPattern1", topLabel).AddComponent<Image>();
                Scenes.Obj("TopLabelPattern2", topLabel).AddComponent<Image>();
                Scenes.Obj("TopLabelArrows", topLabel).AddComponent<Image>();

                // Every world page of this scene gets the same cached prefabs.
                world.weekPrefab = Week;
                world.countdownPrefab = Countdown;
                world.fakeWeekPrefab = FakeWeek;
                world.racerSectionPrefab = Racer;
                world.weeksContainerBottomPrefab = Bottom;
                world.worldStatsPrefab = Stats;
                return world;
            }

            /// <summary>World 0: the e-mail racer and week, and the special weeks of the offers.</summary>
            public GameObject EmailWorldPage()
            {
                // The e-mail world is a normal page built with EmailAndSeasonalWorld instead of
                // World, plus its own prefabs.
                EmailAndSeasonalWorld world = WorldPage<EmailAndSeasonalWorld>("EmailWorld");
                world.emailRacerPrefab = EmailRacer;
                // The special-week prefab is the same object as the ordinary week prefab.
                world.weekSpecialPrefab = Week;
                world.emailWeekPrefab = EmailWeek;
                world.bottomPanelIPhoneXFixer = BottomIPhoneX;
                GameObject content = world.weeksContent;

                // BottomPanel is added inside the weeks content after TopLabel and starts
                // collapsed.
                world.bottomPanel = Hidden(Scenes.Obj("BottomPanel", content));
                world.bottomPanel.AddComponent<Image>();
                return world.gameObject;
            }
        }

        /// <summary>The offer nested in the conversion world: subscribe, restore, terms of service.</summary>
        static GameObject ConversionView()
        {
            GameObject root = Scenes.Obj("ConversionWorld");
            // The component receives the dialog, the title, both platform price items and the
            // terms object, all under one root.
            ConversionWorldWithPopup conversion = root.AddComponent<ConversionWorldWithPopup>();
            GameObject dialog = Scenes.Obj("Dialog", root);
            conversion.dialogReference = dialog.transform;
            conversion.title = Scenes.Label("Title", dialog, "Try all the puzzles free for $1 days");
            // Both the iOS and the Android price items are built on every platform.
            conversion.priceItemIOS = Scenes.Obj("PriceItemIOS", dialog).transform;
            Scenes.Label("Text", conversion.priceItemIOS.gameObject, "then $1 a month");
            conversion.priceItemAndroid = Scenes.Obj("PriceItemAndroid", dialog).transform;
            Scenes.Label("Text", conversion.priceItemAndroid.gameObject, "then $1 a month");
            Button subscribe = Scenes.Button("SubscribeButton", dialog, conversion.SubscribeButtonCallback);
            Scenes.LocalizedLabel("Text", subscribe.gameObject, "startFreeTrial");
            Button restore = Scenes.Button("RestorePurchaseButton", dialog, conversion.RestoreButtonCallback);
            Scenes.LocalizedLabel("Text", restore.gameObject, "restorePurchases");
            GameObject terms = Scenes.Obj("TermsAndConditions", root);
            conversion.termsAndConditionsReference = terms.transform;
            TermsOfService termsOfService = terms.AddComponent<TermsOfService>();
            terms.AddComponent<Button>().onClick.AddListener(termsOfService.TermsOfServiceCallback);
            Scenes.LocalizedLabel("Text", terms, "termsOfService");
            return root;
        }

        // ---------------------------------------------------------------- helpers

        static void Patterns(GameObject root)
        {
            Scenes.Obj("Pattern1", root).AddComponent<Image>();
            Scenes.Obj("Pattern2", root).AddComponent<Image>();
        }

        static GameObject Plain(string name)
        {
            GameObject root = Scenes.Obj(name);
            root.AddComponent<Image>();
            return root;
        }

        static GameObject Hidden(GameObject go)
        {
            // Zero scale hides the object while it stays active, so its scripts keep running,
            // unlike with SetActive(false); show prints such objects with (scale 0).
            go.transform.localScale = Vector3.zero;
            return go;
        }

        static void Size(GameObject go, float width, float height)
        {
            // Expects the object to carry a RectTransform; width and height are set through
            // sizeDelta.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        }
    }
}
