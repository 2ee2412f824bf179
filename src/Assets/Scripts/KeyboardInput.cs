/*
 * Reads one player's named input axes every frame and turns them into movement, attacks, jumps and
 * hold timers. Presses are found by comparing each axis with its value from the previous frame. A
 * coroutine re-picks the nearest target every 0.2 seconds.
 */
using UnityEngine;

public class KeyboardInput : CharacterInput {
	public int playerIndex;

	float[] attackAxes;
	float attackLeft, attackRight;
	float jump, previousJump;

	protected override void Start() {
		inputType = InputType.Human;
		base.Start();

		attackAxes = new float[2];
		moveDirection = Vector2.zero;
		// Replaces the array made in Awake, so hold times start at zero.
		attackHoldTimer = new float[2];
		StartCoroutine(TickTargetResolve());
	}

	protected override void Update() {
		if (attackTarget) {
			attackTargetPosition = attackTarget.head.position;
		}

		// Axis names use playerIndex + 1, such as "Player 1 Horizontal"; both axes are negated.
		moveDirection.x = -Input.GetAxis("Player " + (playerIndex + 1) + " Horizontal");
		moveDirection.y = -Input.GetAxis("Player " + (playerIndex + 1) + " Vertical");
		jump = Input.GetAxis("Player " + (playerIndex + 1) + " Jump");
		attackLeft = Input.GetAxis("Player " + (playerIndex + 1) + " Attack Left");
		attackRight = Input.GetAxis("Player " + (playerIndex + 1) + " Attack Right");

		// Handle button pressing boilerplate
		if (attackAxes[0] <= 0 && attackLeft > 0 && attackLeft > 0.33f) {
			Attack(0, attackTargetPosition);
		}

		if (attackAxes[1] <= 0 && attackRight > 0.1f) {
			Attack(1, attackTargetPosition);
		}

		if (previousJump <= 0 && jump > 0) {
			Jump();
		}

		previousJump = jump;
		attackAxes[0] = attackLeft;
		attackAxes[1] = attackRight;

		// Track hold timer
		if (attackLeft > 0.1f) {
			attackHoldTimer[0] += Time.deltaTime;
		}
		else {
			attackHoldTimer[0] = 0;
		}
		if (attackRight > 0.1f) {
			attackHoldTimer[1] += Time.deltaTime;
		}
		else {
			attackHoldTimer[1] = 0;
		}

		base.Update();
	}

	protected override void ResolveTarget(float fov = -1) {
		base.ResolveTarget(-1);
	}

	System.Collections.IEnumerator TickTargetResolve() {
		while (true) {
			ResolveTarget(-1);
			yield return new WaitForSeconds(0.2f);
		}
	}
}
