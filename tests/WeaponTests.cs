/*
 * Checks weapons: a bat is picked up by the attack input and jointed to the hand, a fast hit on a
 * head knocks the enemy out and counts score and a statistic, the bat expires after its lifeTime,
 * and it is dropped when its owner dies. A forcefield's two modes and the pooled hit effect and
 * sound on collision are checked as well.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WeaponTests : MatchTest
    {
        /// <summary>
        /// Looks the weapon up again on every read, so after the first bat is destroyed it refers
        /// to the one in the new match.
        /// </summary>
        static Weapon Bat => Find<Weapon>();

        [Fact]
        public void PickupHitLifetimeAndDrop()
        {
            var game = (ArenaGame)Match();
            Run("wait 0.1");
            Assert.True(Bat.highlightObject.activeSelf);
            Assert.False(Bat.isAttached);
            // A short press of the left attack picks the bat up with the left hand.
            Run("axis Player 1 Attack Left 1", "wait 0.1", "axis Player 1 Attack Left 0");
            Assert.Same(Bat, Player().leftHandWeapon);
            Assert.Same(Player(), Bat.owner);
            Assert.Same(Player().handLeft, Bat.GetComponent<FixedJoint>().connectedBody);
            Assert.False(Bat.highlightObject.activeSelf);

            var enemy = WaitForEnemy();
            // A speed of 30 along x before Hit is enough to knock the enemy out.
            Bat.GetComponent<Rigidbody>().velocity = new Vector3(30, 0, 0);
            Hit(Bat.GetComponent<Rigidbody>(), enemy.head);
            Assert.False(enemy.stats.isAlive);
            Assert.Equal(1, game.score[0]);
            StatisticsManager.instance.Save();
            // After an explicit Save the knockout shows under statistic key 2.
            Assert.Equal(1, PlayerPrefs.GetInt("KUJA_STATISTIC_2"));

            var bat = Bat;
            bat.lifeTime = 0.2f;
            Run("wait 0.3");
            // Unity's bool conversion of a destroyed object is false, so this shows the bat was
            // destroyed after its 0.2 s lifetime.
            Assert.False(bat);
            Assert.Null(Player().leftHandWeapon);

            Match();
            Run("wait 0.1", "axis Player 1 Attack Left 1", "wait 0.1", "axis Player 1 Attack Left 0");
            Assert.True(Bat.isAttached);
            // Lethal damage makes the owner drop the bat within one short wait: ownership is
            // cleared and the FixedJoint is removed.
            Player().stats.TakeDamage(100f);
            Run("wait 0.05");
            Assert.False(Bat.isAttached);
            Assert.Null(Bat.owner);
            Assert.Null(Player().leftHandWeapon);
            Assert.Null(Bat.GetComponent<FixedJoint>());
        }

        [Fact]
        public void ForcefieldPushesAPartAndCollisionsShowPooledEffectsAndSound()
        {
            Match();
            var player = Player();
            var field = Find<Forcefield>();
            Vector3 home = player.transform.position;
            // Force mode must raise the spine's z velocity without touching forcedVelocity.
            field.forceType = Forcefield.ForceType.Force;
            float before = player.spine0.velocity.z;
            // Places the player one unit below the field's position.
            player.transform.position = field.transform.position - Vector3.up;
            Run("wait 0.5");
            Assert.True(player.spine0.velocity.z > before + 0.3f);
            Assert.Equal(0f, player.forcedVelocity.z);
            player.transform.position = home;
            Run("wait 0.1");

            field.forceType = Forcefield.ForceType.Push;
            player.transform.position = field.transform.position - Vector3.up;
            Run("wait 0.1");
            // Push mode sets forcedVelocity instead, and after the player leaves, it must fall
            // below half within a second.
            Assert.True(player.forcedVelocity.z > 0.5f);
            player.transform.position = home;
            Run("wait 0.05");
            float pushed = player.forcedVelocity.z;
            Run("wait 1");
            Assert.True(player.forcedVelocity.z < pushed * 0.5f);

            var bat = Find<Weapon>().GetComponent<Rigidbody>();
            // Dropping the bat onto the floor at 3 units per second must spawn a hit effect at
            // height 0 and play the weapon hit sound.
            bat.transform.position = new Vector3(3, 0.1f, 3);
            bat.velocity = new Vector3(0, -3, 0);
            Run("wait 0.05");
            var effect = Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "HitEffect(Clone)");
            Assert.Equal(0f, effect.transform.position.y, 3);
            var sound = Object.FindObjectsOfType<AudioObject>().Single(a => a.clip.name == "WeaponHit");
            Assert.True(sound.GetComponent<AudioSource>().isPlaying);
            // The sound is back in its pool after 0.6 s, while the effect stays active until about
            // 3 s.
            Run("wait 0.6");
            Assert.False(sound.gameObject.activeSelf);
            Assert.True(effect.gameObject.activeSelf);
            Run("wait 2.4");
            Assert.False(effect.gameObject.activeSelf);
        }
    }
}
