using UnityEngine;

public class KeyboardInput : CharacterInput {
	public int playerIndex;

	float[] attackAxes;
	float att_0, att_1;
	float jump, _jump;
	float _block;

	protected override void Start() {
		inputType = InputType.Human;
		base.Start();

		attackAxes = new float[2];
		moveDirection = Vector2.zero;
		attackHoldTimer = new float[2];
		StartCoroutine(TickTargetResolve());
	}

	protected override void Update() {
		if (attackTarget) {
			attackTargetPosition = attackTarget.head.position;
		}

		moveDirection.x = -Input.GetAxis("Player " + (playerIndex + 1) + " Horizontal");
		moveDirection.y = -Input.GetAxis("Player " + (playerIndex + 1) + " Vertical");
		jump = Input.GetAxis("Player " + (playerIndex + 1) + " Jump");
		att_0 = Input.GetAxis("Player " + (playerIndex + 1) + " Attack Left");
		att_1 = Input.GetAxis("Player " + (playerIndex + 1) + " Attack Right");

		// Handle button pressing boilerplate
		if (attackAxes[0] <= 0 && att_0 > 0 && att_0 > 0.33f) {
			Attack(0, attackTargetPosition);
		}

		if (attackAxes[1] <= 0 && att_1 > 0.1f) {
			Attack(1, attackTargetPosition);
		}

		if (_jump <= 0 && jump > 0) {
			Jump();
		}

		_jump = jump;
		attackAxes[0] = att_0;
		attackAxes[1] = att_1;

		// Track hold timer
		if (att_0 > 0.1f) {
			attackHoldTimer[0] += Time.deltaTime;
		}
		else {
			attackHoldTimer[0] = 0;
		}
		if (att_1 > 0.1f) {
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
