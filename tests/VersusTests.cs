/*
 * Plays versus matches through the countdown, a knockout, RETRY, a timed-out tie and a win for
 * player 1. It checks that scores carry over on RETRY but reset on a new Match. It also checks
 * that input is locked after each round and that the result line is worded for each outcome.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class VersusTests : MatchTest
    {
        [Fact]
        public void CountdownFightKnockOutRetryAndTie()
        {
            var game = (VersusGame)Match("VERSUS");
            Assert.Equal(2, game.playerInstances.Count);
            // The timer is blank during the countdown and shows 89 or 90 once the match is 2.5 s
            // in.
            Assert.Equal("", TextOf("Timer"));
            Run("wait 2.5", "axis Player 2 Horizontal 1", "wait 0.1");
            Assert.Matches("^(89|90)$", TextOf("Timer"));
            // Player 2's horizontal axis at +1 gives a preferredVelocity.x of -1.
            Assert.Equal(-1f, Player(1).preferredVelocity.x);
            Run("axis Player 2 Horizontal 0");

            // Near-zero toughness lets the knockout take effect.
            Player(0).stats.toughness = 0.01f;
            KnockOut(Player(1), Player(0));
            Assert.Equal("PLAYER 2 WINS!", game.GetCombinedScoreString());
            Assert.Equal(new[] { 0, 1 }, game.scores);
            Assert.False(GameServices.allowPlayerInput);
            Run("wait 3.2");
            Assert.Equal("THE GAME IS 1 - 0 FOR PLAYER 2", TextOf("Result1"));
            Run("wait 2", "click RETRY", "wait 1.5");
            var again = (VersusGame)GameManager.instance;
            // RETRY creates a new game instance, yet it keeps the scores.
            Assert.NotSame(game, again);
            Assert.Equal(new[] { 0, 1 }, again.scores);

            Match("VERSUS");
            game = (VersusGame)GameManager.instance;
            Assert.Equal(new[] { 0, 0 }, game.scores);
            // 93 s with no knockout must end the round as a tie at 0 - 0.
            Run("wait 93");
            Assert.Equal("TIED!", game.GetCombinedScoreString());
            Assert.False(GameServices.allowPlayerInput);
            Run("wait 3.2");
            Assert.Equal("THE GAME IS TIED AT 0 - 0", TextOf("Result1"));

            Run("wait 2", "click RETRY", "wait 3.5");
            game = (VersusGame)GameManager.instance;
            Player(1).stats.toughness = 0.01f;
            KnockOut(Player(0), Player(1));
            Assert.Equal(new[] { 1, 0 }, game.scores);
            Run("wait 3.2");
            Assert.Equal("THE GAME IS 1 - 0 FOR PLAYER 1", TextOf("Result1"));
        }
    }
}
