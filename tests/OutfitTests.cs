/*
 * Exercises character outfit customisation from the menu through to saved data: it checks the item
 * lists, the preview character's texture and head props, the PlayerPrefs keys written per player
 * and category, unlock-level gating on a first start, and the OutfitManager catalog calls that
 * rebuild and order the part lists. Each test calls Start before it reads the CharacterCustomizer
 * or OutfitManager singletons. It then drives the menu with scripted commands and inspects the
 * live objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class OutfitTests : GameTest
    {
        /// <summary>
        /// Reads CurrentCharacter on every use, so after a second Start it gives whatever character
        /// the customizer shows at that moment.
        /// </summary>
        static CharacterOutfit Preview => CharacterCustomizer.instance.CurrentCharacter;
        /// <summary>
        /// The cast to Texture2D throws if the body material's main texture is of another kind, so
        /// every pixel check also requires a Texture2D there.
        /// </summary>
        static Color Pixel(CharacterOutfit c, int x, int y) => ((Texture2D)c.bodyRenderer.sharedMaterial.mainTexture).GetPixel(x, y);
        /// <summary>
        /// Joins the friendlyName of every OutfitProp under the head in hierarchy order, so the
        /// expected strings fix both which props are attached and their order.
        /// </summary>
        static string PropOn(CharacterOutfit c) => string.Join(",", c.character.head.GetComponentsInChildren<OutfitProp>().Select(p => p.friendlyName));

        [Fact]
        public void ChoicesChangeThePreviewAreSavedAndLoadAfterARestart()
        {
            Start();
            Run("wait 1", "click OUTFITS", "wait 0.1");
            var lists = CharacterCustomizer.instance.itemLists;
            // Passing true counts inactive entries as well, because the lists are hidden until a
            // category is opened; the fourth list is expected to hold four entries and the others
            // three.
            Assert.Equal(new[] { 3, 3, 3, 4, 3 }, lists.Select(l => l.GetComponentsInChildren<OutfitListEntry>(true).Length));
            Assert.Equal("Entry(Clone)", EventSystemSelected());

            // Each category button opens its list, so a short wait comes before each item click.
            Run("click Entry(Clone)#3", "click HAT", "wait 0.1", "click CAP", "click FACE", "wait 0.1", "click GLASSES",
                "click TOP", "wait 0.1", "click T-SHIRT", "click BOTTOM", "wait 0.1", "click JEANS", "wait 0.1");
            Assert.Equal(2, Preview.skinID);
            // Three texels are sampled: one must carry the chosen skin's preview colour and the
            // other two the colours expected from the picked clothing.
            Assert.Equal(OutfitManager.instance.skins[2].previewColor, Pixel(Preview, 10, 200));
            Assert.Equal(Color.red, Pixel(Preview, 200, 200));
            Assert.Equal(Color.blue, Pixel(Preview, 10, 10));
            Assert.Equal("CAP,GLASSES", PropOn(Preview));
            Assert.Equal("BOTTOM", EventSystemSelected());
            // Picking an item is expected to close every list again.
            Assert.All(lists, l => Assert.False(l.activeSelf));
            // Category 0 of player 0 holds the skin index.
            Assert.Equal(2, PlayerPrefs.GetInt("PLAYER_OUTFIT_0_CAT_0"));

            // Player 2 gets a different skin before the restart so that the reload can show each
            // player's keys are kept apart.
            Run("click PLAYER 2", "click SKIN", "click Entry(Clone)#2", "click PLAYER 1");
            Start();
            Run("wait 1");
            Assert.Equal(2, Preview.skinID);
            Assert.Equal(Color.red, Pixel(Preview, 200, 200));
            Assert.Equal("CAP,GLASSES", PropOn(Preview));
            // Entry #2 gave skinID 1 here, just as #3 gave 2 above, so entry numbers in the
            // commands run one higher than the stored skin index.
            Assert.Equal(1, CharacterCustomizer.instance.characters[1].skinID);
        }

        /// <summary>
        /// Throws if nothing is selected, so the assertions that use it also require a selection.
        /// </summary>
        static string EventSystemSelected() => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;

        [Fact]
        public void AFirstStartGivesLevelOneItemsAndLockedItemsCannotBeChosen()
        {
            // Four seeds vary the random first outfit; each pass deletes all prefs so that the
            // next Start is again a first start.
            for (int seed = 0; seed < 4; seed++)
            {
                Start(seed: seed);
                Run("wait 1");
                var shop = OutfitManager.instance;
                // The keys alternate between players 0 and 1 across categories 1 to 4, so both
                // players are sampled while every clothing category is checked.
                Assert.Equal(1, shop.GetHat(PlayerPrefs.GetInt("PLAYER_OUTFIT_0_CAT_1")).unlockLevel);
                Assert.Equal(1, shop.GetFace(PlayerPrefs.GetInt("PLAYER_OUTFIT_1_CAT_2")).unlockLevel);
                Assert.Equal(1, shop.GetShirt(PlayerPrefs.GetInt("PLAYER_OUTFIT_0_CAT_3")).unlockLevel);
                Assert.Equal(1, shop.GetPants(PlayerPrefs.GetInt("PLAYER_OUTFIT_1_CAT_4")).unlockLevel);
                PlayerPrefs.DeleteAll();
            }
            // The game from the last seed is still running; only its prefs were deleted.
            int hat = Preview.headPieceID;
            // Clicking a locked entry must leave the hat unchanged and keep the hat list
            // (itemLists[1]) open.
            Run("click OUTFITS", "click HAT", "wait 0.1", "click UNLOCKS AT LEVEL 4", "wait 0.1");
            Assert.Equal(hat, Preview.headPieceID);
            Assert.True(CharacterCustomizer.instance.itemLists[1].activeSelf);
        }

        [Fact]
        public void CatalogCallsBuildAndOrderTheLists()
        {
            Start();
            Run("wait 1");
            // Sets the offset to up times the level, so each prop's offset shows which input it
            // came from.
            OutfitProp Prop(string name, int level)
            {
                var p = new GameObject(name).AddComponent<OutfitProp>();
                p.friendlyName = name;
                p.unlockLevel = level;
                p.partType = OutfitManager.OutfitPartType.Face;
                p.offset = Vector3.up * level;
                return p;
            }
            var shop = OutfitManager.instance;
            shop.UpdateFacePrefabs(new[] { Prop("B", 3), Prop("A", 1), Prop("C", 2) });
            // The list is sorted by unlock level (A 1, C 2, B 3), while index keeps the position
            // in the input array (B 0, A 1, C 2); GetFace(0) returning B shows that lookup goes by
            // index, not by list position.
            Assert.Equal(new[] { "A", "C", "B" }, shop.faceProps.Select(f => f.name));
            Assert.Equal(new[] { 1, 2, 0 }, shop.faceProps.Select(f => f.index));
            Assert.Equal(Vector3.up * 2, shop.faceProps[1].offset);
            Assert.Equal("B", shop.GetFace(0).name);
            // AddHeadProp appends after the updated list and gives the next index.
            shop.UpdateHatPrefabs(new[] { Prop("H", 2) });
            shop.AddHeadProp(Prop("I", 1));
            Assert.Equal(new[] { "H:0", "I:1" }, shop.hats.Select(h => h.name + ":" + h.index));

            var red = new Texture2D(2, 2) { name = "RED" };
            // Shirts keep their input order. The same texture object serves as both a shirt and a
            // pants entry, and each entry is tagged with its own part type.
            shop.UpdateShirtsTextures(new[] { new Texture2D(2, 2) { name = "WHITE" }, red });
            shop.UpdatePantsTextures(new[] { red });
            Assert.Equal(new[] { "WHITE", "RED" }, shop.shirts.Select(s => s.name));
            Assert.Same(red, shop.GetShirt(1).texture);
            Assert.Equal(OutfitManager.OutfitPartType.Torso, shop.shirts[1].type);
            Assert.Equal(OutfitManager.OutfitPartType.Legs, shop.pants[0].type);
        }
    }
}
