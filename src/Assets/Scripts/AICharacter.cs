/*
 * Drives a computer-controlled character through three coroutines that Start launches, and all
 * three share the stance field. Think re-picks the nearest target every thinkFrequency seconds,
 * chooses a stance and writes moveDirection. It also queues a fist in nextAttackIndex.
 * HandleAttacks polls every frame and fires the queued punch while the stance is Attack.
 * AvoidObstacles raycasts ahead while fleeing and adds to obstacleAvoidDirection, which Update
 * decays and Think folds into movement. The inherited Update then turns moveDirection into the
 * character's preferred velocity.
 */
using UnityEngine;
using System.Collections;

public class AICharacter : CharacterInput {
	public enum AIStance {
		Neutral,
		Attack,
		Flee,
	}

	public AIStance stance = AIStance.Neutral;
	/// <summary>
	/// Seconds left before Flee ends. SetStance sets it to the cooldown, and each Think pass
	/// subtracts one frame's Time.deltaTime, not thinkFrequency.
	/// </summary>
	float fleeTime;
	/// <summary>
	/// Holds the time until which non-Attack stance changes are refused (Time.time + cooldown), not
	/// the time of the last change.
	/// </summary>
	float lastStanceSetTime;
	public float thinkFrequency = 0.2f;
	public float maxAttackFrequency = 0.5f;
	/// <summary>
	/// -1 means no punch is queued; 0 or 1 picks the fist that HandleAttacks uses next.
	/// </summary>
	int nextAttackIndex = -1;
	/// <summary>
	/// -1 marks the mask as not yet computed; AvoidObstacles fills it on first run.
	/// </summary>
	int levelMask = -1;

	Vector3 obstacleAvoidDirection = Vector3.zero;
	Vector3 obstaclePoint = Vector3.zero;

	protected override void Start() {
		// Must be set before base.Start, which registers this instance in the CPU list by
		// inputType.
		inputType = InputType.CPU;
		base.Start();

		character.stats.onTakingDamage += OnTakingDamage;
		StartCoroutine(Think());
		StartCoroutine(HandleAttacks());
		StartCoroutine(AvoidObstacles());
	}

	protected override void ResolveTarget(float fov = -1) {
		// Guards against a missing Character; the fov argument is ignored, so targets are searched
		// in every direction.
		if (!character) {
			return;
		}

		base.ResolveTarget(-1);
	}

	void OnTakingDamage(float damage) {
		// Example: with health 40, a 25-point hit exceeds 20, so the AI flees with a cooldown and
		// fleeTime of 125.
		if (damage > character.stats.health * 0.5f) {
			SetStance(AIStance.Flee, damage * 5);
		}
	}

	IEnumerator Think() {
		while (true) {
			if (!character.stats.isAlive) {
				yield return null;
				continue;
			}

			ResolveTarget();
			
			if (attackTarget) {
				// An armed AI always switches to Attack, because SetStance lets Attack bypass the
				// cooldown.
				if (null != character.leftHandWeapon || null != character.rightHandWeapon) {
					SetStance(AIStance.Attack, 5f);
				}
				if (attackTarget.stats.isAlive) {

					// Squared distance, so the 1.8 and 3.3 thresholds below are about 1.34 and
					// 1.82 units.
					var sqrMag = Vector3.SqrMagnitude(this.character.head.position - attackTarget.head.position);
					var dir = Vector3.zero;
					switch (stance) {
						case AIStance.Attack:
						// Random.Range with ints returns 0 to 99, so this is a 24% chance per
						// pass.
						if (Random.Range(0,100) > 75){
							SetStance(AIStance.Neutral, 2.0f);
						}
						turnToAttackTargetForce = 10;
						// Under low gravity it queues a punch at any range instead of positioning
						// first.
						if (Level.Current.gravityMultiplier <= 0.75f) {
							nextAttackIndex = Random.Range(0,100) % 2 == 0 ? 0 : 1;
							attackTargetPosition = attackTarget.head.position;
						}
						else if (sqrMag < 1.8f) {
							dir = character.head.position - attackTarget.head.position;
							moveDirection.x = dir.x + obstacleAvoidDirection.x;
							moveDirection.y = dir.z + obstacleAvoidDirection.z;
						} else if (sqrMag >= 1.8f && sqrMag < 3.3f) {
							nextAttackIndex = Random.Range(0,100) % 2 == 0 ? 0 : 1;
							attackTargetPosition = attackTarget.head.position;
						} else {
							dir = character.head.position - attackTarget.head.position;
							moveDirection.x = -dir.x + obstacleAvoidDirection.x;
							moveDirection.y = -dir.z + obstacleAvoidDirection.z;
						}
						break;
						case AIStance.Flee:
						turnToAttackTargetForce = 0;
						dir = character.head.position - attackTarget.head.position;
						moveDirection.x = dir.x + obstacleAvoidDirection.x;
						moveDirection.y = dir.z + obstacleAvoidDirection.z;
						fleeTime -= Time.deltaTime;
						// Besides the timer, a 4% chance per pass ends fleeing early.
						if (fleeTime <= 0 || Random.Range(0,100) > 95)
						{
							SetStance(AIStance.Neutral, 2.0f);
						}
						break;
						case AIStance.Neutral:
						turnToAttackTargetForce = 5;
						if (attackTarget.leftHandWeapon != null || attackTarget.rightHandWeapon != null){
							// A 64% chance per pass, still subject to the stance cooldown.
							if (Random.Range(0,100) > 35) {
								SetStance(AIStance.Flee, 2.0f);
							}
						}
						// Wanders around a random point up to 8 units from the target's head;
						// within about 2.83 units (squared 8) of the target it moves away from
						// that point instead.
						Vector3 random = attackTarget.head.position + Random.insideUnitSphere * 8.0f;
						dir = random - character.head.position;
						moveDirection.x = dir.x + obstacleAvoidDirection.x;
						moveDirection.y = dir.z + obstacleAvoidDirection.z;
						if (sqrMag < 8.0f) {
							moveDirection.x = -dir.x;
							moveDirection.y = -dir.z;
						} else {
							moveDirection.x = dir.x;
							moveDirection.y = dir.z;
						}
						break;
					}
				} else {
					// A dead target stops all movement.
					moveDirection = Vector3.zero;
				}
			}

			yield return new WaitForSeconds(thinkFrequency);
		}
	}

