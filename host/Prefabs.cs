// The prefabs that the scenes refer to, built as the editor's prefab files would hold them.
using gardador.Pooling;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Built once, in the constructor, and then read field by field by Scenes. The scene builders
    /// copy these references into their components.
    /// </summary>
    class Prefabs
    {
        public Character character;
        public CharacterOutfit[] previews;
        public Hud hud;
        public Level[] levels;
        public OutfitListEntry entry;
        public OutfitProp[] hats, faceProps;
        public PoolableObject audioObject, hitEffect;
        /// <summary>
        /// As a field initializer, this material is created before the constructor body runs, and
        /// so outside the MakePrefab callback.
        /// </summary>
        public Material highlight = Make.Material("WeaponHighlight", Color.yellow);

        public Prefabs()
        {
            // Every other field is assigned inside this callback, so those fields hold values only
            // once MakePrefab has run it.
            EngineHost.MakePrefab(() =>
            {
                character = Character("Character", false);
                // Both previews are peaceful characters. The array holds their CharacterOutfit
                // components, not the Character components.
                previews = new[] { Character("Preview 1", true).GetComponent<CharacterOutfit>(), Character("Preview 2", true).GetComponent<CharacterOutfit>() };
                hud = Hud();
                // ARENA needs unlock level 1 and ROOFTOP needs level 3. This array, in this order,
                // becomes LevelManager.levels in the menu scene.
                levels = new[] { Level("ARENA", 1, new Color(0.5f, 0.5f, 0.5f)), Level("ROOFTOP", 3, Color.blue) };
                entry = Entry();
                // Scenes.Outfits reads indices 0 and 1 of both hats and faceProps, so each array
                // must keep at least two entries.
                hats = new[] { Prop("CAP", OutfitManager.OutfitPartType.Head, 1), Prop("CROWN", OutfitManager.OutfitPartType.Head, 4) };
                faceProps = new[] { Prop("GLASSES", OutfitManager.OutfitPartType.Face, 1), Prop("MUSTACHE", OutfitManager.OutfitPartType.Face, 3) };
                // No PoolableObject is added here; it is only read back after adding AudioObject.
                // audioObject is therefore non-null only if adding AudioObject brings a
                // PoolableObject with it.
                audioObject = Make.Obj("AudioObject").AddComponent<AudioObject>().GetComponent<PoolableObject>();
                // The hit effect adds its PoolableObject explicitly and gives it a lifetime of 1.
                hitEffect = Make.Obj("HitEffect").AddComponent<ParticleSystem>().gameObject.AddComponent<PoolableObject>();
                hitEffect.lifetime = 1f;
                return 0;
            });
        }

        /// <summary>
        /// The root carries Character, CharacterOutfit, CharacterStats and FaceController, and
        /// fourteen body parts hang off it as child rigidbodies. The peaceful flag is the only
        /// thing that differs between the fighting character and the previews.
        /// </summary>
        static Character Character(string name, bool peaceful)
        {
            var root = new GameObject(name);
            var character = root.AddComponent<Character>();
            var outfit = root.AddComponent<CharacterOutfit>();
            character.stats = root.AddComponent<CharacterStats>();
            var face = character.face = root.AddComponent<FaceController>();
            character.isPeaceful = peaceful;
            // Each part is a child of the root at local (x, y, 0) with a sphere collider and a
            // CharacterPart. It returns the Rigidbody, which is what the Character fields hold.
            Rigidbody Part(string part, float x, float y, float radius, float hardness = 1f)
            {
                var go = Make.Obj(part, root.transform, false, x, y);
                go.AddComponent<SphereCollider>().radius = radius;
                go.AddComponent<CharacterPart>().hardness = hardness;
                return go.AddComponent<Rigidbody>();
            }
            character.hip = Part("Hip", 0, 1f, 0.12f);
            character.spine0 = Part("Spine0", 0, 1.25f, 0.1f);
            character.spine1 = Part("Spine1", 0, 1.5f, 0.1f);
            character.head = Part("Head", 0, 1.85f, 0.15f);
            character.legUpperLeft = Part("LegUpperLeft", -0.15f, 0.75f, 0.1f);
            character.legLowerLeft = Part("LegLowerLeft", -0.15f, 0.3f, 0.1f);
            character.legUpperRight = Part("LegUpperRight", 0.15f, 0.75f, 0.1f);
            character.legLowerRight = Part("LegLowerRight", 0.15f, 0.3f, 0.1f);
            character.armUpperLeft = Part("ArmUpperLeft", -0.4f, 1.5f, 0.1f);
            character.armLowerLeft = Part("ArmLowerLeft", -0.65f, 1.5f, 0.1f);
            // Hands get hardness 2, twice the default of 1 that every other part uses.
            character.handLeft = Part("HandLeft", -0.9f, 1.5f, 0.1f, 2f);
            character.armUpperRight = Part("ArmUpperRight", 0.4f, 1.5f, 0.1f);
            character.armLowerRight = Part("ArmLowerRight", 0.65f, 1.5f, 0.1f);
            character.handRight = Part("HandRight", 0.9f, 1.5f, 0.1f, 2f);
            // The joint is added on body's object and connected to `to`. Only the slerp drive's
            // position spring, 200, is set; every other joint setting keeps its default.
            ConfigurableJoint Joint(Rigidbody body, Rigidbody to)
            {
                var j = body.gameObject.AddComponent<ConfigurableJoint>();
                j.connectedBody = to;
                j.slerpDrive = new JointDrive { positionSpring = 200f };
                return j;
            }
            // Just four joints are made, all of them stored as armDefenseJoints: each upper arm to
            // spine1, and each lower arm to its upper arm. Legs, hands, head and spine get no
            // joints in this method.
            character.armDefenseJoints = new[] { Joint(character.armUpperLeft, character.spine1), Joint(character.armLowerLeft, character.armUpperLeft),
                Joint(character.armUpperRight, character.spine1), Joint(character.armLowerRight, character.armUpperRight) };

            // No mesh is assigned to the renderer; only its material is set.
            var body = Make.Add<SkinnedMeshRenderer>("Body", root.transform);
            body.sharedMaterial = Make.Material("Body", Color.white);
            // The chained assignment makes Character and CharacterOutfit share one renderer
            // instance.
            character.bodyRenderer = outfit.bodyRenderer = body;
            character.playerMarkerMaterial = Make.Material("PlayerMarker", Color.white);
            // Face pieces and face particles are parented to the head part, so they move with the
            // head's rigidbody.
            Transform head = character.head.transform;
            // The dizzy particles sit 0.3 above the head's centre.
            character.unconsciousParticles = Make.Particles("Dizzy", head, 0, 0.3f);
            face.leftUpperLid = Make.Obj("LeftUpperLid", head).transform;
            face.leftLowerLid = Make.Obj("LeftLowerLid", head).transform;
            face.rightUpperLid = Make.Obj("RightUpperLid", head).transform;
            face.rightLowerLid = Make.Obj("RightLowerLid", head).transform;
            face.jaw = Make.Obj("Jaw", head, false, 0, -0.1f).transform;
            face.leftEye = Make.Obj("LeftEye", head, false, -0.05f, 0.03f, 0.12f).transform;
            face.rightEye = Make.Obj("RightEye", head, false, 0.05f, 0.03f, 0.12f).transform;
            face.upperOpen = 10f; face.upperClosed = 80f; face.lowerOpen = 10f; face.lowerClosed = 60f;
            face.noseBleedParticles = Make.Particles("NoseBleed", head, 0, 0, 0.15f);
            face.bloodDrops = Make.Particles("BloodDrops", head, 0, 0, 0.15f);
            face.droolParticles = Make.Particles("Drool", head, 0, -0.1f, 0.15f);
            face.voiceVisualization = Make.Particles("Voice", head, 0, -0.1f, 0.2f);

            // The pickup sphere is a trigger, so it reports overlaps without pushing objects. Its
            // radius of 0.8 is centred 0.4 above the root, and its collector's owner is this
            // character.
            var pickup = Make.Obj("Pickup", root.transform, false, 0, 0.4f);
            var trigger = pickup.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 0.8f;
            pickup.AddComponent<PickupCollector>().owner = character;
            // The shadow follows the hip part rather than the root, which does not move with the
            // ragdoll parts.
            var shadow = Make.Add<BlobShadow>("Shadow", root.transform);
            shadow.target = character.hip.transform;
            shadow.height = 0.01f;
            return character;
        }

        /// <summary>
        /// The HUD root is a UI object with no parent. Every menu and control it holds is created
        /// as its child.
        /// </summary>
        static Hud Hud()
        {
            var hud = Make.Add<Hud>("Hud", null, true);
            Transform t = hud.transform;
            hud.fadeMask = Make.Add<Image>("FadeMask", t, true);
            hud.entryFadeMask = Make.Add<Image>("EntryFadeMask", t, true);
            // Four status indicators are made, named Status1 to Status4. Each starts inactive.
            hud.playerStatusIndicators = new PlayerStatusIndicator[4];
            for (int i = 0; i < 4; i++)
            {
                var psi = hud.playerStatusIndicators[i] = Make.Add<PlayerStatusIndicator>("Status" + (i + 1), t, true);
                psi.healthBar = Make.Add<Image>("Health", psi.transform, true);
                psi.staminaBar = Make.Add<Image>("Stamina", psi.transform, true);
                psi.scoreView = Make.Text("Score" + (i + 1), psi.transform);
                psi.gameObject.SetActive(false);
            }
            hud.touchscreenInputs = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                var handler = Make.Add<TouchscreenInputHandler>("TouchInput" + (i + 1), t, true);
                // Handlers 0 and 1 control player 0, and handler 2 controls player 1 (i == 2 ? 1 :
                // 0).
                handler.playerIndex = i == 2 ? 1 : 0;
                var joystick = handler.joystick = Make.Add<OnScreenJoystick>("Joystick", handler.transform, true);
                joystick.transform.localPosition = new Vector3(100, 100, 0);
                joystick.background = joystick.gameObject.AddComponent<Image>();
                joystick.foreground = Make.Add<Image>("Knob", joystick.transform, true);
                // The four action buttons call methods on their own handler, with no argument.
                Make.Button("PUNCH L", handler.transform, handler, "PunchLeft");
                Make.Button("PUNCH R", handler.transform, handler, "PunchRight");
                Make.Button("JUMP", handler.transform, handler, "Jump");
                Make.Button("BLOCK", handler.transform, handler, "Block");
                hud.touchscreenInputs[i] = handler.gameObject;
            }
            hud.gameTimer = Make.Text("Timer", t);

            hud.pauseMenu = Make.Add<MenuRibbonGroup>("PauseMenu", t, true);
            // RESUME is both the pause menu's default button and wired to the HUD's PauseGame.
            hud.pauseMenuDefaultButton = Make.Button("RESUME", hud.pauseMenu.transform, hud, "PauseGame");
            Make.Button("EXIT", hud.pauseMenu.transform, hud, "ExitToMenu");

            hud.gameOverMenu = Make.Add<MenuRibbonGroup>("GameOverMenu", t, true);
            // The game-over group holds two ribbons. The score ribbon carries a ResultViewer with
            // two labels and a level-up panel that starts hidden, and the buttons ribbon carries
            // RETRY and MENU.
            var screen = hud.gameOverMenu.gameObject.AddComponent<GameOverScreen>();
            screen.scoreView = Make.Add<MenuRibbon>("ScoreRibbon", hud.gameOverMenu.transform, true);
            var results = Make.Add<ResultViewer>("Results", screen.scoreView.transform, true);
            results.ribbon = screen.scoreView;
            results.labels = new[] { Make.Text("Result1", results.transform), Make.Text("Result2", results.transform) };
            results.levelUpUI = Make.Add<LevelUpUI>("LevelUp", results.transform, true);
            results.levelUpUI.progressBar = Make.Add<Image>("Progress", results.levelUpUI.transform, true);
            results.levelUpUI.levelText = Make.Text("LevelText", results.levelUpUI.transform);
            results.levelUpUI.gameObject.SetActive(false);
            screen.buttonsView = Make.Add<MenuRibbon>("ButtonsRibbon", hud.gameOverMenu.transform, true);
            hud.gameOverDefaultButton = Make.Button("RETRY", screen.buttonsView.transform, hud, "Retry");
            Make.Button("MENU", screen.buttonsView.transform, hud, "ExitToMenu");
            // The replay ribbon with its two buttons starts inactive.
            hud.everyplayRibbon = Make.Obj("EveryplayRibbon", t, true);
            Make.Button("SHARE", hud.everyplayRibbon.transform, hud, "ShareReplay");
            Make.Button("WATCH", hud.everyplayRibbon.transform, hud, "WatchReplay");
            hud.everyplayRibbon.SetActive(false);
            // Two tutorials are made, with playerIndex 0 and 1, each with its own fixed
            // instruction text.
            for (int i = 0; i < 2; i++)
            {
                var tutorial = Make.Add<WebplayerTutorial>("Tutorial" + (i + 1), t, true);
                tutorial.playerIndex = i;
                Make.Text("TutorialText" + (i + 1), tutorial.transform, "PLAYER " + (i + 1) + ": MOVE, PUNCH LEFT AND RIGHT, JUMP");
            }
            return hud;
        }

        /// <summary>
        /// The level root takes the level's name. The base material, built from that name and
        /// colour, is shared by the floor, wall, pillar and bat mesh.
        /// </summary>
        static Level Level(string name, int unlockLevel, Color color)
        {
            var level = Make.Add<Level>(name);
            Transform t = level.transform;
            level.baseMaterial = Make.Material(name, color);
            // The lightmap is a 4×4 plain white texture.
            level.lightParameters = new Level.Lighting { lightmap = Make.Texture("Lightmap", Color.white, 4), lightDir = new Vector3(0.3f, -1f, 0.2f), fog = 0.01f, fogColor = new Color(0.5f, 0.5f, 0.5f) };
            // The camera stands on the +z side, above the players, looking back at them (the keyboard's axes are turned to match).
            level.cameraBounds = new Level.CameraBounds { offset = new Vector3(0, 3, 5), minX = -8, maxX = 8, minZ = -5, maxZ = 6, minHeight = 2, maxHeight = 6 };
            level.friendlyName = name;
            level.unlockLevel = unlockLevel;
            level.gameObject.AddComponent<LevelMeshCombiner>();

            // The floor is 1 high and centred at y -0.5, so its top is at y 0, where every spawn
            // point stands. The BoxCollider size matches the visual scale of 20×1×20, so its
            // collider spans -10 to 10 on x and z.
            var floor = Make.Obj("Floor", t, false, 0, -0.5f).AddComponent<Cube>();
            floor.material = level.baseMaterial;
            floor.scale = new Vector3(20, 1, 20);
            floor.gameObject.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
            // NameToLayer looks the layer up by name, so the project's layer list must define
            // "LevelGeometry".
            floor.gameObject.layer = LayerMask.NameToLayer("LevelGeometry");
            // The wall stands at z 10, the floor's +z edge. It has no collider.
            var wall = Make.Obj("Wall", t, false, 0, 2, 10).AddComponent<Quad>();
            wall.material = level.baseMaterial;
            wall.scale = new Vector3(20, 4, 1);
            Make.Obj("Pillar", t, false, 6, 0, 6).AddComponent<Tube>().material = level.baseMaterial;

            // Every spawn point sits at ground height y 0. Their playerIndex values run 0 to 5
            // with no repeats.
            void Spawn(string spawn, Spawnpoint.SpawnType type, int index, float x, float z)
            {
                var s = Make.Obj(spawn, t, false, x, 0, z).AddComponent<Spawnpoint>();
                s.spawnType = type;
                s.playerIndex = index;
            }
            // The two players start 4 apart on x at z 0, the AI spawns sit further along +z, at z
            // 5 to 7, and the preview is at z -3.
            Spawn("Player1", Spawnpoint.SpawnType.Player, 0, -2, 0);
            Spawn("Player2", Spawnpoint.SpawnType.Player, 1, 2, 0);
            Spawn("AI1", Spawnpoint.SpawnType.AI, 2, -4, 5);
            Spawn("AI2", Spawnpoint.SpawnType.AI, 3, 4, 5);
            Spawn("AI3", Spawnpoint.SpawnType.AI, 4, 0, 7);
            Spawn("Preview", Spawnpoint.SpawnType.Preview, 5, 0, -3);
            // The camera is made with main false, so it stays untagged and is not what Camera.main
            // returns.
            Make.Camera("EditorAnchor", t, false).transform.localPosition = new Vector3(0, 2, -6);

            // The bat starts at (-2, 0.3, 0.6), just off the Player1 spawn at (-2, 0, 0). Its grip
            // and tip sit 0.1 either side of its centre on x.
            var weapon = Make.Obj("Bat", t, false, -2, 0.3f, 0.6f);
            var weaponizer = weapon.AddComponent<Weaponizer>();
            weaponizer.grabPoint = Make.Obj("Grip", weapon.transform, false, -0.1f).transform;
            weaponizer.forcePoint = Make.Obj("Tip", weapon.transform, false, 0.1f).transform;
            weapon.AddComponent<Rigidbody>();
            weapon.AddComponent<SphereCollider>().radius = 0.15f;
            var response = weapon.AddComponent<CollisionResponse>();
            response.pooledEffectIndex = 1;
            // "WeaponHit" matches one of the audio category names set up in the menu scene.
            response.audioEffectCategory = "WeaponHit";
            weapon.AddComponent<LevelProp>();
            Make.Add<MeshRenderer>("BatMesh", weapon.transform).sharedMaterial = level.baseMaterial;

            // The trigger box is centred at y 1 with height 2, so it spans y 0 to 2 above the
            // floor at z -8.
            var field = Make.Obj("Forcefield", t, false, 0, 1, -8);
            var box = field.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(3, 2, 3);
            field.AddComponent<Forcefield>().forceMagnitude = 2f;
            return level;
        }

        static OutfitListEntry Entry()
        {
            // The button is made with no target because the OutfitListEntry it will call does not
            // exist yet. The OnSelected wiring is added afterwards.
            var entry = Make.Button("Entry", null).gameObject.AddComponent<OutfitListEntry>();
            // The only Text under the button is its label, so GetComponentInChildren finds that
            // label.
            entry.textView = entry.GetComponentInChildren<Text>();
            entry.itemInfo = new OutfitManager.OutfitPartInfo();
            entry.idleColor0 = Color.white;
            entry.idleColor1 = new Color(0.9f, 0.9f, 0.9f);
            entry.lockedColor = new Color(0.5f, 0.5f, 0.5f);
            Make.Wire(entry.GetComponent<Button>().onClick, entry, "OnSelected");
            return entry;
        }

        static OutfitProp Prop(string name, OutfitManager.OutfitPartType type, int unlockLevel)
        {
            var prop = Make.Add<OutfitProp>(name);
            prop.friendlyName = name;
            prop.partType = type;
            prop.unlockLevel = unlockLevel;
            // Head props are raised 0.15, so CAP gets (0, 0.15, 0.1) and GLASSES gets (0, 0, 0.1).
            // Every prop is pushed 0.1 forward on z.
            prop.offset = new Vector3(0, type == OutfitManager.OutfitPartType.Head ? 0.15f : 0f, 0.1f);
            Make.Add<MeshRenderer>(name + "Mesh", prop.transform).sharedMaterial = Make.Material(name, Color.red);
            return prop;
        }
    }
}
