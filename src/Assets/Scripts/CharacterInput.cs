/*
 * Base controller for a Character, shared by human and CPU subclasses that write moveDirection and
 * attackHoldTimer and call Attack, Block or Jump. Start registers each instance in one of two
 * static lists. ResolveTarget picks the nearest living character from the list it selects. Each
 * Update maps the hold timers to fist grabs and turns toward the target when nearly idle. It then
 * converts moveDirection into a unit horizontal preferredVelocity, and FixedUpdate keeps turning
 * toward the target every physics step.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterInput : MonoBehaviour {
	public enum InputType {
		Human,
		CPU,
	}

	public InputType inputType = InputType.Human;
	public Character character;
	public Color characterColor;

	/// <summary>
	/// x maps to world x and y maps to world z.
	/// </summary>
	protected Vector2 moveDirection;
	protected Character attackTarget;
	protected Vector3 attackTargetPosition;
	/// <summary>
	/// One timer per fist (0 and 1); a fist grabs while its value is at least grabTimeThreshold.
	/// </summary>
	protected float[] attackHoldTimer;

	/// <summary>
	/// Set once in Start from whether a Character was found.
	/// </summary>
	protected bool isValid {get; private set;}
	private Character blockTarget;
	public float turnToAttackTargetForce = 5;

	/// <summary>
	/// Shared by every controller; Reset replaces both lists, and Start calls it when they do not
	/// exist yet.
	/// </summary>
	protected static List<CharacterInput> playerInstances {get; private set;}
	protected static List<CharacterInput> aiInstances {get; private set;}

	public static void Reset() {
		playerInstances = new List<CharacterInput>();
		aiInstances = new List<CharacterInput>();
	}

	protected virtual void Awake() {
		attackHoldTimer = new float[2];
	}

	protected virtual void Start() {
		if(playerInstances == null) {
			Reset();
		}
		character = GetComponent<Character>();
		character.stats.input = this;

		// Uses Unity's object-to-bool conversion, so a destroyed or missing Character gives false.
		isValid = character;
		character.stats.controllerType = inputType;

		moveDirection = Vector2.zero;

		switch (inputType) {
		case InputType.CPU:
			aiInstances.Add(this);
			break;
		case InputType.Human:
			playerInstances.Add(this);
			break;
		}
	}

	private float grabTimeThreshold = 0.05f;

	protected virtual void Update() {
		// Runs even when player input is disabled, so a stale block target is still dropped.
		if (blockTarget != null && !character.stats.ValidateBlock())
		{
			blockTarget = null;
		}

		// Only human controllers stop here; CPU controllers keep acting.
		if (inputType == CharacterInput.InputType.Human && !GameServices.allowPlayerInput) {
			return;
		}

		if (character != null) {
			for (var i = 0; i < 2; ++i) {
				character.fists[i].grab = attackHoldTimer[i] >= grabTimeThreshold;
			}
		}

		if (isValid) {
			// Turns toward the target only while nearly still; if the target is CPU-controlled, it
			// is marked with this controller's color.
			if (attackTarget != null && moveDirection.magnitude < 0.1f) {
				if (attackTarget.stats.input.inputType == CharacterInput.InputType.CPU) {
					attackTarget.AddTarget(characterColor);
				}

				var toTarget = (attackTarget.hip.transform.position - character.hip.transform.position).normalized;
				var dot = Vector3.Dot(character.hip.transform.up, toTarget);
				// Example: dot 0.5 with force 5 gives a turn force of -2.5; a target straight
				// along the hip's up axis gives the full -5.
				var turnForce = dot * -turnToAttackTargetForce;
				character.externalTurnForce = turnForce;
			}

			if (moveDirection.x != 0 || moveDirection.y != 0) {
				// Normalizing makes any nonzero input a unit-speed request.
				moveDirection.Normalize();
				character.preferredVelocity.x = moveDirection.x;
				character.preferredVelocity.z = moveDirection.y;
			} else {
				character.preferredVelocity = Vector3.zero;
			}
		}
	}



	protected virtual void FixedUpdate() {
		if (isValid && attackTarget != null) {
			character.TurnTowards(attackTarget.hip.transform.position);			
		}
	}

	protected void Attack(int side, Vector3 worldPosition) {
		// Needs enough stamina; the target's controller is told first so it records this character
		// as its block target.
		if (isValid && character.stats.HasStamina(character.stats.staminaNeededPerHit)) {
			if (attackTarget) {
				attackTarget.stats.input.ReportAttack(character);

				character.Attack(side, worldPosition);

				if (inputType == InputType.Human) {
					StatisticsManager.OnPlayerPunch(character.stats.playerIndex);
				}
			}
			else {
				// With no target it punches at a point 2 units in front of the head.
				character.Attack(side, character.head.transform.position + character.head.transform.forward * 2.0f);

				if (inputType == InputType.Human) {
					StatisticsManager.OnPlayerPunch(character.stats.playerIndex);
				}
			}
		}
	}

	protected virtual void Block() {
		if (isValid && character.stats.HasStamina(character.stats.staminaNeededToBlock)) {
			blockTarget = attackTarget;
			if (blockTarget) {
				// Starts at MinValue so the first fist always wins; this loop picks the target's
				// fastest-moving fist.
				var closestSqrMag = float.MinValue;
				Vector3 nextPosition = blockTarget.head.transform.position;
				Vector3 targetVelocity = Vector3.zero;
				for (var i = 0; i < 2; ++i) {
					var sqrMag = blockTarget.fists[i].velocity.sqrMagnitude;
					if (sqrMag > closestSqrMag ) {
						closestSqrMag = sqrMag;
						// Predicts that fist five frames ahead using its current velocity.
						nextPosition = blockTarget.fists[i].transform.position + (blockTarget.fists[i].velocity * Time.deltaTime * 5);
						targetVelocity = blockTarget.fists[i].velocity;
					}
				}
				var index = 0;
				closestSqrMag = float.MaxValue;
				for (var i = 0; i < 2; ++i) {
					var sqrMag = (nextPosition - character.fists[i].transform.position).sqrMagnitude;
					if (sqrMag < closestSqrMag) {
						closestSqrMag = sqrMag;
						index = i;
					}
				}
				// Both own fists block the predicted point, and the block target is then cleared.
				character.Block(nextPosition, targetVelocity, 0);
				character.Block(nextPosition, targetVelocity, 1);
				blockTarget = null;
				return;
			}

			character.BlockNoTarget();
		}
	}


	
	protected virtual void Jump() {
		character.Jump();
	}

	public void ReportAttack(Character attacker) {
		blockTarget = attacker;
	}

	protected virtual void ResolveTarget(float fov = -1) {
		var closestDistance = float.MaxValue;

		// CPU controllers, and every controller in Versus mode, search the player list; human
		// controllers otherwise search the AI list.
		var candidates = inputType == InputType.CPU || GameManager.gameMode == GameManager.GameMode.Versus ? playerInstances : aiInstances;

		foreach (var instance in candidates) {
			if (instance.character && character && instance.character.stats.isAlive && instance.character != this.character) {
				var headToHead = instance.character.head.position - character.head.position;
				headToHead.y = 0;
				headToHead.Normalize();
				
				var sqrDistanceToMe = Vector3.SqrMagnitude(character.head.position - instance.character.head.position);
				// Direction uses the flattened head-to-head vector, but distance is full 3D; fov
				// is a dot threshold, and -1 accepts any direction.
				var dotToTarget = Vector3.Dot(headToHead, character.head.transform.forward);

				// If no candidate qualifies, attackTarget keeps its previous value.
				if (sqrDistanceToMe < closestDistance) {
					if (dotToTarget > fov || fov == -1) {
						attackTarget = instance.character;
						closestDistance = sqrDistanceToMe;
					}
				}
			}
		}
	}
}
