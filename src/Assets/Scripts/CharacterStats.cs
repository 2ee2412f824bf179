/*
 * Tracks a fighter's health, stamina and combo, with timers that gate regeneration, blocking and
 * damage. Update regenerates stamina after a pause in use and decays the combo toward 1 for human
 * players. Humans regain health only while they have recently landed punches and have not recently
 * been hurt. HasStamina both checks and spends, so callers such as CanBlock pay when they ask;
 * TakeDamage reports the knockout moment to its caller.
 */
using UnityEngine;

public class CharacterStats : MonoBehaviour
{
    float lastBlockTime = 0f;
    [HideInInspector]
    public float lastKnockoutTime = 0f;
    float lastStaminaUseTime = 0f;
    float lastTakeDamageTime = 0f;
    float lastPunchLandedTime = 0f;

    public void OnPunchLanded()
    {
        lastPunchLandedTime = Time.time;
    }

    public bool isAlive
    {
        get
        {
            return health > 0f;
        }
    }

    public delegate void OnCharacterTakingDamage( float damageAmount );
    public float health = 1f;
    [SerializeField]
    float maxHealth = 1f;
    [SerializeField]
    float stamina = 5f;
    [SerializeField]
    float maxStamina = 5f;
    [SerializeField]
    float staminaRegainPerSecond = 1f;
    [SerializeField]
    float staminaRegainCooldown = 0.5f;
    [SerializeField]
    float healthRegainCooldown = 1f;
    [SerializeField]
    float healthRegainPerSecond = 0.25f;
    [SerializeField]
    float punchToRegenerateTime = 2f;

    public float staminaNeededPerHit = 0.5f;
    public float staminaNeededToBlock = 0.1f;
    public float staminaNeededToJump = 0.2f;
    public float blockTime = 0.5f;
    public float blockCooldown = 0.5f;
    public float toughness = 3f;

    public float comboMultiplier = 1f;
    public float comboBonus = 0.1f;
    public float comboDrain = 2f;

    Character owner;

    internal CharacterInput input { get; set; }
    public CharacterInput.InputType controllerType { get; internal set; }

    public OnCharacterTakingDamage onTakingDamage { get; set; }

    public int playerIndex { get; set; }

	// Use this for initialization
	void Start ()
    {
        owner = GetComponent<Character>();
        ResetValues();
	}

    // Update is called once per frame
    void Update()
    {
        if (Time.time > lastStaminaUseTime + staminaRegainCooldown)
        {
            // Regen waits staminaRegainCooldown after the last spend and speeds up with the combo
            // multiplier, so combo 1.5 regains 1.5 per second.
            stamina = Mathf.Clamp(stamina + Time.deltaTime * staminaRegainPerSecond * comboMultiplier, 0f, maxStamina);
        }

        if (isAlive)
        {
            if (controllerType == CharacterInput.InputType.Human)
            {
                // Combo falls back to 1 at comboDrain per second, so 1.5 returns to 1 in 0.25 s.
                comboMultiplier = Mathf.MoveTowards(comboMultiplier, 1f, Time.deltaTime * comboDrain);
                //health regain only if had a combo in the last couple seconds that was working on the player, not CPU
                if (clampedStamina >= 0.5f && Time.time <= lastPunchLandedTime + punchToRegenerateTime && Time.time > lastTakeDamageTime + healthRegainCooldown )
                {
                    health = Mathf.Clamp(health + Time.deltaTime * healthRegainPerSecond, 0f, maxHealth );
                }
            }
            else
            {
                comboMultiplier = 1f;
            }
        }
        else
        {
            comboMultiplier = 1f;
        }
    }

    public void ResetValues()
    {
        health = maxHealth;
        stamina = maxStamina;
    }

    public void RefillStamina()
    {
        stamina = maxStamina;
    }

    public float clampedStamina
    {
        get
        {
            return Mathf.Clamp(stamina / maxStamina, 0f, 1f);
        }
    }

    public float combatStamina
    {
        get
        {
            // Full attack strength above 0.25 stamina, half at or below it.
            return stamina > 0.25f ? 1f : 0.5f;
        }
    }

    /// <summary>
    /// Only human players build combo: each landed hit adds comboBonus, so three hits take 1 to
    /// 1.3.
    /// </summary>
    public void OnHitDelivered()
    {
        if (controllerType == CharacterInput.InputType.Human)
        {
            comboMultiplier += comboBonus;
        }
    }

    public float Combo
    {
        get
        {
            return comboMultiplier;
        }
    }



    /// <summary>
    /// On success, spends staminaNeededToBlock and starts the block window that ValidateBlock
    /// reads.
    /// </summary>
    public bool CanBlock()
    {
        if (Time.time > lastBlockTime + blockCooldown && HasStamina(staminaNeededToBlock))
        {
            lastBlockTime = Time.time;
            return true;
        }
        return false;
    }
    /// <summary>
    /// True for blockTime seconds after the last successful CanBlock.
    /// </summary>
    public bool ValidateBlock()
    {
        return Time.time < lastBlockTime + blockTime ? true : false;
    }

    /// <summary>
    /// Spends on success: a true result has already deducted need and paused regeneration, while
    /// false leaves stamina untouched.
    /// </summary>
    public bool HasStamina(float need)
    {
        if (stamina >= need)
        {
            stamina -= need;
            lastStaminaUseTime = Time.time;
            return true;
        }
        return false;
    }

    public bool TakeDamage(float damage)
    {
        // Already knocked-out characters ignore further damage and never report a second knockout.
        if (isAlive == false)
        {
            return false;
        }
        lastTakeDamageTime = Time.time;
        // Example: damage 0.6 with toughness 3 removes 0.2 health, or 0.3 when stamina is at or
        // below 0.25.
        health -= ( damage / toughness ) * ( stamina <= 0.25f ? 1.5f : 1f );
        if (owner && owner.face)
        {
            owner.face.noseBleed += damage * 50f;
        }
        if (null != onTakingDamage)
        {
            onTakingDamage(damage);
        }
        // Health is set to exactly zero, so isAlive turns false and health regen stays off until
        // ResetValues.
        if (health <= 0f)
        {
            lastKnockoutTime = Time.time;
            health = 0f;
            return true;
        }
        return false;
    }
}
