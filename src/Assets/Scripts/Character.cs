using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A ragdoll held up and moved only by forces applied each physics step. Whether it counts as
/// balanced comes from periodic ground checks.
/// </summary>
public class Character : MonoBehaviour
{
    public CharacterStats stats;

    //---BODIES---
    public Rigidbody hip;
    public Rigidbody spine0;
    public Rigidbody spine1;
    public Rigidbody head;
    public Rigidbody legUpperLeft;
    public Rigidbody legLowerLeft;
    public Rigidbody legUpperRight;
    public Rigidbody legLowerRight;
    public Rigidbody armUpperLeft;
    public Rigidbody armLowerLeft;
    public Rigidbody handLeft;
    public Rigidbody armUpperRight;
    public Rigidbody armLowerRight;
    public Rigidbody handRight;
    Rigidbody[] rigidBodies;
    CharacterPart[] characterParts;

    //--STANDING--
    //speed used by physical body to reach default position when standing
    public float upForce = 3f;

    //Constant downward force applied to legs to avoid standing on feet edges
    public float downForce = 4f;
    [HideInInspector]
    public bool leftLegUp = false, rightLegUp = false;
    bool leftHipUp = false, rightHipUp = false;

    //current downward force being applied to each leg. When the legs are lifted, the downward force is
    //  dimmed, and normal levels restored when landing.
    float[] legDownForces;

    //balance check settings
    public bool isBalanced = true;

    //flag used by balance routines to determine if the body is near or touching the floor with the
    //  upper legs or lower legs.
    [HideInInspector]
    public bool isGrounded = false;

    //balance recovery timer
    public int notGroundedTimer = 0;

    //raycast start point - also used as threshold of the legs, so the physical character doesnt balance
    //  on the edge of its own feet
    float legRaycastStart = 0.025f, legRaycastRadius = 0.2f, legRaycastDistance = 0.2f;
    bool leftLegGrounded = false, rightLegGrounded = false, hipGrounded = false;

    //balance behavior settings
    public float balancedDrag = 2, nonBalancedDrag = 0.1f;

    //minimum timer time (Time.TIME) before the character gets upright on its own on the ground
    float lostBalanceTime;

    //balance timer threshold
    public int loseBalanceThreshold = 3;

    //if planar distance between hip and head exceed this value, the character will go losing the balance
    [Tooltip("If planar distance between hip and head exceed this value, the character will go losing the balance"), Range(0, 1)]
    public float bendBalanceLoseThreshold = 0.5f;
    int levelGeometryMask = -1;

    //upright recovery threshold
    public float balanceCompensation = 0.5f;

    //Step threshold - when walking, the times when the hip should be "up" (according to cycle phase
    //  position)
    [Range(0.001f, 1f)]
    public float stepThreshold = 0.6f;
    [Range(0.001f, 1f)]
    public float stepHipThreshold = 0.6f;

    //cycle speed
    public float walkCycleSpeed = 3f;

    //Force applied to each leg per cycle, used to "step".
    public float stepLowerForce = 0.3f, stepUpperForce = 0.3f,
        stepBodyForce = 2;

    //Force applied to upper body to keep the legs bend when walking.  High values will make the
    //  character faster - and mostly unstable when running over small obstacles.
    public float legBend = 5;

    //--GETUP--

    //forces being used to getup the character (want to stand up)
    public float getupHandsForce, getupHeadForce;

    //timer to update getupForces if the character falling again
    float lastBalancedTime;

    //---WALKING---
    [HideInInspector]
    public Vector3 preferredVelocity = Vector3.zero, forcedVelocity = Vector3.zero;
    float walkCyclePhase;

    //---FIGHTING---
    [HideInInspector]
    public CharacterPart[] fists;
    [Tooltip("Left Left Right Right")]
    public ConfigurableJoint[] armDefenseJoints;

    //cached attack directions
    Vector3[] attackDirections, kickDirections;

    //cached torque value for punches/kicks
    public float attackSpinForce = 0.5f, attackSpinForceWithWeapon = 10f;
    [Range(0, 1000)]
    public float defenseForce = 200f;
    public float attackForce = 1, kickForce = 1, attackForceDrain = 10, jumpForce = 5;
    float currentAttackSpinForce;

    //hit log queue for torque/combo time reaction purposes
    Queue<CharacterPart.HitData> hits;

    //last hit received
    CharacterPart.HitData lastHit;
    Quaternion[] armDefensiveDefaultPoses, armGrabPoses;
    float currentDodgeForce;
    public float dodgeForce = 10, dodgeRollForce = 200, dodgeForceDrain = 10;
    Vector3 dodgePoint, dodgeTorque, jumpVector;

    //helper method to stock rigidbodies/characterParts/legs
    void GetBodies()
    {
        // Hip is always first; the arrays built from this one follow the same order.
        rigidBodies = new Rigidbody[] { hip, spine0, spine1, head, legUpperLeft, legLowerLeft, legUpperRight, legLowerRight,
            armUpperLeft, armLowerLeft, handLeft, armUpperRight, armLowerRight, handRight};

        characterParts = new CharacterPart[rigidBodies.Length];
        for(int i=0;i<rigidBodies.Length;i++)
        {
            // A missing body or a body without a CharacterPart leaves its slot null and the loop
            // carries on.
            try
            {
                characterParts[i] = rigidBodies[i].gameObject.GetComponent<CharacterPart>();
                characterParts[i].owner = this;
            }
            catch { }
        }
    }