	IEnumerator HandleAttacks() {
		while (true) {
			// Queued punches fire only in Attack stance, and each firing clears nextAttackIndex.
			if (stance == AIStance.Attack && nextAttackIndex > -1) {
				// 20% chance to swing both fists; each has a 49% chance of a 1-second hold, which
				// makes that fist grab in the base Update.
				if (Random.Range(0,100) < 20) {
					for (var i = 0; i < 2; ++i) {
						Attack(i, attackTargetPosition);
						if (Random.Range(0,100) > 50) {
							attackHoldTimer[i] = 1.0f;
						}
					}
					nextAttackIndex = -1;
				}
				else {
					Attack(nextAttackIndex, attackTargetPosition);
					// A fist already held past 0.15 s has a 9% chance to be released.
					if (attackHoldTimer[nextAttackIndex] > 0.15f) {
						if (Random.Range(0,100) > 90){
							attackHoldTimer[nextAttackIndex] = 0;
						}
					} else if (Random.Range(0,100) > 50 && attackHoldTimer[nextAttackIndex == 0 ? 1 : 0] < 0.5f || Random.Range(0,100) > 90) {
						attackHoldTimer[nextAttackIndex] = 1.0f;
					}
					nextAttackIndex = -1;						
				}
				// Spaces consecutive attacks by at least maxAttackFrequency seconds.
				yield return new WaitForSeconds(maxAttackFrequency);
			}

			yield return null;
		}
	}

	IEnumerator AvoidObstacles() {
		if (levelMask == -1) {
			levelMask = 1 << LayerMask.NameToLayer("LevelGeometry");
		}

		while (true) {
			// Probes every 0.05 s, but only while balanced and fleeing.
			if (character.isBalanced) {
				if (stance == AIStance.Flee) {
					Vector3 forward = character.head.transform.forward;
					// Flattens the head's forward vector so the 2-unit probe stays horizontal and
					// hits only the LevelGeometry layer.
					forward.y = 0;
					
					Ray ray = new Ray(character.head.transform.position, forward);
					Debug.DrawLine(ray.origin, ray.origin + ray.direction * 2.0f, Color.red);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit, 2.0f, levelMask)) {
						obstaclePoint = hit.point;
						// A 49% chance of -1, otherwise +1, to pick a random turn direction.
						var r = Random.Range(0,100) > 50 ? -1 : 1;
						// Repeated hits add up; Update lerps the sum back toward zero over time.
						obstacleAvoidDirection += character.head.transform.position - hit.point;
						character.externalTurnForce = r * 5.0f;
					}
				}
			}

			yield return new WaitForSeconds(0.05f);
		}
	}

	public void SetStance(AIStance nextStance, float cooldown = 1.0f) {
		// Example: SetStance(Flee, 2) at time 10 blocks Neutral or Flee changes until time 12 and
		// sets fleeTime to 2, while Attack is always accepted.
		if (Time.time > lastStanceSetTime || nextStance == AIStance.Attack) {
			stance = nextStance;
			lastStanceSetTime = Time.time + cooldown;
			fleeTime = cooldown;
		}
	}

	protected override void Update() {
		// Runs before base.Update so the grab check there sees the drained hold timers; these
		// drain at 0.2 per second and have a 9% chance per frame of dropping to zero.
		obstacleAvoidDirection = Vector3.Lerp(obstacleAvoidDirection, Vector3.zero, Time.deltaTime * 0.25f);
		for (var i = 0; i < 2; ++i) {
			attackHoldTimer[i] = Mathf.MoveTowards(attackHoldTimer[i], 0, Time.deltaTime * 0.2f);
			if (Random.Range(0,100) > 90){
				attackHoldTimer[i] = 0;
			}
		}
		base.Update();
	}

	private void OnDrawGizmos() {
		Gizmos.DrawSphere(obstaclePoint, 0.25f);
	}
}
