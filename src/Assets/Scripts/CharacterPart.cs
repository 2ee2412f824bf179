/*
 * Handles one physical limb of a ragdoll fighter: collisions become punches, weapon hits or kicks,
 * limbs can latch onto an opponent with a FixedJoint, and forces are applied and speed-capped each
 * physics step. OnCollisionEnter reads the CharacterStats of this limb's owner and of the other
 * limb's owner to compute force, deals damage through TakeDamage and reports knockouts to
 * GameManager. Forcefield messages arrive as boxed Vector4 values in AddImpulse, AddForceExt and
 * their Remove counterparts, which keep running sums. Update passes the impulse sum to the owner
 * each frame, and FixedUpdate applies the force sum plus anything queued through AddForce.
 */
using UnityEngine;
using gardador.Pooling;

public class CharacterPart : MonoBehaviour
{
    public class HitData
    {
        public Vector3 position;
        public float force;
    }
    /// <summary>
    /// Relative hardness decides hits: only a limb harder than the one it touches can land a real
    /// hit, and the ratio scales the force.
    /// </summary>
    public float hardness = 1f;
    float forcedGrabTime = 3.5f;
    float lastHitTime;
    public bool hasGrab
    {
        get
        {
            return grabJoint != null;
        }
    }

    /// <summary>
    /// Seconds left during which a hit grabs even if grab is false; ForceGrab sets it to
    /// forcedGrabTime and Update counts it down.
    /// </summary>
    float grabAnywayTimer = 0f;
    public bool grab = false;
    private FixedJoint grabJoint = null;
    private CharacterPart grabbedPart = null;
    float punchStartTime;
    public bool isPunching { get; set; }

    public void OnAttack()
    {
        isPunching = true;
        punchStartTime = Time.time;
    }

    Rigidbody body;

    [HideInInspector]
    public Character owner;

    public bool ignoreCollisionCallback;
    public bool kickOnCollision;
    public float kickForce = 300f;
    public float damageMultiplier = 1f;
    float maximumHitForce = 5500;
    float maxVelocity = 12f;
    float maxVelocitySqr;
    public ParticleSystem comboParticles;
    public Vector3 velocity
    {
        get
        {
            return body.velocity;
        }
    }

    Vector3 accumulatedForce;

    /// <summary>
    /// Static, so shared by all parts: the minimum seconds since this part's last collision before
    /// a contact counts as a hit or a weapon strike.
    /// </summary>
    static float hitCooldown = 0.5f;