    //Init standing behavior - setup default values at startup.
    void InitStandingForces()
    {
        legDownForces = new float[] { downForce, downForce };
        isGrounded = true;
        // Cleared first because OnBalanced returns early when already balanced. This way the
        // balanced drag values are really applied.
        isBalanced = false;
        OnBalanced();
    }

    //Update standing forces - update all local variables used to calculate forces that apply
    //  standing force simulation.
    void UpdateStandingForces()
    {
        // The lerps below then start from zero.
        if(!stats.isAlive)
        {
            legDownForces[0] = 0;
            legDownForces[1] = 0;
        }

        //lerp downward force to zero when legs are up
        legDownForces[0] = Mathf.Lerp(legDownForces[0], leftLegUp ? 0 : downForce * Level.Current.gravityMultiplier, Time.fixedDeltaTime * 10);

        legDownForces[1] = Mathf.Lerp(legDownForces[1], rightLegUp ? 0 : downForce * Level.Current.gravityMultiplier, Time.fixedDeltaTime * 10);       
    }

    //Call character update every physics update for accuracy
    void FixedUpdate()
    {
        //order is obviously very important here!
        UpdateAttackForces();
        UpdateBlock();
        UpdateStandingForces();
        UpdateWalking();

        if(stats.isAlive)
        {
            ApplyStandingForces(); //will make the character stand upright
            ApplyBalanceCompensation(); //apply velocity forces to the opposite body direction to keep it standing
            ApplyWalkingForces(); //apply walk for the physical body
            ApplyAttackForces();

            ApplyGetupForce();
            TurnTowardsWalkDirection(); //will make the character turn towards movement direction when walking

        }

        ApplyHits();

        KeepDefensiveStance();

    }

    //I like to flatten my vectors in a lot of stuff, so...
    Vector3 FlattenV3(Vector3 src)
    {
        src.y = 0;
        return src;
    }

    //shorthand to planar distance 
    float FlatDistance(Vector3 v1, Vector3 v2)
    {
        return Vector3.Distance(FlattenV3(v1), FlattenV3(v2));
    }

    void Start()
    {
        GetBodies();

        //typical Unity operation
        stats = GetComponent<CharacterStats>();
        //initialize default standing forces
        InitStandingForces();
        InitializeFighting();
        InitializeDefensivePoses();

        StartCoroutine(HandleGetup());

        //we start a coroutine so checks are not made every physics update.
        StartCoroutine(RaycastGrounded());
    }

    //Raycast routine to check distances from the upper/lower legs to the ground.
    //Sets the grounding flags accordingly.
    IEnumerator RaycastGrounded()
    {

        while(true)
        {
            // At 0.75 gravity or less, ground checks are skipped and the character is kept
            // balanced.
            if (Level.Current.gravityMultiplier <= 0.75f)
            {
                if (!isBalanced)
                {
                    OnBalanced();
                }
            }
            else
            {
                {
                    isGrounded = false;
                    leftLegGrounded = false;
                    rightLegGrounded = false;

                    bool detectedGround = false;

                    //planar distance between head and hip (makes sense knowing the standing pose is "head over hip")
                    float headHipDist = Vector3.Distance(FlattenV3(hip.position), FlattenV3(head.position));

                    //if there is too much distance, bending forces must be being applied
                    if (isBalanced && (headHipDist > bendBalanceLoseThreshold ||
                        hip.transform.position.y > head.transform.position.y))
                    {
                        // A bend past the threshold, or the hip above the head, counts as two
                        // missed ground checks.
                        notGroundedTimer += 2;
                    }

                    //balance impact settings
                    if (!isBalanced)
                    {
                        //if the hip touches the ground, mark it as grounded
                        Ray rr = new Ray(hip.transform.position, -Vector3.up);
                        RaycastHit rrh;
                        // A thin cast reaching 0.5 below the hip. Hits on this character's own
                        // body are ignored by comparing roots.
                        if (Physics.SphereCast(rr, legRaycastRadius * 0.1f, out rrh, 0.5f))
                        {
                            if (rrh.collider.transform.root != transform.root)
                            {
                                // hipGrounded is only set here. OnBalanceLost and OnBalanced clear
                                // it.
                                hipGrounded = true;
                            }
                        }
                    }

                    //setup raycast to the left leg
                    Ray r = new Ray(legLowerLeft.transform.position - legLowerLeft.transform.right *
                        legRaycastStart, Vector3.Lerp(-Vector3.up, -legLowerLeft.transform.right, 1f - Level.Current.gravityMultiplier));

                    //raycast, check isGroundedLeft and if it is grounded break the cycle - no need to
                    //  check the other leg.
                    if (Physics.SphereCast(r, legRaycastRadius, legRaycastDistance))
                    {
                        isGrounded = true;
                        detectedGround = true;
                        leftLegGrounded = true;
                    }

                    //if leftLeg isnt grounded, perform a raycast for it
                    if (!isGrounded)
                    {
                        r = new Ray(legLowerRight.transform.position - legLowerRight.transform.right *
                            legRaycastStart, Vector3.Lerp(-Vector3.up, -legLowerRight.transform.right, 1f - Level.Current.gravityMultiplier));
                        if (Physics.SphereCast(r, legRaycastRadius, legRaycastDistance))
                        {
                            isGrounded = true;
                            detectedGround = true;
                            rightLegGrounded = true;
                        }
                    }

                    // Each check with no ground adds 1 and each with ground takes 1. For example,
                    // from 2 with threshold 3, two missed checks (0.2 s) reach 4 and the balance
                    // is lost.
                    if (!detectedGround && !hipGrounded)
                    {
                        notGroundedTimer += 1;
                    }
                    else if (detectedGround || (hipGrounded))
                    {
                        notGroundedTimer -= 1;
                    }

                    if (notGroundedTimer > loseBalanceThreshold)
                    {
                        OnBalanceLost();
                    }
                    else
                    {
                        // Reaching 0 or below calls OnBalanced, which sets the counter back to 2.
                        if (notGroundedTimer <= 0)
                        {
                            OnBalanced();
                        }
                    }

                    // The cap is applied after the decision, so a larger value such as a jump's 15
                    // counts for one check only. After that it is held at 6 with the default
                    // threshold.
                    notGroundedTimer = notGroundedTimer < -loseBalanceThreshold * 2 ? loseBalanceThreshold * 2 : notGroundedTimer > loseBalanceThreshold * 2 ? loseBalanceThreshold * 2 : notGroundedTimer;
                }
            }

            // Ground checks run 10 times a second, not every physics step.
            yield return new WaitForSeconds(0.1f);
        }

    }

