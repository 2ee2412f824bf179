/*
 * Plays whole arena matches through typed commands, using the MatchTest helpers that start a match
 * from the menu and stage hits by moving body parts. Each test follows one path of a match. The
 * paths are the loading screen and enemy waves, the AI's timed choice of attacker, punches,
 * knockouts and scoring, and the game-over results and experience. The last two are two-player
 * touch co-op, and pause, exit and retry. Times are given as "wait S" commands, which run S × 60
 * frames. Statistics and experience are read back from saved settings after a save.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ArenaTests : MatchTest
    {
        /// <summary>
        /// Reads the private spawnQueue field by reflection; if the field is renamed, GetField
        /// returns null and this call throws.
        /// </summary>
        static int SpawnQueue(ArenaGame game) => (int)typeof(ArenaGame).GetField("spawnQueue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(game);

        [Fact]
        public void PlayGoesThroughLoadingToAMatchWithWavesOfTougherAI()
        {
            Start();
            // "wait 0.02" rounds to a single frame (1.2 → 1), soon enough after PLAY to catch the
            // loading screen, which a further second removes.
            Run("wait 1", "click SINGLE", "click PLAY", "wait 0.02");
            Assert.NotNull(Find<LoadingScreen>());
            Run("wait 1");
            Assert.Null(Find<LoadingScreen>());
            var game = (ArenaGame)GameManager.instance;
            Assert.Equal("ARENA", Level.Current.friendlyName);
            Assert.Single(game.playerInstances);
            Assert.NotNull(Player().GetComponent<KeyboardInput>());
            Assert.Null(Player().GetComponent<TouchscreenInput>());
            Assert.Equal(new Vector3(-2, 0, 0), Player().transform.position);
            // All ten AI characters exist from the start but stay inactive until they are spawned.
            Assert.Equal(10, game.aiInstances.Count);
            Assert.DoesNotContain(game.aiInstances, a => a.gameObject.activeSelf);

            var first = WaitForEnemy();
            // Each spawned enemy is 0.2 tougher than the last: 0.2, then 0.4, then 0.6 for the
            // third below.
            Assert.Equal(0.2f, first.stats.toughness, 3);
            Run("wait 6");
            // After six seconds with nobody knocked out, still only one enemy is active.
            Assert.Single(game.aiInstances, a => a.gameObject.activeSelf);
            KnockOut(Player(), first);
            var second = WaitForEnemy();
            Assert.Equal(0.4f, second.stats.toughness, 3);
            Run("wait 5.1");
            // Within 5.1 seconds of the first knockout, three enemies are active at once, the
            // toughest at 0.6.
            Assert.Equal(0.6f, game.aiInstances.Where(a => a.gameObject.activeSelf).Max(a => a.stats.toughness), 3);
            Assert.Equal(3, game.aiInstances.Count(a => a.gameObject.activeSelf));
            bool Attacks() => game.aiInstances.Any(a => a.gameObject.activeSelf && a.GetComponent<AICharacter>().stance == AICharacter.AIStance.Attack);
            // Steps one frame at a time for up to 180 frames (three seconds) until some active
            // enemy takes the attack stance.
            for (int frame = 0; frame < 180 && !Attacks(); frame++) EngineHost.Run(1);
            Assert.True(Attacks());
            Assert.All(game.aiInstances, a => Assert.Equal(CharacterInput.InputType.CPU, a.stats.controllerType));
        }

        [Fact]
        public void TheAIChoosesItsAttackerEveryThreeSeconds()
        {
            Match();
            var enemy = WaitForEnemy().GetComponent<AICharacter>();
            Run("wait 3.5");
            int chosen = 0;
            for (int frame = 0; frame < 210; frame++)
            {
                // The stance goes back to Neutral before each frame, so each Attack counted was
                // chosen in that frame. 210 frames is 3.5 seconds, which holds one or two
                // three-second choices depending on where the timer stands.
                enemy.stance = AICharacter.AIStance.Neutral;
                EngineHost.Run(1);
                if (enemy.stance == AICharacter.AIStance.Attack) chosen++;
            }
            Assert.InRange(chosen, 1, 2);
        }

        [Fact]
        public void APunchAimsAtTheNearestEnemyAndAKnockOutScores()
        {
            var game = (ArenaGame)Match();
            var enemy = WaitForEnemy();
            var player = Player();
            // Holds the left attack axis for 3 frames and lets go; a dot product above 0.5 means
            // the hand moves within 60 degrees of the line to the enemy's head.
            Run("wait 0.3", "axis Player 1 Attack Left 1", "wait 0.05", "axis Player 1 Attack Left 0");
            Vector3 toEnemy = enemy.head.position - player.handLeft.position;
            Assert.True(player.fists[0].isPunching);
            Assert.True(Vector3.Dot(player.handLeft.velocity.normalized, toEnemy.normalized) > 0.5f);

            Hit(player.handLeft, enemy.head);
            // One staged hit hurts without knocking out.
            Assert.InRange(enemy.stats.health, 0.01f, 0.9f);
            int queued = SpawnQueue(game);
            KnockOut(player, enemy);
            Assert.False(enemy.stats.isAlive);
            var ai = enemy.GetComponent<AICharacter>();
            // Zeroed after the knockout and still zero half a second later, so a knocked-out AI no
            // longer sets its turning force.
            ai.turnToAttackTargetForce = 0;
            Assert.Equal(1, game.score[0]);
            // Each knockout adds two to the spawn queue.
            Assert.Equal(queued + 2, SpawnQueue(game));
            Run("wait 0.5");
            Assert.Equal(0, ai.turnToAttackTargetForce);
            Assert.Equal("1", TextOf("Score1"));
            // Statistics are checked in saved settings, so they are saved first.
            StatisticsManager.instance.Save();
            Assert.Equal(1, PlayerPrefs.GetInt("KUJA_STATISTIC_0"));
            Assert.True(PlayerPrefs.GetInt("KUJA_STATISTIC_3") >= 2);
        }

        [Fact]
        public void KnockedOutPlayerEndsTheGameWithResultsAndXP()
        {
            // Seeds the settings file before the game starts, one tab-separated key and value per
            // line, with 95 experience.
            System.IO.File.WriteAllText(prefs, "LANRATO_PLAYER_XP\t95\n");
            var game = (ArenaGame)Match();
            var enemy = WaitForEnemy();
            int landed = KnockOut(Player(), enemy);
            var attacker = WaitForEnemy();
            Player().stats.toughness = 0.01f;
            KnockOut(attacker, Player());
            Assert.False(Player().stats.isAlive);
            Assert.All(game.aiInstances, a => Assert.True(a.isPeaceful));
            // The experience sum is 95 saved, plus 1, plus 10 for the one knockout, plus 1 per hit
            // landed, less 100 for reaching level 2; with 3 hits it comes to 9.
            Assert.Equal(95 + 1 + 10 * 1 + 1 * landed - 100, PlayerPrefs.GetInt("LANRATO_PLAYER_XP"));
            Assert.Equal(2, PlayerPrefs.GetInt("LANRATO_PLAYER_LEVEL"));
            var hud = Find<Hud>();
            // The game-over ribbon stays closed at first, opens after about two seconds, and then
            // shows its results one after another at the waits below.
            Assert.Equal(MenuRibbon.RibbonState.Closed, hud.gameOverMenu.state);
            Run("wait 2.1");
            Assert.Equal(MenuRibbon.RibbonState.Opened, hud.gameOverMenu.state);
            Run("wait 1.1");
            Assert.Equal("KNOCKED OUT 1 OF THEM!", TextOf("Result1"));
            Run("wait 4");
            Assert.Equal("PROGRESS TO LEVEL 2", TextOf("LevelText"));
            Run("wait 7");
            Assert.Equal("LEVEL UP!", TextOf("LevelText"));
            Assert.Equal("LEVEL UP!", TextOf("Result1"));
            Run("wait 4");
            Assert.Equal("NEW HIGH SCORE!", TextOf("Result2"));
            Assert.Equal("RETRY", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
        }

        [Fact]
        public void CoopHasTwoPlayersWithIndicatorsAndTouchInputsAndACoopHighScore()
        {
            var game = (ArenaGame)Match("COOP", touch: true);
            Run("wait 0.1");
            Assert.Equal(2, game.playerInstances.Count);
            var hud = Find<Hud>();
            for (int i = 0; i < 2; i++)
            {
                var input = Player(i).GetComponent<TouchscreenInput>();
                Assert.Equal(i, input.playerIndex);
                Assert.Equal(PlayerIndicator.playerColors[i], input.characterColor);
                Assert.Equal(i, Player(i).hip.GetComponent<PlayerIndicator>().playerIndex);
                // For co-op, the status indicators at i + 2 and the touch inputs at i + 1 belong
                // to the two players, and slot 0 of each stays off.
                Assert.True(hud.playerStatusIndicators[i + 2].gameObject.activeSelf);
                Assert.Same(Player(i).stats, hud.playerStatusIndicators[i + 2].stats);
                Assert.True(hud.touchscreenInputs[i + 1].activeSelf);
            }
            Assert.False(hud.playerStatusIndicators[0].gameObject.activeSelf);
            Assert.False(hud.touchscreenInputs[0].activeSelf);

            KnockOut(Player(1), WaitForEnemy());
            // Scores are kept per player, so the second player's knockout lands in slot 1.
            Assert.Equal(new[] { 0, 1 }, game.score);
            Player(0).stats.toughness = 0.01f;
            KnockOut(WaitForEnemy(), Player(0));
            // "Joystick#2" picks the second joystick on screen, which still moves the second
            // player after the first is out.
            Run("drag Joystick#2 150 100", "wait 0.05");
            Assert.NotEqual(Vector3.zero, Player(1).preferredVelocity);
            Player(1).stats.toughness = 0.01f;
            KnockOut(WaitForEnemy(), Player(1));
            Run("wait 5.1", "click MENU", "wait 0.1");
            Assert.Equal(1, PlayerPrefs.GetInt("KUJA_STATISTIC_11"));
            Assert.NotNull(Find<MainMenu>());
        }

        [Fact]
        public void EscapePausesAndResumesExitSavesAndRetryPlaysAgain()
        {
            Match();
            Run("wait 3", "key Escape", "wait 0.5");
            var hud = Find<Hud>();
            // Pausing sets timeScale to 0, and Time.time then stands still over a second of
            // frames.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(MenuRibbon.RibbonState.Opened, hud.pauseMenu.state);
            Assert.False(hud.playerStatusIndicators[0].gameObject.activeSelf);
            float t = Time.time;
            Run("wait 1");
            Assert.Equal(t, Time.time);
            Run("key Escape", "wait 0.1");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(MenuRibbon.RibbonState.Closed, hud.pauseMenu.state);
            Assert.True(hud.playerStatusIndicators[0].gameObject.activeSelf);

            Run("key Escape", "wait 0.1", "click EXIT", "wait 0.1");
            Assert.NotNull(Find<MainMenu>());
            // EXIT leaves no game manager and puts timeScale back to 1.
            Assert.Null(GameManager.instance);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, PlayerPrefs.GetInt("KUJA_STATISTIC_1"));
            // The statistic reaches the settings file itself, not only PlayerPrefs in memory.
            Assert.Contains("KUJA_STATISTIC_1\t1", System.IO.File.ReadAllText(prefs));

            Run("click SINGLE", "click PLAY", "wait 1");
            var game = (ArenaGame)GameManager.instance;
            Player().stats.toughness = 0.01f;
            KnockOut(WaitForEnemy(), Player());
            // Retry called before the game-over menu shows keeps the same game; the RETRY button
            // after the wait starts a new one.
            Find<Hud>().Retry();
            Assert.Same(game, GameManager.instance);
            Run("wait 5.1", "click RETRY", "wait 1.5");
            Assert.NotSame(game, GameManager.instance);
            Assert.True(Player().stats.isAlive);
            // Counts this third match: the first, the one played after EXIT and the retry.
            Assert.Equal(3, StatisticsRead(1));
        }

        static int StatisticsRead(int index)
        {
            // Saves so that counts held by the statistics manager reach PlayerPrefs before they
            // are read.
            StatisticsManager.instance.Save();
            return PlayerPrefs.GetInt("KUJA_STATISTIC_" + index);
        }
    }
}