    public void ForceGrab()
    {
        grabAnywayTimer = forcedGrabTime;
    }
	void OnCollisionEnter( Collision data )
	{
        if ( ignoreCollisionCallback == false )
        {
            CharacterPart otherPart = data.collider.gameObject.GetComponent<CharacterPart>();
            Weapon weaponPart = data.collider.GetComponent<Weapon>();

            // lastHitTime is stamped at the end of every collision, including ignored ones, so any
            // touch restarts both the 0.025 s contact delay and the hitCooldown.
            if ( otherPart && otherPart.owner != owner && Time.time > lastHitTime + 0.025f && owner.stats.isAlive ) //delay incase contacting same object multiple times
            {
                // Example: hardness 2 against 1, with full stamina (combatStamina 1) and
                // damageMultiplier 1, gives 2 * attackForce * deltaTime; at or below 0.25 stamina
                // the result halves.
                float forceMagnitude = hardness / otherPart.hardness * owner.attackForce * Time.deltaTime * owner.stats.combatStamina * otherPart.damageMultiplier;
                if ( hardness > otherPart.hardness && Time.time > lastHitTime + hitCooldown ) //not just contact, but actual HIT
                {
                    if ( grab || grabAnywayTimer > 0f )
                    {
                        // Only one joint per part; a second hit while holding keeps the first
                        // grab.
                        if ( hasGrab == false && owner.stats.isAlive && grabJoint == null )
                        {
                            grabJoint = gameObject.AddComponent<FixedJoint>();
                            grabJoint.connectedBody = otherPart.GetComponent<Rigidbody>();
                            // The joint breaks by itself past 28000 force or torque; otherwise
                            // Update removes it.
                            grabJoint.breakForce = 28000f;
                            grabJoint.breakTorque = 28000f;
                            grabbedPart = otherPart;
                        }
                    }
                    // Hit force is clamped to 0..maximumHitForce before the combo multiplier:
                    // forceMagnitude 2 gives 5500, and with Combo 1.2 the reported force is 6600.
                    otherPart.owner.RegisterHit(new HitData { position = transform.position, force = Mathf.Clamp(forceMagnitude * maximumHitForce, 0f, maximumHitForce ) * owner.stats.Combo }, 2 );
                    otherPart.owner.AddImpulse(body.velocity * 15f * owner.stats.Combo);
                    AudioManager.Play("Punch", transform.position, forceMagnitude * 0.75f, 0f);
                    PoolableObject punchEffect = PoolingManager.Get("WeaponEffects");
                    punchEffect.transform.position = transform.position;
                    punchEffect.gameObject.SetActive(true);
                    owner.stats.OnHitDelivered();
                    AudioObject gruntObject = AudioManager.Play("Grunt", otherPart.owner.head.transform.position, forceMagnitude, 0f);
                    if ( null != gruntObject )
                    {
                        otherPart.owner.face.MakeNoise(gruntObject.clip.length, true);
                    }
                    if (otherPart.owner.stats.controllerType == CharacterInput.InputType.CPU && owner.stats.controllerType == CharacterInput.InputType.Human)
                    {
                        StatisticsManager.OnPlayerPunchLanded(owner.stats.playerIndex);
                        owner.stats.OnPunchLanded();
                    }

                    // TakeDamage returns true only on the hit that brings health to zero, so
                    // OnKnockout fires once per knockout.
                    if (otherPart.owner.stats.TakeDamage(forceMagnitude * owner.stats.Combo))
                    {
                        GameManager.instance.OnKnockout(owner, otherPart.owner);
                        if (otherPart.owner.stats.controllerType == CharacterInput.InputType.CPU && owner.stats.controllerType == CharacterInput.InputType.Human)
                        {
                            owner.stats.RefillStamina();
                        }
                    }

                    AIBase.ApplyGlobalImpulse(transform.position, 100f * owner.stats.Combo, 3f);

                }

                // Kicks ignore hardness: a kicking part on a balanced owner hits an unbalanced
                // opponent with the fixed kickForce.
                if (!otherPart.owner.isBalanced && owner.isBalanced && kickOnCollision )
                {
                    otherPart.owner.RegisterHit(new HitData { position = data.contacts[0].point, force = kickForce }, 2);
                }

                // Every contact in this branch, hit or not, pushes the other character along this
                // part's velocity scaled by hardness.
                otherPart.owner.AddImpulse(GetComponent<Rigidbody>().velocity * hardness);
                AudioManager.Play("CharacterHit", transform.position, forceMagnitude * 0.33f, 0f);
            }
            else if (weaponPart && weaponPart.owner != owner && Time.time > lastHitTime + hitCooldown ) //handle weapons as only punches regardless of union
            {
                // A weapon strike damages this part's owner, scaled by weapon speed: 10 m/s with
                // deltaTime 0.02 gives 0.2, a reported hit force of 1100, and 0.2 passed to
                // TakeDamage.
                lastHitTime = Time.time;
                float forceMagnitude = weaponPart.GetComponent<Rigidbody>().velocity.magnitude * Time.deltaTime;
                if (owner != weaponPart.owner )
                {
                    owner.RegisterHit(new HitData { position = weaponPart.forcePoint.position, force = Mathf.Clamp(forceMagnitude * maximumHitForce, 0f, maximumHitForce) }, 2);
                    owner.AddImpulse(data.relativeVelocity * 3f);
                    // A loose weapon still shoves and registers a hit, but only a weapon attached
                    // to a character deals damage.
                    if ( weaponPart.isAttached )
                    {
                        AudioManager.Play("WeaponHit", transform.position, forceMagnitude, 0f);
                        PoolableObject punchEffect = PoolingManager.Get("WeaponEffects");
                        punchEffect.transform.position = data.contacts[0].point;
                        punchEffect.gameObject.SetActive(true);
                        if (owner.stats.TakeDamage( forceMagnitude ) )
                        {
                            GameManager.instance.OnKnockout(weaponPart.owner, owner);
                            if (owner.stats.controllerType == CharacterInput.InputType.CPU)
                            {
                                StatisticsManager.OnEnemyKnockedOutWithWeapon();
                            }
                        }
                    }
                }
            }
            else if (kickOnCollision)
            {
                // Any other rigidbody gets a radial push of radius 1 from the first contact point.
                Rigidbody hitBody = data.collider.GetComponent<Rigidbody>();
                if (hitBody)
                {
                    hitBody.AddExplosionForce(kickForce, data.contacts[0].point, 1f);
                }
            }
        }

        isPunching = false;
        lastHitTime = Time.time;
	}

    void Start()
    {
        body = GetComponent<Rigidbody>();
        maxVelocitySqr = maxVelocity * maxVelocity;
        // Angular velocity uses the same number as the linear cap, 12, in radians per second.
        body.maxAngularVelocity = maxVelocity;
    }