    //Make sure the body moves towards walking direction. Only apply attack forces if currently not swinging
    void TurnTowardsWalkDirection()
    {
        // Turning is skipped while either fist is punching.
        if (isBalanced && isGrounded

            && !fists[0].isPunching && !fists[1].isPunching)
        {
            float torque = externalTurnForce;
            if (velocityMagnitude > 0.1f)
            {
                // The torque comes from the dot of the wanted direction with the hip's up axis,
                // times -50.
                torque += Vector3.Dot(preferredVelocity.normalized, hip.transform.up) * (-50);
            }
            // Velocity change, so the same turn applies whatever the bodies' mass.
            hip.AddRelativeTorque(torque, 0, 0, ForceMode.VelocityChange);
            spine1.AddRelativeTorque(torque, 0, 0, ForceMode.VelocityChange);
            spine0.AddRelativeTorque(torque, 0, 0, ForceMode.VelocityChange);
        }

    }

    //make sure the body faces the desired world point
    public void TurnTowards(Vector3 worldPoint)
    {
        if (isBalanced && isGrounded)
        {
            Vector3 dir = (worldPoint - hip.transform.position).normalized;
            float torque = -Vector3.Dot(dir, hip.transform.up) * attackSpinForce;

            hip.AddRelativeTorque(torque, 0, 0, ForceMode.VelocityChange);
            spine1.AddRelativeTorque(torque, 0, 0, ForceMode.VelocityChange);
            spine0.AddRelativeTorque(torque, 0, 0, ForceMode.VelocityChange);
            head.AddRelativeTorque(torque, 0, 0, ForceMode.VelocityChange);
        }
    }

    //make sure the body moves in the desired direction seconds given impulse
    public void AddImpulse(Vector3 impulse)
    {
        forcedVelocity = forcedVelocity + impulse;
    }
    public void AddImpulseRemote(object impulse)
    {
        // Unlike AddImpulse, remote impulses are dropped while off balance or peaceful. The
        // argument must be a boxed Vector3 or the cast throws.
        if(!isBalanced || isPeaceful)
        {
            return;
        }
        forcedVelocity = forcedVelocity + (Vector3)impulse;
    }

    public float externalTurnForce
    {
        get;
        set;
    }

    //Apply standing forces (from hip and head) to keep body "karate-kid" standing
    void ApplyBalanceCompensation()
    {
        if (isBalanced)
        {
            Vector3 vel = head.velocity;
            // Damps the head's motion and pushes the hip a quarter as hard the other way, keeping
            // the head over the hip.
            head.AddForce(-vel * balanceCompensation * Level.Current.gravityMultiplier, ForceMode.VelocityChange);
            hip.AddForce(vel * balanceCompensation * 0.25f * Level.Current.gravityMultiplier, ForceMode.VelocityChange);
        }
    }

    void ApplyStandingForces()
    {
        //apply forces to hip and head
        if (isBalanced && isGrounded)
        {
            //apply force to head pulling the head towards standing position. The point the force is being applied is 
            //  above the upper transform
            head.AddForceAtPosition(Vector3.up * upForce * Level.Current.gravityMultiplier,
                head.position + Vector3.up * 2f, ForceMode.VelocityChange);

            //apply legs down force to avoid falling when standing on edge
            legLowerLeft.AddForceAtPosition((legLowerLeft.transform.right + Vector3.up) * (-legDownForces[0]) * Level.Current.gravityMultiplier,
                legLowerLeft.transform.position - legLowerLeft.transform.right,
                ForceMode.VelocityChange);

            legLowerRight.AddForceAtPosition((legLowerRight.transform.right + Vector3.up) * (-legDownForces[1]) * Level.Current.gravityMultiplier,
                legLowerRight.transform.position - legLowerRight.transform.right,
                ForceMode.VelocityChange);

        }
    }

