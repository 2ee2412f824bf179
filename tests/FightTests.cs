/*
 * Checks fight rules on one player and the first enemy of a single match. Blocks and stamina are
 * covered, along with damage scaled by toughness and the push of an impulse by distance. So are
 * torso turns and kicks, combos, grabs, and jumps, which need ground.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FightTests : MatchTest
    {
        [Fact]
        public void BlockingStaminaAndDamageByToughness()
        {
            Match();
            var stats = Player().stats;
            Assert.True(stats.CanBlock());
            Assert.True(stats.ValidateBlock());
            // A granted block uses it up: CanBlock stays false until the 0.55-second wait has
            // passed.
            Assert.False(stats.CanBlock());
            Run("wait 0.55");
            Assert.False(stats.ValidateBlock());
            Assert.True(stats.CanBlock());

            Assert.True(stats.HasStamina(4.8f));
            // The 4.8 check succeeds and draws the stamina down, so a 0.5 check then fails and no
            // punch starts.
            Assert.False(stats.HasStamina(0.5f));
            Assert.False(stats.CanBlock());
            Run("axis Player 1 Attack Left 1", "wait 0.05");
            Assert.False(Player().fists[0].isPunching);
            Run("axis Player 1 Attack Left 0");

            stats.toughness = 2f;
            stats.TakeDamage(0.4f);
            // Toughness 2 halves the 0.4 hit to 0.2, and this first hit counts 1.5 times, giving
            // health 0.7; two seconds later the same hit takes only 0.2, giving 0.5.
            Assert.Equal(1f - 0.2f * 1.5f, stats.health, 3);
            Run("wait 2");
            stats.TakeDamage(0.4f);
            Assert.Equal(0.7f - 0.2f, stats.health, 3);
            // TakeDamage reports true on the hit that knocks out and false once already out;
            // health stops at 0.
            Assert.True(stats.TakeDamage(100f));
            Assert.False(stats.TakeDamage(1f));
            Assert.Equal(0f, stats.health);
        }

        [Fact]
        public void AHitPushesTheNearestAIHardest()
        {
            Match();
            var enemy = WaitForEnemy();
            Run("wait 0.05");
            Vector3 hip = enemy.hip.transform.position;
            float Push(float distance)
            {
                Vector3 before = enemy.forcedVelocity;
                AIBase.ApplyGlobalImpulse(hip + Vector3.right * distance, 100f, 3f);
                // Measures the change in the enemy's forced velocity from one impulse placed that
                // far from its hip.
                return (enemy.forcedVelocity - before).magnitude;
            }
            Assert.True(Push(0.5f) > Push(2.5f));
        }

        [Fact]
        public void PunchesTurnTheTorsoEitherWayAndKicksUseTheKickForce()
        {
            Match();
            var player = Player();
            Vector3 target = player.head.position + Vector3.back;
            float Spin(int side)
            {
                Run("wait 1");
                // Spin is zeroed before each frame; Spin(−1) runs the frame with no attack as a
                // baseline that is subtracted from the two punches.
                player.spine1.angularVelocity = Vector3.zero;
                if (side >= 0) player.Attack(side, target);
                EngineHost.Run(1);
                return Vector3.Dot(player.spine1.angularVelocity, player.spine1.transform.right);
            }
            float still = Spin(-1), left = Spin(0) - still, right = Spin(1) - still;
            Assert.True(left < -0.2f && right > 0.2f);

            // With attack force at 0, the leg's change in speed comes only from the kick force.
            player.attackForce = 0;
            player.kickForce = 40;
            Run("wait 1");
            Vector3 leg = player.legLowerLeft.velocity;
            player.Kick(0, target);
            EngineHost.Run(1);
            Assert.True((player.legLowerLeft.velocity - leg).magnitude > 10f);
        }

        [Fact]
        public void CombosGrowForPlayersOnlyAndFadeGrabsHoldAndReleaseAndJumpsNeedGround()
        {
            Match();
            var enemy = WaitForEnemy();
            var player = Player();
            // No frames follow the hit, so the combo is read before it fades back to 1 within a
            // second; an AI delivering a hit keeps its combo at 1.
            Hit(player.handRight, enemy.head, 0);
            Assert.InRange(player.stats.Combo, 1.05f, 1.1f);
            Run("wait 1");
            Assert.Equal(1f, player.stats.Combo);
            enemy.stats.OnHitDelivered();
            Assert.Equal(1f, enemy.stats.Combo);

            // Holding the right attack axis for 0.6 s opens a grab; holding the hand at the head
            // for 3 frames joins them with a FixedJoint, and letting go releases it.
            Run("axis Player 1 Attack Right 1", "wait 0.6");
            Assert.True(player.fists[1].grab);
            Vector3 from = player.handRight.transform.position;
            player.handRight.transform.position = enemy.head.position;
            Run("wait 0.05");
            Assert.True(player.fists[1].hasGrab);
            Assert.Same(enemy.head, player.handRight.GetComponent<FixedJoint>().connectedBody);
            player.handRight.transform.position = from;
            Run("axis Player 1 Attack Right 0", "wait 0.05");
            Assert.False(player.fists[1].hasGrab);

            player.transform.position += Vector3.up * 3;
            Run("wait 0.8");
            Assert.False(player.isGrounded);
            Assert.False(player.isBalanced);
            float before = player.legLowerLeft.velocity.y;
            Run("axis Player 1 Jump 1", "wait 0.05", "axis Player 1 Jump 0");
            // Three units up the player is neither grounded nor balanced, and a jump adds less
            // than 1 to the leg's upward speed.
            Assert.True(player.legLowerLeft.velocity.y < before + 1f);
            player.transform.position -= Vector3.up * 3;
            Run("wait 1");
            Assert.True(player.isGrounded);
            Assert.True(player.isBalanced);
        }
    }
}