	// Update is called once per frame
	void Update ()
    {
        // Grab release is checked only once the forced-grab time has run out.
        grabAnywayTimer = Mathf.Max(0f, grabAnywayTimer - Time.deltaTime);
        if ( grabAnywayTimer <= 0f)
        {
            // While holding, HasStamina spends staminaNeededToBlock * deltaTime each frame, so a
            // grab drains that much stamina per second and lets go once stamina can't cover a
            // frame; releasing also hits the grabbed character with force 150.
            if (grab == false || (grabJoint && owner.stats.HasStamina(owner.stats.staminaNeededToBlock * Time.deltaTime) == false) )
            {
                if (grabJoint)
                {
                    Destroy(grabJoint);
                    if (grabbedPart)
                    {
                        grabbedPart.owner.RegisterHit(new HitData { force = 150f, position = transform.position }, 2);
                    }
                    grabbedPart = null;

                }
            }
        }

        //update bot forcefield acceleration / deceleration all in one call
        owner.AddImpulseRemote(currentForcefieldImpulse);


        if ( comboParticles )
        {
            // Emission grows with combo above 1, so Combo 1.2 gives 200; at Combo 1 it is zero.
            comboParticles.emissionRate = (owner.stats.Combo -1f) * 1000f;
        }
	}

    void FixedUpdate()
    {
        if (grabJoint)
        {
            //player is always dragging the thing with them
            body.AddForce(0f, 1f, 0f, ForceMode.Acceleration);
            // While grabbing, both bodies get upward acceleration: 1 for this part and 1.5 *
            // clampedStamina for the held body.
            grabJoint.connectedBody.AddForce(new Vector3(0f, 1.5f * owner.stats.clampedStamina, 0f), ForceMode.Acceleration);
        }
        // Forces queued with AddForce since the last physics step are applied once as
        // acceleration, then cleared.
        body.AddForce(accumulatedForce, ForceMode.Acceleration);
        accumulatedForce = Vector3.zero;
        // The forcefield sum uses the default Force mode, so unlike the queued forces it is
        // divided by mass.
        body.AddForce(currentForceFieldForce);
        // Linear speed is capped at maxVelocity (12) after all forces are added; comparing squared
        // lengths avoids a square root.
        if (body.velocity.sqrMagnitude > maxVelocitySqr)
        {
            body.velocity = body.velocity.normalized * maxVelocity;
        }
    }


    public void AddForce(Vector3 F)
    {
        accumulatedForce += F;
    }
    Vector3 FromV4(Vector4 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }
    Vector3 currentForcefieldImpulse = Vector3.zero;
    Vector3 currentForceFieldForce = Vector3.zero;

    /// <summary>
    /// Expects a boxed Vector4 (xyz is direction times magnitude, and w &gt; 0 marks an AI-only
    /// field); any other type throws InvalidCastException. AI-only fields affect only
    /// CPU-controlled owners.
    /// </summary>
    public void AddImpulse(object impulse)
    {
        Vector4 data = (Vector4)impulse;
        //decode world or player
        bool isWorld = data.w > 0f;
        if (!isWorld || (isWorld && owner.stats.controllerType == CharacterInput.InputType.CPU))
        {            
            currentForcefieldImpulse += FromV4(data);
        }
    }
    /// <summary>
    /// Undoes AddImpulse with the same test. The running sum returns to zero only if each add is
    /// matched by a remove with the same vector, while the owner's controller type stays unchanged.
    /// </summary>
    public void RemoveImpulse(object impulse)
    {
        Vector4 data = (Vector4)impulse;
        bool isWorld = data.w > 0f;
        if ( !isWorld || ( isWorld && owner.stats.controllerType == CharacterInput.InputType.CPU ) )
        {
            currentForcefieldImpulse -= FromV4(data);
        }
    }
    /// <summary>
    /// Same pattern as AddImpulse, but FixedUpdate applies this sum as a continuous force.
    /// </summary>
    public void AddForceExt(object impulse)
    {
        Vector4 data = (Vector4)impulse;
        bool isWorld = data.w > 0f;
        if (!isWorld || (isWorld && owner.stats.controllerType == CharacterInput.InputType.CPU))
        {
            currentForceFieldForce += FromV4(data);
        }
    }
    public void RemoveForceExt(object impulse)
    {
        Vector4 data = (Vector4)impulse;
        bool isWorld = data.w > 0f;
        if (!isWorld || (isWorld && owner.stats.controllerType == CharacterInput.InputType.CPU))
        {
            currentForceFieldForce -= FromV4(data);
        }
    }

    Vector3 ClampVec( Vector3 v, float min, float max )
    {
        float m = Mathf.Clamp( v.magnitude, min, max );
        return v.normalized * m;
    }
}