    //getup handling - apply a force to make the character get up when its not balanced
    IEnumerator HandleGetup()
    {
        while (true)
        {
            // Runs only while fallen with the hip on the ground. Every 0.16 s the hand force
            // shrinks and the head force grows toward 12 × stamina.
            if (!isBalanced && hipGrounded)
            {
                //make sure default is achieved in case this character isnt a user-controlled one
                if (getupHeadForce <= 0)
                {
                    // The first pass seeds the forces.
                    getupHandsForce = 6f * Level.Current.gravityMultiplier;
                    getupHeadForce = 0.1f * Level.Current.gravityMultiplier;
                    leftLegUp = false;
                    rightLegUp = false;

                    
                }
                else
                {
                    getupHandsForce = Mathf.Lerp(getupHandsForce, 0, 0.1f) * Level.Current.gravityMultiplier;
                    
                    // For example, 0.1 with stamina 1 becomes 9.62 after one pass at gravity 1.
                    // The gravity multiplier is applied here and again in ApplyGetupForce.
                    getupHeadForce = Mathf.Lerp(getupHeadForce, 12f * stats.clampedStamina, 0.8f) * Level.Current.gravityMultiplier;

                }
                yield return new WaitForSeconds(0.16f);
            }
            else
            {
                getupHeadForce = 0;
                getupHandsForce = 0;
            }
            // When not getting up, the forces are cleared and checked again next frame.
            yield return null;
        }
    }

    //apply getup forces calculated in method GetupHand/GetupHead
    void ApplyGetupForce()
    {
        // Hands and lower legs are pushed down and the hip and head up. Nothing is applied unless
        // fallen with the hip grounded.
        if (isBalanced || !hipGrounded)
        {
            getupHandsForce = 0;
            getupHeadForce = 0;
            return;
        }

        handLeft.AddForce(Vector3.up * -getupHandsForce * Level.Current.gravityMultiplier, ForceMode.VelocityChange);
        handRight.AddForce(Vector3.up * -getupHandsForce * Level.Current.gravityMultiplier, ForceMode.VelocityChange);

        legLowerLeft.AddForce(Vector3.up * -getupHeadForce * Level.Current.gravityMultiplier, ForceMode.VelocityChange);
        legLowerRight.AddForce(Vector3.up * -getupHeadForce * Level.Current.gravityMultiplier, ForceMode.VelocityChange);

        hip.AddForce(Vector3.up * getupHeadForce * Level.Current.gravityMultiplier, ForceMode.VelocityChange);

        head.AddForce(Vector3.up * getupHeadForce * 0.5f * Level.Current.gravityMultiplier, ForceMode.VelocityChange);

    }

    //change rigidbody drag by the balanced flag (balanced flag should be changed according
    //  to the ground check).
    void OnBalanceLost()
    {
        // Does nothing if already off balance, so lostBalanceTime keeps the first fall.
        if (!isBalanced)
        {
            return;
        }

        hipGrounded = false;
        lostBalanceTime = Time.time;

        for (int i = 0; i < rigidBodies.Length; i++)
        {
            // Low drag lets the whole body fall freely.
            rigidBodies[i].drag = nonBalancedDrag;
            rigidBodies[i].angularDrag = nonBalancedDrag;
        }

        isBalanced = false;
    }
    void OnBalanced()
    {
        // Reset even when already balanced, which keeps the counter from running down.
        notGroundedTimer = 2;

        if (isBalanced)
        {
            return;
        }

        hipGrounded = false;

        lastBalancedTime = Time.time;

        for (int i = 0; i < rigidBodies.Length; i++)
        {
            if(rigidBodies[i] != handLeft && rigidBodies[i] != handRight &&
                rigidBodies[i] != armUpperLeft && armUpperRight != rigidBodies[i] &&
                rigidBodies[i] != armLowerLeft && rigidBodies[i] != armLowerRight)
            {
                rigidBodies[i].drag = balancedDrag * Level.Current.gravityMultiplier;
                rigidBodies[i].angularDrag = balancedDrag * Level.Current.gravityMultiplier;
            }
            else
            {
                // Arms and hands get a tenth of the drag so they swing freely while standing.
                rigidBodies[i].drag = (balancedDrag * 0.1f) * Level.Current.gravityMultiplier;
                rigidBodies[i].angularDrag = (balancedDrag * 0.1f) * Level.Current.gravityMultiplier;
            }
        }

        isBalanced = true;
    }


    //characters current velocity - final velocity is the sum of "preferred velocity" (i.e. the one the controller
    //  script stablishes) plus external force being casted by other ns (i.e. a punch makes the body heads west as a
    //  result)
    Vector3 currentVelocity, currentVelocityNormalized;
    float velocityMagnitude;

