/*
 * Works the main menu through typed clicks and keys. It checks the ribbon groups, exit, level
 * choice with its level lock, saved quality, and the links. It also checks the rotating banner and
 * the screenshot key. Starting the game again within a test reloads the settings saved by the
 * first start.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        static MainMenu Menu => Find<MainMenu>();

        [Fact]
        public void ButtonsOpenAndCloseTheRibbonGroupsAndExitEndsTheProgram()
        {
            Start();
            Run("wait 1", "click LEVELS", "wait 0.5");
            Assert.Equal(MenuRibbon.RibbonState.Opened, Menu.levelSelectionMenu.state);
            Assert.Equal(MenuRibbon.RibbonState.Closed, Menu.mainMenu.state);
            // An opened ribbon slides to x 0 and a closed one to −200.
            Assert.Equal(0f, Menu.levelSelectionMenu.transform.localPosition.x, 1);
            Run("click BACK", "wait 0.5");
            Assert.Equal(MenuRibbon.RibbonState.Opened, Menu.mainMenu.state);
            Assert.Equal(MenuRibbon.RibbonState.Closed, Menu.levelSelectionMenu.state);
            Assert.Equal(-200f, Menu.levelSelectionMenu.transform.localPosition.x, 1);
            Run("click OUTFITS");
            Assert.Equal(MenuRibbon.RibbonState.Opened, Menu.characterEditorMenu.state);
            Run("click DONE");
            Assert.Equal(MenuRibbon.RibbonState.Closed, Menu.characterEditorMenu.state);
            Run("click SINGLE", "wait 1");
            Assert.InRange(Menu.mainMenuButtonGroups[1].transform.localPosition.x, -1f, 0f);
            // After SINGLE, button group 1 slides into view while group 0 goes far off to the
            // left.
            Assert.True(Menu.mainMenuButtonGroups[0].transform.localPosition.x < -11000f);
            // On the main menu, Escape opens the exit ribbon in its place.
            Run("key Escape", "wait 0.1");
            Assert.Equal(MenuRibbon.RibbonState.Opened, Menu.exitGameMenu.state);
            Assert.Equal(MenuRibbon.RibbonState.Closed, Menu.mainMenu.state);
            Run("click NO");
            Assert.Equal(MenuRibbon.RibbonState.Opened, Menu.mainMenu.state);
            Assert.False(EngineHost.quitRequested);
            Run("click EXIT", "click YES");
            // This flag also ends the read loop in Host.Game.Main.
            Assert.True(EngineHost.quitRequested);
        }

        [Fact]
        public void LevelChoiceChangesTheLevelAndLocksLevelsAboveThePlayer()
        {
            Start();
            Run("wait 1", "click LEVELS", "click LEVEL", "wait 0.1");
            var entries = Object.FindObjectsOfType<OutfitListEntry>().Where(e => e.entryType == OutfitListEntry.ListEntryType.Level).ToList();
            Assert.Equal(new[] { "ARENA", "ROOFTOP" }, entries.Select(e => e.text));
            // A locked level shows its unlock text in place of its name, and clicking it leaves
            // the level unchanged.
            Assert.Equal("UNLOCKS AT LEVEL 3", entries[1].textView.text);
            Run("click UNLOCKS AT LEVEL 3", "wait 0.1");
            Assert.Equal("ARENA", LevelManager.instance.currentLevel.friendlyName);
            Assert.Equal("LEVEL: ARENA", TextOf("LEVEL Label"));

            // Saved before the second Start, so the new game reads level 3 and unlocks ROOFTOP.
            PlayerPrefs.SetInt("LANRATO_PLAYER_LEVEL", 3);
            PlayerPrefs.Save();
            Start();
            Run("wait 1", "click LEVELS", "click LEVEL", "wait 0.1", "click ROOFTOP", "wait 0.1");
            Assert.Equal("ROOFTOP", LevelManager.instance.currentLevel.friendlyName);
            Assert.Equal("LEVEL: ROOFTOP", TextOf("LEVEL Label"));
            Assert.False(LevelSelection.instance.levelList.activeSelf);
            // Choosing a level leaves exactly one Level object in the scene.
            Assert.Single(Object.FindObjectsOfType<Level>());
        }

        [Fact]
        public void QualityIsKeptAndTheLinksOpenTheirAddresses()
        {
            var opened = new List<string>();
            // The event is static, so the finally block unsubscribes to keep later tests from
            // adding to this list.
            Application.urlOpened += opened.Add;
            try
            {
                Start();
                Run("wait 1", "click LOW");
                Assert.Equal(0, QualitySettings.GetQualityLevel());
                QualitySettings.SetQualityLevel(3);
                Start();
                Run("wait 1");
                // A second start restores the saved LOW choice over the 3 set in between.
                Assert.Equal(0, QualitySettings.GetQualityLevel());

                Run("click CREDITS", "click OPEN SITE", "click GET MOBILE", "click WEBSITE", "click VOTE", "click GREENLIGHT");
                string greenlight = SteamUniqueSellingPoints.instance.greenlightPageUrl;
                // VOTE and GREENLIGHT both open the same page.
                Assert.Equal(new[] { "https://lanrato.com/credits", Find<GetMobileButton>().url, "https://lanrato.com", greenlight, greenlight }, opened);
            }
            finally { Application.urlOpened -= opened.Add; }
        }

        [Fact]
        public void TheBannerTurnsItsPointsAndSpaceSavesAScreenshot()
        {
            // Screenshots are written to a Screenshots folder beside dataPath, so dataPath goes
            // inside a fresh temp folder that is deleted whole at the end.
            string data = Path.Combine(Path.GetTempPath(), "program-shots-" + System.Guid.NewGuid().ToString("N"), "Data");
            Application.dataPath = data;
            Start();
            Run("wait 1");
            Assert.Equal("RAGDOLL BRAWLS", TextOf("Point1"));
            Run("wait 3");
            Assert.Equal("FIGHT WAVES OF ENEMIES", TextOf("Point2"));
            Run("wait 0.1");
            Assert.Equal(new Vector3(0, 32, 0), Find<Text>(t => t.name == "Point2").transform.localPosition);
            // In the middle of a change, the outgoing point sits at x −800 while the incoming one
            // is at 0.
            Assert.Equal(new Vector3(-800, 32, 0), Find<Text>(t => t.name == "Point1").transform.localPosition);
            Run("wait 2.9");
            Assert.Equal("PLAY WITH A FRIEND", TextOf("Point1"));

            Run("key Space", "wait 0.1");
            string[] shots = Directory.GetFiles(Path.Combine(data, "..", "Screenshots"));
            Assert.Single(shots);
            // The saved file must begin with this fixed four-byte header.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(shots[0]).Take(4));
            Directory.Delete(Path.GetDirectoryName(data), true);
        }
    }
}
