// The game's scenes in build order, built as the editor's scene files would hold them.
using gardador.Pooling;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Each scene is registered as a builder callback. The builders read the prefabs' fields only
    /// when they run, not at registration.
    /// </summary>
    class Scenes
    {
        readonly Prefabs prefabs;
        readonly bool touch;

        /// <summary>
        /// The scenes are registered in the order Splash, Menu, LoadingScreen, ArenaGame,
        /// VersusGame.
        /// </summary>
        public Scenes(Prefabs prefabs, bool touch)
        {
            this.prefabs = prefabs;
            this.touch = touch;
            EngineHost.AddScene("Splash", Splash);
            EngineHost.AddScene("Menu", Menu);
            EngineHost.AddScene("LoadingScreen", Loading);
            // The lambdas fix the GameManager type and the object name for the two game scenes,
            // which share one builder.
            EngineHost.AddScene("ArenaGame", () => Game<ArenaGame>("ArenaGame"));
            EngineHost.AddScene("VersusGame", () => Game<VersusGame>("VersusGame"));
        }

        /// <summary>
        /// Every scene builder calls this exactly once, so each scene gets one EventSystem and one
        /// camera tagged MainCamera.
        /// </summary>
        static Camera Basics(Transform parent = null)
        {
            Make.Add<EventSystem>("EventSystem", parent);
            return Make.Camera("Main Camera", parent, true);
        }

        void Splash()
        {
            var splash = Make.Add<SplashScreen>("SplashScreen", null, true);
            Basics(splash.transform);
            splash.loadingText = Make.Text("LoadingText", splash.transform);
        }

        /// <summary>
        /// Unlike the splash, the loading text is fixed at build time and is not stored on the
        /// screen component.
        /// </summary>
        void Loading()
        {
            var loading = Make.Add<LoadingScreen>("LoadingScreen", null, true);
            Basics(loading.transform);
            Make.Text("LoadingText", loading.transform, "LOADING...");
        }

        void Game<T>(string name) where T : GameManager
        {
            Camera camera = Basics();
            camera.gameObject.AddComponent<CaptureScreen>();
            // From (0, 4, 5), the direction (0, -3, -5) points at (0, 1, 0). That puts the camera
            // (0, 3, 5) from that point, which is the level's cameraBounds offset.
            camera.transform.position = new Vector3(0, 4, 5);
            camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -3, -5));
            var game = Make.Add<T>(name);
            game.characterPrefab = prefabs.character;
            game.hudPrefab = prefabs.hud;
        }

        void Menu()
        {
            Camera camera = Basics();
            camera.gameObject.AddComponent<CaptureScreen>();

            var services = Make.Add<GameServices>("GameServices");
            services.weaponPickupHighlightMaterial = prefabs.highlight;
            // The touch flag passed to the constructor ends up only here.
            services.useTouchscreenControls = touch;
            Make.Add<StatisticsManager>("StatisticsManager");
            Make.Add<PlayerLevel>("PlayerLevel");
            Outfits(Make.Add<OutfitManager>("OutfitManager"));

            var audio = Make.Add<AudioManager>("AudioManager");
            // The name "Audio" matches the pool category that holds the audio object prefab,
            // registered below.
            audio.audioObjectPoolName = "Audio";
            // Index 0, "Music", gets a 120 s clip, which is 960000 samples at 8000 Hz. The other
            // five categories get 0.5 s clips of 4000 samples each.
            string[] categories = { "Music", "Punch", "Grunt", "CharacterHit", "WeaponHit", "Blabber" };
            audio.audioCategories = new AudioManager.AudioCategory[categories.Length];
            for (int i = 0; i < categories.Length; i++)
                audio.audioCategories[i] = new AudioManager.AudioCategory { name = categories[i], clips = new[] { Make.Clip(categories[i], i == 0 ? 120f : 0.5f) } };

            var pooling = Make.Add<PoolingManager>("PoolingManager");
            // Each category holds one pool, and that pool is named after its prefab's object name.
            PoolingManager.ObjectPoolCategory Pool(string name, PoolableObject prefab) => new PoolingManager.ObjectPoolCategory
            {
                name = name,
                pools = new[] { new PoolingManager.ObjectPool { name = prefab.name, prefab = prefab } }
            };
            // The field is set by reflection because it is not public. If no field is named
            // exactly "categories", GetField returns null and SetValue throws.
            Make.Set(pooling, "categories", new[] { Pool("Audio", prefabs.audioObject), Pool("WeaponEffects", prefabs.hitEffect) });

            Make.Add<LevelManager>("LevelManager").levels = prefabs.levels;
            Make.Add<SteamUniqueSellingPoints>("SteamUniqueSellingPoints").points =
                new[] { "RAGDOLL BRAWLS", "FIGHT WAVES OF ENEMIES", "PLAY WITH A FRIEND", "DRESS UP YOUR FIGHTER" };

            var menu = Make.Add<MainMenu>("MainMenu", null, true);
            Transform m = menu.transform;
            // Every group opens at position 0. Only the main group starts in the Opened state.
            MenuRibbonGroup Group(string name, bool open)
            {
                var g = Make.Add<MenuRibbonGroup>(name, m, true);
                g.openPosition = 0;
                g.state = open ? MenuRibbon.RibbonState.Opened : MenuRibbon.RibbonState.Closed;
                return g;
            }
            menu.mainMenu = Group("MainRibbons", true);
            menu.levelSelectionMenu = Group("LevelRibbons", false);
            menu.characterEditorMenu = Group("EditorRibbons", false);
            menu.exitGameMenu = Group("ExitRibbons", false);

            var customizer = Make.Add<CharacterCustomizer>("CharacterCustomizer");
            var levelSelection = Make.Add<LevelSelection>("LevelSelection", m, true);
            var quality = Make.Add<QualitySettingsSetter>("Quality", m, true);
            var volume = Make.Add<VolumeSetter>("Volume", m, true);
            var credits = Make.Add<CreditsPanel>("Credits", m, true);

            var modes = Make.Obj("ModeButtons", menu.mainMenu.transform, true);
            var play = Make.Obj("PlayButtons", menu.mainMenu.transform, true);
            // Index 0 is the mode buttons and index 1 is the play buttons. The mode buttons pass 1
            // to ShowMainMenuButtonGroup and BACK passes 0.
            menu.mainMenuButtonGroups = new[] { modes, play };
            string[] modeNames = { "SINGLE", "COOP", "VERSUS" };
            // SINGLE, COOP and VERSUS pass 0, 1 and 2. Each button gets two listeners, added in
            // this order: SetGameMode, then the switch to the play buttons.
            for (int i = 0; i < 3; i++)
            {
                var b = Make.Button(modeNames[i], modes.transform, menu, "SetGameMode", i);
                Make.Wire(b.onClick, menu, "ShowMainMenuButtonGroup", 1);
            }
            // OUTFITS holds four listeners: open the editor, enable the customizer, show item list
            // 0 (the skin list), and notify the hover hint.
            var outfits = Make.Button("OUTFITS", modes.transform, menu, "ShowCharacterEditor");
            Make.Wire(outfits.onClick, customizer, "SetEnabled", true);
            Make.Wire(outfits.onClick, customizer, "ShowItemList", 0);
            var hover = outfits.gameObject.AddComponent<HoverTutorial>();
            hover.tutorialObject = Make.Text("OutfitsHint", modes.transform, "DRESS UP YOUR FIGHTER!").gameObject;
            Make.Wire(outfits.onClick, hover, "OnTargetInteract");
            Make.Button("QUALITY", modes.transform, quality, "Toggle");
            Make.Button("VOLUME", modes.transform, volume, "Toggle");
            Make.Button("CREDITS", modes.transform, credits, "Toggle");
            Make.Button("EXIT", modes.transform, menu, "ShowExitConfirmation");
            // Like the outfit entry, this button is made without a target and wired after its
            // GetMobileButton exists.
            var mobile = Make.Button("GET MOBILE", modes.transform).gameObject.AddComponent<GetMobileButton>();
            mobile.url = "https://play.google.com/store/apps/details?id=com.lanrato.program";
            Make.Wire(mobile.GetComponent<Button>().onClick, mobile, "OnClick");
            mobile.gameObject.AddComponent<DisableOnIOS>();
            // The generic overload returns the BrowserButton itself, so its url can be set
            // directly. No listener is wired here.
            Make.Button<BrowserButton>("WEBSITE", modes.transform).url = "https://lanrato.com";
            Make.Button("GREENLIGHT", modes.transform, menu, "OpenGreenlightPage");

            Make.Button("PLAY", play.transform, menu, "StartGame");
            Make.Button("LEVELS", play.transform, menu, "ShowLevelSelection");
            Make.Button("SANDBOX", play.transform, menu, "StartSandbox");
            Make.Button("BACK", play.transform, menu, "ShowMainMenuButtonGroup", 0);

            var levelButton = Make.Button("LEVEL", menu.levelSelectionMenu.transform, levelSelection, "ShowLevelList");
            // The button's label Text is handed to LevelSelection, so that object sets what the
            // button shows.
            levelSelection.levelButtonText = levelButton.GetComponentInChildren<Text>();
            levelSelection.selectOnClose = levelButton;
            levelSelection.blackFade = Make.Add<Image>("BlackFade", m, true);
            levelSelection.levelList = Make.Obj("LevelList", menu.levelSelectionMenu.transform, true);
            // BACK hides the level list first, then returns to the main menu.
            var levelBack = Make.Button("BACK", menu.levelSelectionMenu.transform, levelSelection, "HideLevelList");
            Make.Wire(levelBack.onClick, menu, "ShowMain");
            var levelList = Make.Add<UpdateLevelList>("LevelListBuilder", m);
            levelList.entryPrefab = prefabs.entry;
            // The list builder fills the same LevelList object that LevelSelection holds.
            levelList.contentList = levelSelection.levelList.transform;

            Transform editor = menu.characterEditorMenu.transform;
            // The customizer uses the menu scene's main camera.
            customizer.viewCamera = camera;
            customizer.characterPrefabs = prefabs.previews;
            // Indices 0 to 4 follow the order of itemLists below: SKIN to SkinList, HAT to
            // HatList, FACE to FaceList, TOP to TopList, and BOTTOM to PantsList.
            customizer.skinsButton = Make.Button("SKIN", editor, customizer, "ToggleItemList", 0);
            customizer.hatButton = Make.Button("HAT", editor, customizer, "ToggleItemList", 1);
            customizer.faceButton = Make.Button("FACE", editor, customizer, "ToggleItemList", 2);
            customizer.topButton = Make.Button("TOP", editor, customizer, "ToggleItemList", 3);
            customizer.bottomButton = Make.Button("BOTTOM", editor, customizer, "ToggleItemList", 4);
            Make.Button("PLAYER 1", editor, customizer, "SetTarget", 0);
            Make.Button("PLAYER 2", editor, customizer, "SetTarget", 1);
            // DONE closes the editor, disables the customizer and hides every item list, in that
            // order.
            var done = Make.Button("DONE", editor, menu, "HideCharacterEditor");
            Make.Wire(done.onClick, customizer, "SetEnabled", false);
            Make.Wire(done.onClick, customizer, "HideAllLists");
            var lists = Make.Add<UpdateOutfitLists>("OutfitListBuilder", editor);
            lists.entryPrefab = prefabs.entry;
            string[] listNames = { "SkinList", "HatList", "FaceList", "TopList", "PantsList" };
            customizer.itemLists = new GameObject[5];
            var contents = new Transform[5];
            // Each list object holds a "Content" child. The outfit list builder fills those
            // children, and the scroller on each list tracks the same child.
            for (int i = 0; i < 5; i++)
            {
                customizer.itemLists[i] = Make.Obj(listNames[i], editor, true);
                contents[i] = Make.Obj(listNames[i] + "Content", customizer.itemLists[i].transform, true).transform;
            }
            lists.skinList = contents[0]; lists.hatList = contents[1]; lists.faceList = contents[2]; lists.topList = contents[3]; lists.pantsList = contents[4];
            for (int i = 0; i < 5; i++) customizer.itemLists[i].AddComponent<ScrollToFollowSelection>().contentRoot = contents[i].gameObject;

            Make.Button("YES", menu.exitGameMenu.transform, menu, "ExitGame");
            Make.Button("NO", menu.exitGameMenu.transform, menu, "ShowMain");

            // LOW passes 0 and HIGH passes 5 to SetQuality.
            Make.Button("LOW", quality.transform, quality, "SetQuality", 0);
            Make.Button("HIGH", quality.transform, quality, "SetQuality", 5);
            // Slider listeners are wired without an argument, so Wire takes its no-argument
            // overload.
            Slider Slider(string name, string method)
            {
                var s = Make.Add<Slider>(name, volume.transform, true);
                Make.Wire(s.onValueChanged, volume, method);
                return s;
            }
            volume.sfxSlider = Slider("SFX", "OnSFXChanged");
            volume.musicSlider = Slider("MUSIC", "OnMusicChanged");
            // The credits button passes a fixed string argument, and the panel starts inactive.
            Make.Button("OPEN SITE", credits.transform, credits, "OpenUrl", "https://lanrato.com/credits");
            credits.gameObject.SetActive(false);

            var banner = Make.Add<SteamBanner>("SteamBanner", m, true);
            banner.offside = 800f;
            banner.transitionSpeed = 800f;
            banner.texts = new[] { Make.Text("Point1", banner.transform), Make.Text("Point2", banner.transform) };
            banner.voteNowText = Make.Text("VoteNow", banner.transform, "VOTE NOW!");
            // Text scale runs from 1 at time 0 to 1.2 at time 1.
            banner.textScaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1.2f));
            Make.Button("VOTE", banner.transform, banner, "OnBannerClick");

            var progress = Make.Add<PlayerProgressView>("PlayerProgress", m, true);
            progress.levelLabel = Make.Text("PlayerLevelLabel", progress.transform);
            progress.progressBar = Make.Add<Image>("PlayerProgressBar", progress.transform, true);
        }

        void Outfits(OutfitManager outfits)
        {
            // Each part's texture and preview colour come from the same colour. Skin textures are
            // 256 square and clothing textures 128.
            OutfitManager.OutfitPartInfo Part(string name, OutfitManager.OutfitPartType type, Color color, int size, int unlockLevel) =>
                new OutfitManager.OutfitPartInfo { name = name, type = type, texture = Make.Texture(name, color, size), previewColor = color, unlockLevel = unlockLevel };
            outfits.skins = new[]
            {
                Part("PALE", OutfitManager.OutfitPartType.Skin, new Color(1f, 0.85f, 0.75f), 256, 1),
                Part("TAN", OutfitManager.OutfitPartType.Skin, new Color(0.8f, 0.6f, 0.4f), 256, 1),
                Part("DARK", OutfitManager.OutfitPartType.Skin, new Color(0.4f, 0.25f, 0.15f), 256, 1)
            };
            outfits.shirts = new[]
            {
                Part("SUIT", OutfitManager.OutfitPartType.Torso, new Color(0.2f, 0.2f, 0.25f), 128, 4),
                Part("T-SHIRT", OutfitManager.OutfitPartType.Torso, Color.red, 128, 1),
                Part("HOODIE", OutfitManager.OutfitPartType.Torso, Color.green, 128, 1)
            };
            outfits.pants = new[]
            {
                Part("JEANS", OutfitManager.OutfitPartType.Legs, Color.blue, 128, 1),
                Part("SHORTS", OutfitManager.OutfitPartType.Legs, Color.yellow, 128, 2)
            };
            // Each entry copies its fields from the prop prefab, and the rotation is whatever that
            // prefab holds.
            OutfitManager.OutfitPropInfo Prop(OutfitProp prop) => new OutfitManager.OutfitPropInfo
            { name = prop.friendlyName, type = prop.partType, prop = prop, unlockLevel = prop.unlockLevel, offset = prop.offset, rotation = prop.rotation };
            // Only the first two props of each prefab array are used.
            outfits.hats = new[] { Prop(prefabs.hats[0]), Prop(prefabs.hats[1]) };
            outfits.faceProps = new[] { Prop(prefabs.faceProps[0]), Prop(prefabs.faceProps[1]) };
        }
    }
}