    void UpdateWalking()
    {

        //apply and clear external turning forces
        externalTurnForce = Mathf.Lerp(externalTurnForce, 0f, Time.fixedDeltaTime * 0.5f);

        //calculate working velocities variables
        currentVelocity = preferredVelocity + forcedVelocity;
        // Only horizontal motion drives walking.
        currentVelocity.y = 0;
        currentVelocityNormalized = currentVelocity.normalized;
        velocityMagnitude = currentVelocity.magnitude;

        //stop walking cycle when not moving - otherwise update phase time
        if (velocityMagnitude < 0.1f)
        {
            walkCyclePhase = 0;
            rightLegUp = false;
            leftLegUp = false;
            rightHipUp = false;
            leftHipUp = false;
        }
        else
        {
            walkCyclePhase += Time.fixedDeltaTime * walkCycleSpeed;

            //calculate threshold for up/down for each leg
            float sinWalk = Mathf.Sin(walkCyclePhase);
            // The legs alternate on one sine. The right is up above +stepThreshold and the left
            // below -stepThreshold. At 0.6 each leg is up about 30% of the cycle. At
            // walkCycleSpeed 3 a full cycle lasts about 2.1 s.
            rightLegUp = (sinWalk > stepThreshold);
            leftLegUp = (sinWalk < -stepThreshold);

            rightHipUp = sinWalk > stepHipThreshold;
            leftHipUp = sinWalk < -stepHipThreshold;
        }

        //lerp forcedVelocity to zero with time
        forcedVelocity = Vector3.Lerp(forcedVelocity, Vector3.zero, Time.fixedDeltaTime * 2f);
    }

    void ApplyWalkingForces()
    {
        if (!isBalanced || !isGrounded)
        {
            return;
        }

        //force being applied to the steping leg
        if (velocityMagnitude > 0.1f)
        {

            //If upper leg is not lifted, apply "step" force to hip and upper body to "force" step
            //  otherwise it will be quite impossible to balance and advance at the same time
            if (leftHipUp)
            {
                hip.AddForceAtPosition(Vector3.up * upForce * stepBodyForce * Level.Current.gravityMultiplier,
                    legUpperLeft.transform.position, ForceMode.VelocityChange);

                spine0.AddForceAtPosition(Vector3.up * upForce * stepBodyForce * Level.Current.gravityMultiplier,
                    legUpperLeft.transform.position, ForceMode.VelocityChange);

                spine1.AddForceAtPosition(Vector3.up * upForce * stepBodyForce * Level.Current.gravityMultiplier,
                    legUpperLeft.transform.position, ForceMode.VelocityChange);


                // While one hip is lifted, the other leg is pressed down twice as hard.
                // UpdateStandingForces then eases this back.
                legDownForces[1] = downForce * 2;

            }

            if (rightHipUp)
            {
                hip.AddForceAtPosition(Vector3.up * upForce * stepBodyForce * Level.Current.gravityMultiplier,
                    legUpperRight.transform.position, ForceMode.VelocityChange);

                spine0.AddForceAtPosition(Vector3.up * upForce * stepBodyForce * Level.Current.gravityMultiplier,
                    legUpperRight.transform.position, ForceMode.VelocityChange);

                spine1.AddForceAtPosition(Vector3.up * upForce * stepBodyForce * Level.Current.gravityMultiplier,
                    legUpperRight.transform.position, ForceMode.VelocityChange);


                legDownForces[0] = downForce * 2;

            }

            if (leftLegUp)
            {
                // The raised leg is pushed in the walk direction at a point 0.2 behind it.
                legLowerLeft.AddForceAtPosition(currentVelocity.normalized * stepLowerForce * Level.Current.gravityMultiplier,
                    legLowerLeft.transform.position - legLowerLeft.transform.right * 0.2f, ForceMode.VelocityChange);
            }

            if (rightLegUp)
            {
                legLowerRight.AddForceAtPosition(currentVelocity.normalized * stepLowerForce * Level.Current.gravityMultiplier,
                    legLowerRight.transform.position - legLowerRight.transform.right * 0.2f, ForceMode.VelocityChange);
            }
        }


    }

    //Get forces from torque coming from dodging/blocking, etc
    void UpdateBlock()
    {
        stats.ValidateBlock();
        
        // The dodge force is drained here and again in UpdateAttackForces. From 10 at drain 10, it
        // reaches zero in 0.5 s.
        currentDodgeForce = Mathf.MoveTowards(currentDodgeForce, 0, Time.fixedDeltaTime * dodgeForceDrain);
        dodgeTorque = Vector3.Lerp(dodgeTorque, Vector3.zero, Time.fixedDeltaTime * dodgeForceDrain);
    }

    //Get forces from attacks to body if punching/kicking
    void UpdateAttackForces()
    {

        // When not alive, punches, spin and dodge stop at once.
        if (!stats.isAlive)
        {
            currentDodgeForce = 0;
            attackDirections[0] = Vector3.zero;
            attackDirections[1] = Vector3.zero;
            currentAttackSpinForce = 0;
            return;
        }

        // While dodging, the fists are pulled toward the dodge point.
        attackDirections[0] = attackDirections[0] + (dodgePoint - fists[0].transform.position).normalized * currentDodgeForce;
        attackDirections[1] = attackDirections[1] + (dodgePoint - fists[1].transform.position).normalized * currentDodgeForce;

        currentDodgeForce = Mathf.MoveTowards(currentDodgeForce, 0, Time.fixedDeltaTime * dodgeForceDrain);

        //lerp spine forces
        currentAttackSpinForce = Mathf.Lerp(currentAttackSpinForce, 0, Time.fixedDeltaTime * attackForceDrain);

        for (int i = 0; i < 2; i++)
        {
            attackDirections[i] = Vector3.Lerp(attackDirections[i], Vector3.zero, Time.fixedDeltaTime * attackForceDrain);

            kickDirections[i] = Vector3.Lerp(kickDirections[i], Vector3.zero, Time.fixedDeltaTime * attackForceDrain);

        }
    }

