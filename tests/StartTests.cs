/*
 * Covers start-up: the splash screen's loading text, the menu that loads behind it and the
 * splash's removal. It also runs the console host, which reads commands from standard input,
 * reports lines with a bad number, keeps running and writes the prefs file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void SplashShowsLoadingLoadsTheMenuAndGoesAway()
        {
            Start();
            // A single engine step, so the splash is still present and its text shows one to three
            // dots.
            EngineHost.Run(1);
            Assert.Matches("^LOADING\\.{1,3}$", TextOf("LoadingText"));
            Assert.NotNull(Find<MainMenu>());
            Assert.NotNull(Find<SplashScreen>());
            Run("wait 1");
            Assert.Null(Find<SplashScreen>());
            Assert.Equal(1, PlayerLevel.CurrentLevel);
        }

        [Fact]
        public void AMistypedNumberIsToldAndTheGameGoesOnAndSaves()
        {
            var output = new StringWriter();
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            // The two lines without a valid number are reported, the later lines still run, and
            // quit ends Main.
            Console.SetIn(new StringReader("wait x\naxis Player 1 Jump\nwait 1\nquit\n"));
            Console.SetOut(output);
            try { Host.Game.Main(new[] { "--prefs", prefs }); }
            finally { Console.SetIn(stdin); Console.SetOut(stdout); }
            Assert.Contains("Not a number in: wait x", output.ToString());
            Assert.Contains("Not a number in: axis Player 1 Jump", output.ToString());
            Assert.NotNull(Find<MainMenu>());
            Assert.True(File.Exists(prefs));
        }
    }
}
