/*
 * Drives the player through both control schemes, keyboard axes and the touch joystick and
 * buttons, and checks the resulting preferred velocity, fist state and jump lift.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ControlTests : MatchTest
    {
        [Fact]
        public void KeyboardAxesMovePunchAndJump()
        {
            Match();
            Run("axis Player 1 Horizontal 1", "axis Player 1 Vertical -1", "wait 0.05");
            // Horizontal 1 with Vertical −1 gives a unit diagonal, and both axes map to flipped
            // world directions. The vectors are compared as printed strings, so differences below
            // the printed digits don't count.
            Assert.Equal(new Vector3(-0.7071f, 0, 0.7071f).ToString(), Player().preferredVelocity.ToString());
            Run("axis Player 1 Horizontal 0", "axis Player 1 Vertical 0", "axis Player 1 Attack Right 1", "wait 0.05");
            Assert.Equal(Vector3.zero, Player().preferredVelocity);
            Assert.True(Player().fists[1].isPunching);
            Assert.True(Player().fists[1].grab);
            Run("axis Player 1 Attack Right 0", "wait 0.5");
            float before = Player().legLowerLeft.velocity.y;
            Run("axis Player 1 Jump 1", "wait 0.05");
            Assert.False(Player().isBalanced);
            // A jump must raise the lower leg's upward speed by more than 3 over its speed just
            // before.
            Assert.True(Player().legLowerLeft.velocity.y > before + 3f);
        }

        [Fact]
        public void TouchJoystickAndButtonsDriveThePlayer()
        {
            Match(touch: true);
            Assert.NotNull(Player().GetComponent<TouchscreenInput>());
            Run("wait 0.1", "drag Joystick 150 100", "wait 0.05");
            // Dragging to (150, 100) moves along −x and to (100, 50) along +z; release stops the
            // player.
            Assert.Equal(new Vector3(-1, 0, 0), Player().preferredVelocity);
            Run("drag Joystick 100 50", "wait 0.05");
            Assert.Equal(new Vector3(0, 0, 1), Player().preferredVelocity);
            Run("release Joystick", "wait 0.05");
            Assert.Equal(Vector3.zero, Player().preferredVelocity);

            Run("click PUNCH L", "wait 0.05");
            Assert.NotNull(Player().leftHandWeapon);
            Run("click PUNCH R", "wait 0.05");
            Assert.True(Player().fists[1].isPunching);
            Run("click BLOCK");
            Assert.True(Player().stats.ValidateBlock());
            Run("wait 0.6");
            float before = Player().legLowerLeft.velocity.y;
            Run("click JUMP", "wait 0.05");
            Assert.False(Player().isBalanced);
            Assert.True(Player().legLowerLeft.velocity.y > before + 3f);
        }
    }
}