    //Get forces from implications from spine being torqued
    void ApplyAttackForces()
    {
        if (isPeaceful)
        {
            return;
        }

        // A held weapon takes the punch force in place of the hand.
        if(leftHandWeapon)
        {
            leftHandWeapon.AddForce(attackDirections[0]);
        }
        else
        {
            handLeft.AddForce(attackDirections[0], ForceMode.VelocityChange);
        }
        if(rightHandWeapon)
        {
            rightHandWeapon.AddForce(attackDirections[1]);
        }
        else
        {
            handRight.AddForce(attackDirections[1], ForceMode.VelocityChange);
        }


        spine1.AddRelativeTorque(Vector3.right * currentAttackSpinForce, ForceMode.VelocityChange);
        spine0.AddRelativeTorque(Vector3.right * currentAttackSpinForce, ForceMode.VelocityChange);
        hip.AddRelativeTorque(Vector3.right * currentAttackSpinForce, ForceMode.VelocityChange);

        legLowerLeft.AddForce(kickDirections[0], ForceMode.VelocityChange);
        legLowerRight.AddForce(kickDirections[1], ForceMode.VelocityChange);

        hip.AddTorque(dodgeTorque, ForceMode.VelocityChange);
        spine0.AddTorque(dodgeTorque, ForceMode.VelocityChange); 
        spine1.AddTorque(dodgeTorque, ForceMode.VelocityChange); 
        head.AddTorque(dodgeTorque, ForceMode.VelocityChange);

        for (int i = 0; i < rigidBodies.Length; i++)
        {
            // The jump impulse goes to every body once, then is cleared.
            rigidBodies[i].AddForce(jumpVector * Level.Current.gravityMultiplier, ForceMode.VelocityChange);
        }
        jumpVector = Vector3.zero;
    }

    //Everything on hits is there.

    //the character gets hit by something
    public void RegisterHit(CharacterPart.HitData hit, int balanceImpact = 2)
    {
        // Only the latest hit in a step is applied. Its balance impact adds to the ground counter,
        // so two hits add 4 by default.
        lastHit = hit;
        notGroundedTimer += balanceImpact; //character suffered balance impact proportional to force received
    }

    //implements hit forces received
    void ApplyHits()
    {
        if (lastHit != null)
        {
            //use shorthand
            CharacterPart.HitData hit = lastHit;

            //apply explosion forces to all rigidbodies of this character
            for (int i = 0; i < rigidBodies.Length; i++)
            {
                // Explosion radius 1, with 0.33 upward lift.
                rigidBodies[i].AddExplosionForce(hit.force, hit.position, 1f, 0.33f);
            }

            lastHit = null;
        }
    }

    void KeepDefensiveStance()
    {
        if (isBalanced && !isPeaceful)
        {
            hip.AddForce(Vector3.up * -currentDodgeForce, ForceMode.VelocityChange);
            head.AddForce(Vector3.up * -currentDodgeForce * 0.5f, ForceMode.VelocityChange);
            spine1.AddForce(Vector3.up * -currentDodgeForce, ForceMode.VelocityChange);

            //dodge damping
            if (forcedVelocity.sqrMagnitude > 2)
            {
                handLeft.AddForce((hip.transform.up + Random.insideUnitSphere) * 0.99f * Random.Range(0f, 1f), ForceMode.VelocityChange);
                handRight.AddForce((-hip.transform.up + Random.insideUnitSphere) * 0.99f * Random.Range(0f, 1f), ForceMode.VelocityChange);
            }

            // Joints 0–1 belong to the left fist and 2–3 to the right.
            for (int i = 0; i < 4; i++)
            {
                JointDrive drive = armDefenseJoints[i].slerpDrive;
                Quaternion r = armDefenseJoints[i].targetRotation;

                // Called from FixedUpdate, where Time.deltaTime is the fixed step.
                r = Quaternion.Lerp(r, fists[i < 2 ? 0 : 1].hasGrab ? armGrabPoses[i] : armDefensiveDefaultPoses[i], Time.deltaTime);
                if (fists[i < 2 ? 0 : 1].hasGrab)
                {
                    // Grabbing holds the arm stiff. Punching or being pushed makes it limp.
                    // Otherwise the spring eases toward defenseForce × stamina.
                    drive.positionSpring = 1000f;
                }
                else
                if (fists[i < 2 ? 0 : 1].isPunching || forcedVelocity.sqrMagnitude > 2)
                {
                    drive.positionSpring = 0;
                }
                else
                {
                    drive.positionSpring = Mathf.Lerp(drive.positionSpring, defenseForce * stats.clampedStamina, Time.deltaTime * 0.25f);
                }

                armDefenseJoints[i].slerpDrive = drive;

            }
        }

        if(isPeaceful && isBalanced)
        {
            float t = Mathf.Sin(Time.time * 0.5f);
            spine1.AddForce(spine1.transform.up * t * 2f, ForceMode.Force);

            for (int i = 0; i < 4; i++)
            {
                // While peaceful, each arm joint now and then picks a random spring from 0 to 100
                // for an idle pose.
                if(Time.time > lastDefensivePeacefulAnimationChange[i] + Random.Range(0.65f, 25f) && Random.Range(0, 100) > 80)
                {
                    lastDefensivePeacefulAnimationChange[i] = Time.time;
                    defensivePeacefulWeight[i] = Random.Range(0f, 100f);
                }
                
                JointDrive drive = armDefenseJoints[i].slerpDrive;
                drive.positionSpring = Mathf.Lerp(drive.positionSpring, defensivePeacefulWeight[i], Time.deltaTime);
                armDefenseJoints[i].slerpDrive = drive;
            }
        }

        if(!isBalanced)
        {
            for (int i = 0; i < 4; i++)
            {
                JointDrive drive = armDefenseJoints[i].slerpDrive;
                // Arms go limp while off balance.
                drive.positionSpring = 0;
                armDefenseJoints[i].slerpDrive = drive;

            }
        }
    }

