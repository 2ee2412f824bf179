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
            EngineHost.Run(1);
            Assert.Matches("^LOADING\\.{1,3}$", TextOf("LoadingText"));
            Assert.NotNull(Find<MainMenu>());
            Assert.NotNull(Find<SplashScreen>());
            Run("wait 1");
            Assert.Null(Find<SplashScreen>());
            Assert.Equal(1, PlayerLevel.CurrentLevel);
        }
    }
}
