/*
 * Drives a human character from on-screen controls. On Update it keeps looking for the Hud until
 * it finds one. It then binds one of the Hud's touchscreen handlers and forwards its joystick to
 * moveDirection and its punch, dodge and jump events to Attack, Block and Jump. A coroutine
 * re-picks the nearest target every 0.2 seconds.
 */
using System.Collections;
using UnityEngine;

public class TouchscreenInput : CharacterInput {

    private TouchscreenInputHandler handler;
	public int playerIndex;

	int attackIndex = 0;

	protected override void Start () 
    {
		inputType = InputType.Human;
		StartCoroutine(TickTargetResolve());
		base.Start();
	}

    protected override void Update()
    {
        if(!handler)
        {
            Hud hud = FindObjectOfType<Hud>();
            if(hud)
            {
                // With fewer than two players it uses slot playerIndex, otherwise playerIndex + 1;
                // for example, player 0 in a two-player game takes slot 1.
                handler = hud.touchscreenInputs[GameManager.instance.playerInstances.Count < 2 ? playerIndex : playerIndex + 1].GetComponent<TouchscreenInputHandler>();
                handler.gameObject.SetActive(true);
                if (handler)
                {
                    handler.onPunchLeft += PunchLeft;
                    handler.onPunchRight += PunchRight;
                    handler.onDodge += Block;
                    handler.onJump += Jump;
                }
            }
        }

        if (handler)
        {
            moveDirection = handler.joystick.direction;
        }

		if (attackTarget) {
			attackTargetPosition = attackTarget.head.position;
		}

        base.Update();
    }

	/// <summary>
	/// Both punch events alternate fists through attackIndex % 2. grab is set here, but the next
	/// base Update recomputes it from attackHoldTimer.
	/// </summary>
	void PunchLeft() {
		character.fists[attackIndex % 2].grab = true;
		Attack(attackIndex % 2, attackTargetPosition);
		attackIndex++;
	}

	void PunchRight() {
		character.fists[attackIndex % 2].grab = true;
		Attack(attackIndex % 2, attackTargetPosition);
		attackIndex++;
	}
	
	System.Collections.IEnumerator TickTargetResolve() {
		while (true) {
			ResolveTarget(-1);
			yield return new WaitForSeconds(0.2f);
		}
	}
}
