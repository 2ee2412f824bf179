using System.Linq;
using UnityEngine;

namespace Tests
{
    // A match started from the menu as a player would start it, and contacts placed by hand.
    public abstract class MatchTest : GameTest
    {
        protected GameManager Match(string mode = "SINGLE", bool touch = false)
        {
            Start(touch);
            // The first second lets the splash screen go before the menu buttons are clicked.
            Run("wait 1", "click " + mode, "click PLAY", "wait 1");
            return GameManager.instance;
        }

        protected static Character Player(int index = 0) => GameManager.instance.playerInstances[index];

        protected static Character Enemy() =>
            GameManager.instance.aiInstances.FirstOrDefault(c => c.gameObject.activeSelf && c.stats.isAlive);

        protected static Character WaitForEnemy()
        {
            // Gives up after 1200 frames and then returns null.
            for (int i = 0; i < 1200 && !Enemy(); i++) EngineHost.Run(1);
            return Enemy();
        }

        // Puts a body part on another for two frames, then back where it stood.
        protected static void Hit(Rigidbody part, Rigidbody target, int framesAfter = 40)
        {
            Vector3 from = part.transform.position;
            part.transform.position = target.transform.position;
            // Two frames give physics time to register the contact before the part goes back.
            EngineHost.Run(2);
            part.transform.position = from;
            EngineHost.Run(framesAfter);
        }

        protected static int KnockOut(Character attacker, Character target)
        {
            int hits = 0;
            // Stops after 40 hits; the count returned is 40 when the target is still up.
            for (; hits < 40 && target.stats.isAlive; hits++) Hit(attacker.handLeft, target.head);
            return hits;
        }
    }
}
