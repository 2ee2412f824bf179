/*
 * Covers world building and presentation. The mesh checks cover the level's procedural child
 * meshes, the combined mesh, the added quad, tube and cube, quad splitting, and
 * ConvertToProcedural in edit mode with the global fog value. Later tests check camera following
 * and the slow-motion death cam, and recording, share and ad flows with clearing of saved data.
 * The rest covers face animation, tutorials, enemy highlight and the player marker.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MeshGenerator;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WorldTests : MatchTest
    {
        [Fact]
        public void LevelMeshesAreBuiltSplitAddedAndCombined()
        {
            Start();
            Run("wait 1");
            var level = LevelManager.instance.currentLevel;
            // Finds a direct child by name; First throws if no child has that name.
            int Vertices(string name) => level.transform.Cast<Transform>().First(t => t.name == name).GetComponent<MeshFilter>().sharedMesh.vertexCount;
            Assert.Equal(24, Vertices("Floor"));
            Assert.Equal(4, Vertices("Wall"));
            Assert.Equal(12, Vertices("Pillar"));
            var combined = level.GetComponent<ProceduralMesh>();
            // 40 is 24 + 4 + 12, the sum of the three children, so the wall's vertices are
            // included although its renderer is disabled.
            Assert.Equal(40, level.GetComponent<MeshFilter>().sharedMesh.vertexCount);
            Assert.Same(level.baseMaterial, level.GetComponent<MeshRenderer>().sharedMaterial);
            Assert.False(level.transform.Cast<Transform>().First(t => t.name == "Wall").GetComponent<MeshRenderer>().enabled);
            Assert.NotNull(combined);

            // Each Add call must give a mesh that uses the level's base material and is parented
            // to the level.
            var quad = level.AddQuad().GetComponent<Quad>();
            var tube = level.AddTube().GetComponent<Tube>();
            var cube = level.AddCube().GetComponent<Cube>();
            Assert.All(new LevelMesh[] { quad, tube, cube }, m => Assert.Same(level.baseMaterial, m.material));
            Assert.Same(level.transform, cube.transform.parent);
            // With updateRuntime set, the tube must rebuild after its scale changes.
            tube.updateRuntime = true;
            Run("wait 0.05");
            // 36 + 6 = 42 triangle indices, that is 14 triangles.
            Assert.Equal(36 + 6, cube.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
            float radius = tube.GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => v.x);
            tube.scale *= 2;
            Run("wait 0.05");
            // Doubling the tube's scale must double its largest vertex x.
            Assert.Equal(2 * radius, tube.GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => v.x), 3);
            // The added quad is already disabled here; the test enables it and gives it a 4 by 2
            // scale before splitting.
            Assert.False(quad.enabled);
            quad.enabled = true;
            quad.scale = new Vector3(4, 2, 1);
            // A 2 by 2 split of a 4 by 2 quad gives four parts of scale 2 by 1 with centres at ±1
            // in x and ±0.5 in y, while the original quad and its renderer are disabled.
            quad.Split(2, 2);
            Assert.False(quad.enabled);
            Assert.False(quad.GetComponent<MeshRenderer>().enabled);
            var parts = quad.GetComponentsInChildren<Quad>().Where(q => q != quad).ToList();
            Assert.Equal(4, parts.Count);
            Assert.All(parts, p => Assert.Equal(new Vector3(2, 1, 1), p.scale));
            // Vector3.ToString prints two decimals, and the strings are sorted so that the check
            // ignores the order of the parts.
            Assert.Equal(new[] { "(-1.00, -0.50, 0.00)", "(-1.00, 0.50, 0.00)", "(1.00, -0.50, 0.00)", "(1.00, 0.50, 0.00)" },
                parts.Select(p => (p.transform.position - quad.transform.position).ToString()).OrderBy(v => v));
            // Splitting again still leaves five Quads, the original and four parts, so the earlier
            // parts are replaced rather than added to.
            quad.Split(2, 2);
            Assert.Equal(5, quad.GetComponentsInChildren<Quad>().Length);

            var turned = level.AddQuad();
            turned.transform.rotation = Quaternion.Euler(20, 0, 0);
            Run("wait 0.05");
            // After combining, a normal matching the turned quad's rotated forward must appear, so
            // child rotations reach the combined normals.
            level.GetComponent<LevelMeshCombiner>().Combine();
            Vector3 facing = turned.transform.rotation * Vector3.forward;
            Assert.Contains(level.GetComponent<MeshFilter>().sharedMesh.normals, n => Vector3.Distance(n, facing) < 0.01f);
        }

        [Fact]
        public void ConvertToProceduralCombinesChildMeshesInEditMode()
        {
            Start();
            Run("wait 1");
            // Setting isPlaying to false makes the code take its edit-mode path; the finally block
            // restores it so later tests run in play mode.
            Application.isPlaying = false;
            try
            {
                var root = new GameObject("Model");
                var child = new GameObject("Chunk");
                child.transform.parent = root.transform;
                child.transform.localPosition = new Vector3(1, 0, 0);
                child.transform.localScale = new Vector3(2, 2, 2);
                var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, normals = new[] { Vector3.back, Vector3.back, Vector3.back }, uv = new Vector2[3], triangles = new[] { 0, 1, 2 } };
                child.AddComponent<MeshFilter>().sharedMesh = mesh;
                child.AddComponent<MeshRenderer>().sharedMaterial = LevelManager.instance.currentLevel.baseMaterial;
                root.AddComponent<ConvertToProcedural>();
                // Adding ConvertToProcedural does the work at once and removes the component,
                // hiding the child.
                Assert.Null(root.GetComponent<ConvertToProcedural>());
                Assert.False(child.activeSelf);
                var built = root.GetComponent<MeshFilter>().sharedMesh;
                // The child's vertices are moved into root space with localPosition (1,0,0) and
                // scale 2: (0,0,0) becomes (1,0,0), (0,1,0) becomes (1,2,0) and (1,0,0) becomes
                // (3,0,0).
                Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 0, 0) }, built.vertices);
                Assert.Equal(new[] { 0, 1, 2 }, built.triangles);
                Assert.NotNull(root.GetComponent<RebuildMeshFromData>());

                LevelManager.instance.currentLevel.lightParameters.fog = 0.25f;
                Run("wait 0.05");
                // The fog value must reach the global shader property _Fog within a short wait
                // even in edit mode.
                Assert.Equal(0.25f, Shader.GetGlobal("_Fog"));
            }
            finally { Application.isPlaying = true; }
        }

        [Fact]
        public void TheCameraFollowsThePlayersAndTurnsToTheDeathCam()
        {
            Match("COOP");
            var cam = Camera.main;
            Run("wait 3");
            // With two players, the field of view after 3 s is expected to be 60 + 4 × 0.2 = 60.8.
            Assert.Equal(60f + 4f * 0.2f, cam.fieldOfView, 3);
            Vector3 at = cam.transform.position;
            // The upper limit is maxZ plus 4 × 0.53 = 2.12, with 0.01 of tolerance.
            Assert.InRange(at.z, Level.Current.cameraBounds.minZ, Level.Current.cameraBounds.maxZ + 4f * 0.53f + 0.01f);
            Player(0).transform.position += new Vector3(0, 0, 3);
            Player(1).transform.position += new Vector3(0, 0, 3);
            Run("wait 3");
            Assert.True(cam.transform.position.z > at.z + 1f);
            // A positive dot product means the camera is looking toward the midpoint of the two
            // hips.
            Assert.True(Vector3.Dot(cam.transform.forward, (Player(0).hip.position + Player(1).hip.position) / 2 - cam.transform.position) > 0);

            // With every player dead, time slows to 0.1 at once, is between 0.2 and 0.4 after 2 s,
            // and is back to 1 after 5 more seconds.
            foreach (var p in GameManager.instance.playerInstances) p.stats.TakeDamage(100f);
            Run("wait 0.05");
            Assert.Equal(0.1f, Time.timeScale, 3);
            Run("wait 2");
            Assert.InRange(Time.timeScale, 0.2f, 0.4f);
            Run("wait 5");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void RecordingFollowsTheMatchAdsFailQuietlyAndSavedDataCanBeCleared()
        {
            // Unity log messages and console output are captured; both hooks are undone in finally
            // even if an assertion fails.
            var logs = new List<string>();
            Application.LogCallback log = (m, s, t) => logs.Add(m);
            Application.logMessageReceived += log;
            var console = System.Console.Out;
            var printed = new StringWriter();
            try
            {
                Match();
                // Recording starts with the match, pauses with the pause menu and resumes with it.
                Assert.True(Everyplay.IsRecording);
                Run("wait 3", "key Escape", "wait 0.1");
                Assert.True(Everyplay.IsPaused);
                Run("click RESUME", "wait 0.1");
                Assert.False(Everyplay.IsPaused);
                Player().stats.toughness = 0.01f;
                KnockOut(WaitForEnemy(), Player());
                Run("wait 2.2");
                // Within 2.2 s of the player's knockout the recording stops; the metadata reports
                // the mode and 0 enemies knocked out.
                Assert.False(Everyplay.IsRecording);
                Assert.Equal("Single Player", Everyplay.Metadata["Game mode"]);
                Assert.Equal("0", Everyplay.Metadata["Knocked out"]);
                Assert.True(Find<Hud>().everyplayRibbon.activeSelf);
                System.Console.SetOut(printed);
                Run("click WATCH", "click SHARE", "wait 3", "click MENU", "wait 0.1");
                Assert.Contains("playing the last recording", printed.ToString());
                Assert.Contains("sharing the last recording", printed.ToString());
                // "Failed" must appear in the Unity log while the flow returns to the menu.
                Assert.Contains("Failed", logs);

                Assert.True(PlayerPrefs.HasKey("PLAYER_OUTFIT_0_CAT_0"));
                // Once the destroyAllSavedData flag is set, the saved keys must be gone within a
                // frame and the prefs file must read empty.
                GameServices.instance.destroyAllSavedData = true;
                Run("wait 0.05");
                Assert.False(PlayerPrefs.HasKey("PLAYER_OUTFIT_0_CAT_0"));
                Assert.Equal("", File.ReadAllText(prefs));

                AdScreen.levelToLoad = 2;
                LevelManager.instance.levelToLoad = "VersusGame";
                // OnContinue uses the two levelToLoad values: level index 2 is loaded and the game
                // manager becomes a VersusGame.
                new GameObject("Ad").AddComponent<AdScreen>().OnContinue();
                Run("wait 1");
                Assert.Equal(2, Application.loadedLevel);
                Assert.IsType<VersusGame>(GameManager.instance);
            }
            finally
            {
                Application.logMessageReceived -= log;
                System.Console.SetOut(console);
            }
        }

        [Fact]
        public void FaceBlinksTalksDroolsAndBleeds()
        {
            Match();
            var face = Player().face;
            var lids = new List<float>();
            // Steps one frame at a time for 240 frames, recording the right upper lid's y angle so
            // that a blink can be seen.
            for (int i = 0; i < 240; i++) { EngineHost.Run(1); lids.Add(face.rightUpperLid.localRotation.eulerAngles.y); }
            Assert.True(lids.Max() > 70f);
            // A blink must pass 70 degrees and then return under 20, either by the last sample or
            // at some frame after the peak.
            Assert.True(lids.Last() < 20f || lids.Skip(lids.IndexOf(lids.Max())).Min() < 20f);

            Quaternion closed = face.jaw.localRotation;
            face.MakeNoise(1f);
            Run("wait 0.3");
            Assert.True(face.droolParticles.isPlaying);
            // For unit quaternions an absolute dot below 0.99 means the jaw has turned; above
            // 0.999 after 1.5 s means it has closed again.
            Assert.True(Mathf.Abs(Dot(closed, face.jaw.localRotation)) < 0.99f);
            Run("wait 1.5");
            Assert.True(Mathf.Abs(Dot(closed, face.jaw.localRotation)) > 0.999f);

            Player().stats.TakeDamage(0.02f);
            // Even small damage sets noseBleed to 1 at once; its particles and blood drops start,
            // and all of it stops within a second.
            Assert.Equal(1f, face.noseBleed, 3);
            Run("wait 0.05");
            Assert.True(face.noseBleedParticles.isPlaying);
            Assert.True(face.bloodDrops.isPlaying);
            Run("wait 1");
            Assert.Equal(0f, face.noseBleed);
            Assert.False(face.noseBleedParticles.isPlaying);
            Assert.False(face.bloodDrops.isPlaying);
        }

        /// <summary>
        /// Four-component dot product; callers take its absolute value because q and -q stand for
        /// the same rotation.
        /// </summary>
        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        [Fact]
        public void TutorialsTargetsMarkersAndListsFollowThePlayer()
        {
            Start();
            Run("wait 1", "click OUTFITS", "wait 0.1");
            Assert.Null(Find<HoverTutorial>());
            Assert.Null(Find<UnityEngine.UI.Text>(t => t.name == "OutfitsHint"));
            var entries = CharacterCustomizer.instance.itemLists[0].GetComponentsInChildren<UnityEngine.UI.Button>();
            // Moving entry 2 to y -40 and selecting it must shift its parent to y 40 so that the
            // entry comes into view.
            entries[2].transform.localPosition = new Vector3(0, -40, 0);
            entries[2].Select();
            Run("wait 0.05");
            Assert.Equal(40f, entries[2].transform.parent.localPosition.y);

            Run("click DONE", "click SINGLE", "click PLAY", "wait 1");
            var tutorial = Find<WebplayerTutorial>(t => t.playerIndex == 0);
            Assert.NotNull(tutorial);
            // The first play counts 1 for player 1 only, and a tutorial is shown only for player
            // 0; it hides within 7 s.
            Assert.Equal(1, PlayerPrefs.GetInt("LANRATO_P1_PLAYCOUNT"));
            Assert.Null(Find<WebplayerTutorial>(t => t.playerIndex == 1));
            Assert.Equal(0, PlayerPrefs.GetInt("LANRATO_P2_PLAYCOUNT"));
            Run("wait 7");
            Assert.False(tutorial.gameObject.activeSelf);

            var enemy = WaitForEnemy();
            Run("wait 0.5");
            Color lit = enemy.bodyRenderer.sharedMaterial.GetColor("_Highlight");
            // The enemy's _Highlight colour must be strong red with no green or blue.
            Assert.True(lit.r > 0.5f && lit.g < 0.01f && lit.b < 0.01f);

            var marker = Find<ProceduralMesh>(m => m.name == "Marker");
            Assert.Equal(Color.red, marker.GetComponent<MeshFilter>().sharedMesh.colors[0]);
            Player().hip.transform.position = new Vector3(3, 0, 3);
            Run("wait 2");
            // The marker must follow the hip to (3, 0.52, 3), 0.52 above it.
            Assert.True(Vector3.Distance(marker.transform.position, new Vector3(3, 0.52f, 3)) < 0.01f);

            // With the play count at 4 and saved, the next match shows no tutorial for player 0.
            PlayerPrefs.SetInt("LANRATO_P1_PLAYCOUNT", 4);
            PlayerPrefs.Save();
            Match();
            Assert.Null(Find<WebplayerTutorial>(t => t.playerIndex == 0));
        }
    }
}