    void InitializeFighting()
    {
        hits = new Queue<CharacterPart.HitData>();
        attackDirections = new Vector3[] { Vector3.zero, Vector3.zero };
        kickDirections = new Vector3[] { Vector3.zero, Vector3.zero };
        fists = new CharacterPart[] { handLeft.GetComponent<CharacterPart>(), handRight.GetComponent<CharacterPart>() };
    }

    void InitializeDefensivePoses()
    {
        armDefensiveDefaultPoses = new Quaternion[] { armDefenseJoints[0].targetRotation, armDefenseJoints[1].targetRotation,
            armDefenseJoints[2].targetRotation, armDefenseJoints[3].targetRotation };

        armGrabPoses = new Quaternion[] { new Quaternion(0, 0, 1, 1), new Quaternion(0, 0, 0, 1), new Quaternion(0, 0, -1, 1), new Quaternion(0, 0, 0, 1) };
    }

    //Makes the character receive dodge forces in response of attacks to a point in 3D space
    public void Block(Vector3 worldPoint, Vector3 incomingVelocity, int handIndex)
    {
        if(stats.CanBlock() && stats.isAlive)
        {
            if (isBalanced)
            {
                dodgePoint = worldPoint;
                // The dodge point is always at height 2.
                dodgePoint.y = 2f;
                Vector3 back = (worldPoint - head.transform.position).normalized;
                // Standing, the character steps back 3 away from the point. Fallen, it rolls about
                // the hip's right axis instead, with the sign taken from the hand.
                forcedVelocity = forcedVelocity + (FlattenV3(back) * -3f);
                currentDodgeForce = dodgeForce;
            }
            else
            {
                dodgeTorque = dodgeTorque + hip.transform.right * (handIndex == 0 ? -1 : 1) * dodgeRollForce;
            }
        }
    }

    public void BlockNoTarget()
    {
        // Blocks at a point one unit in front of the head with a random hand, 0 or 1.
        Block(head.transform.position + head.transform.forward, -head.transform.forward, Random.Range(0, 100) % 2);
    }

    //Makes this character punch with left hand (side == 0) or right hand (side == 1)
    //towards a desired point in space
    //side == 0 => left, side == 1 = right
    public void Attack(int side, Vector3 worldPoint)
    {        
        if(!stats.isAlive)
        {
            return;
        }

        // Measures the flat distance from the head to the target.
        float headHipDist = FlatDistance(head.transform.position, worldPoint);
        float sqrHand = (worldPoint - (side == 0 ? handLeft : handRight).transform.position).sqrMagnitude;
        float sqrLeg = (worldPoint - (side == 0 ? legLowerLeft : legLowerRight).transform.position).sqrMagnitude;

        //if they are trying to attack a character 5m away, we can assume they want to execute into him
        if(headHipDist > 5f)
        {
            AddImpulse((worldPoint - hip.position).normalized * 10f);
            sqrLeg = float.MaxValue;
        }

        // A kick only happens off the ground and when the foot is nearer the target than the hand.
        if(sqrLeg < sqrHand && !isGrounded)
        {
            Kick(side, worldPoint);
            return;
        }

        // The whole flat offset is added. A target 2 away adds 2 of velocity.
        forcedVelocity = forcedVelocity + FlattenV3(worldPoint - hip.position);

        Vector3 dir = worldPoint - (side == 0 ? handLeft : handRight).transform.position;
        dir.Normalize();

        attackDirections[side] = dir * attackForce;

        //we will treat weapon attacks in a different way since they are way more intense. spinForce*weaponMult
        bool hasWeapon = (leftHandWeapon != null && side == 0) || (rightHandWeapon != null && side == 1);
        // ±1 by which side of the hip's up axis the target lies on. Mathf.Sign gives 1 for 0.
        float targetMult = Mathf.Sign(Vector3.Dot(Vector3.Normalize(FlattenV3(hip.transform.up)), Vector3.Normalize(FlattenV3(worldPoint - hip.transform.position))));
        currentAttackSpinForce += (hasWeapon ? attackSpinForceWithWeapon : attackSpinForce) *
            targetMult * (side == 0 ? -1 : 1) * stats.clampedStamina;

        AddImpulse(dir * 10f);

        // Each punch counts as one missed ground check.
        notGroundedTimer += 1;
        fists[side].OnAttack();

        // A 34% chance of a grunt, from values 66–99 out of 0–99.
        if(Random.Range(0, 100) > 65)
        {
            // Play gives null during the category's cooldown or at zero volume.
            AudioObject ao = AudioManager.Play("Grunt", head.transform.position, 1f);
            if(ao != null)
            {
                face.MakeNoise(ao.clip.length);
            }
        }
    }

    public void Kick(int side, Vector3 worldPoint)
    {
        if(!stats.isAlive)
        {
            return;
        }

        Vector3 dir = (worldPoint - (side == 0 ? handLeft : handRight).transform.position);
        dir.Normalize();

        kickDirections[side] = dir * kickForce * stats.clampedStamina;
        // Set, not added, so a kick replaces any punch spin.
        currentAttackSpinForce = attackSpinForce * (side == 0 ? -1 : 1);

        dodgeTorque = dodgeTorque + Vector3.up * 300f;

        // Drops that leg's down force so it can lift. UpdateStandingForces eases it back.
        legDownForces[side] = 0;
    }

    //if the character has enough stamina, it jumps
    public void Jump()
    {
        if (stats.isAlive && !isPeaceful && isGrounded && isBalanced && stats.HasStamina(stats.staminaNeededToJump))
        {
            // Balance is lost first so the body flies loose. A counter of 15 is capped to 6 after
            // one check, so with ground it takes about six more checks, 0.6 s, to stand again.
            OnBalanceLost();
            notGroundedTimer = 15;
            jumpVector = jumpVector + (Vector3.up + FlattenV3(preferredVelocity)).normalized * jumpForce;
            attackDirections[0] = Vector3.up * jumpForce * 2f;
            attackDirections[1] = Vector3.up * jumpForce * 2f;
        }
    }


    //weapon handling
    public Weapon rightHandWeapon, leftHandWeapon;
    public void PickupWeapon(int side, Weapon weapon)
    {
        if(side == 0)
        {
            // Only an empty hand takes a weapon, and only if Attach succeeds.
            if(null == leftHandWeapon)
            {
                if(weapon.Attach(handLeft))
                {
                    leftHandWeapon = weapon;
                    leftHandWeapon.owner = this;
                }                
            }
        }
        else
        {
            if(null == rightHandWeapon)
            {
                if(weapon.Attach(handRight))
                {
                    rightHandWeapon = weapon;
                    rightHandWeapon.owner = this;
                }               
            }
        }
    }
    public void DetachWeapon(Weapon sender)
    {

        
        // A weapon held by neither hand is ignored.
        if(sender == rightHandWeapon)
        {
            sender.Detach();
            rightHandWeapon = null;
        }
        else if(sender == leftHandWeapon)
        {
            sender.Detach();
            leftHandWeapon = null;
        }
    }

    //this character has been targetted and it must indicate it (using the target material)
    public Material playerMarkerMaterial;
    public void AddTarget(Color color)
    {
        // Colours add up. The highlight fades every frame, so a target stays lit only while it is
        // added again each frame.
        highlightColor = highlightColor + color;
    }

    //remains highlighted until target flags get cleared this frame
    void UpdateHighlight()
    {
        // sharedMaterial, so every renderer using this material takes the colour.
        bodyRenderer.sharedMaterial.SetColor("_Highlight", highlightColor);
        highlightColor = Color.Lerp(highlightColor, Color.black, Time.deltaTime * 10f);
    }

    //face
    public FaceController face;

    //if character is k.o, do the dizzy animation
    public ParticleSystem unconsciousParticles;

    //the character is peaceful, which means it wont attack
    public bool isPeaceful = false;
    //which defence joints have been changed
    float[] lastDefensivePeacefulAnimationChange = new float[4];
    float[] defensivePeacefulWeight = new float[4];

    //highlight tint
    Color highlightColor = Color.black;
    public SkinnedMeshRenderer bodyRenderer;

    void Update()
    {
        UpdateHighlight();
        // While not alive, the dizzy particles follow the head and both weapons are dropped.
        if(!stats.isAlive)
        {
            unconsciousParticles.transform.position = head.transform.position - head.transform.right * 0.5f +
                new Vector3(0f, 0.25f, 0f);
            if(!unconsciousParticles.isPlaying)
            {
                unconsciousParticles.Play();
            }

            //drop weapons
            if(rightHandWeapon != null)
            {
                rightHandWeapon.Detach();
                rightHandWeapon = null;
            }
            if(leftHandWeapon != null)
            {
                leftHandWeapon.Detach();
                leftHandWeapon = null;
            }
        }
        else
        {
            if(unconsciousParticles.isPlaying)
            {
                unconsciousParticles.Stop();
            }
        }
    }
}
