/*
 * Animates a character's face (jaw, eyelids and eyes), plays nose-bleed and drool particles, and
 * plays random blabber sounds while the character lives. Start launches three coroutines that set
 * timing and targets: one flags blinks, one picks jaw targets every tenth of a second, and one now
 * and then plays a blabber clip. Update then eases the jaw, lids and eyes toward those targets
 * each frame. MakeNoise sets lastVoiceTime, which keeps the mouth moving and holds off more
 * blabber until the sound ends.
 */
using UnityEngine;
using System.Collections;

public class FaceController : MonoBehaviour {

    /// <summary>
    /// Static, so every face shares it; the first Start to run looks it up, and later ones skip the
    /// lookup once it is no longer -1.
    /// </summary>
    static int blabberAudioID = -1;

    private CharacterStats stats;
    private Character owner;

    public Transform leftUpperLid;
    public Transform leftLowerLid;
    public Transform rightUpperLid;
    public Transform rightLowerLid;
    public Transform jaw;

    public float upperOpen;
    public float upperClosed;
    public float lowerOpen;
    public float lowerClosed;

    private bool isBlinking = false;
    public float blinkRate = 3;

    public bool lookAtCamera = true;

    /// <summary>
    /// Seconds of nose bleed left; Update plays the blood particles while it is positive and counts
    /// it down to zero.
    /// </summary>
    public float noseBleed;
    public ParticleSystem noseBleedParticles;
    public ParticleSystem droolParticles;
    public ParticleSystem bloodDrops;

    public Transform leftEye;
    public Transform rightEye;

    public ParticleSystem voiceVisualization;
    /// <summary>
    /// Time at which the current sound ends, set by MakeNoise; UpdateMouth animates speech until
    /// then, and UpdateBlabber waits past it.
    /// </summary>
    private float lastVoiceTime;

    public float mouthClosedAngle;
    /// <summary>
    /// The coroutines set the target angles and Update eases the current angles toward them; a side
    /// angle of 270 is the neutral pose.
    /// </summary>
    private float mouthTargetOpenAngle;
    private float mouthOpenAngle;

    public float maxMouthOpenAngle = 30;
    private float mouthSideAngle = 270;
    private float mouthSideTargetAngle = 270;

    void Start() {

        if (blabberAudioID == -1) {
            blabberAudioID = AudioManager.GetCategoryIndex("Blabber");
        }

        stats = GetComponent<CharacterStats>();
        owner = GetComponent<Character>();

        StartCoroutine(UpdateBlinking());
        StartCoroutine(UpdateMouth());
        StartCoroutine(UpdateBlabber());

        // Stopped here so the bleed particles run only while noseBleed is positive.
        noseBleedParticles.Stop();
        bloodDrops.Stop();

    }

    IEnumerator UpdateBlabber() {
        while (true) {
            // The integer Random.Range(4, 10) gives 4 to 9 and is re-rolled on every frame's
            // check, so blabber starts at least 4 seconds after the last sound ends.
            if (owner.stats.isAlive && Time.time > lastVoiceTime + Random.Range(4, 10)) {
                // The roll is 0 to 99 and only 81 to 99 pass, about a 19 percent chance per try.
                if (Random.Range(0, 100) > 80) {
                    // Say something random
                    var blabber = AudioManager.Play("Blabber", transform.position, Random.Range(0.75f, 1.00f), 0f);
                    if (null != blabber && null != blabber.clip) {
                        // Opens the mouth for the clip's length; the wait below then adds a pause
                        // of 1 to 4 seconds after the clip.
                        MakeNoise(blabber.clip.length);

                        yield return new WaitForSeconds(blabber.clip.length + Random.Range(1, 5));
                    } else {
                        yield return new WaitForSeconds(Random.Range(1, 10));
                    }
                } else {
                    yield return new WaitForSeconds(Random.Range(1, 10));
                }
            }
            // When blabber is not yet allowed, the check runs again next frame.
            yield return null;
        }
    }

    /// <summary>
    /// Runs every frame; the lid and eye work depends on owner.stats.isAlive.
    /// </summary>
    void Update() {
        // Mouth angle track
        mouthOpenAngle = Mathf.Lerp(mouthOpenAngle, mouthTargetOpenAngle, Time.deltaTime * 20);
        // A factor of deltaTime*20 closes about a third of the gap per frame at 60 fps; the side
        // angle uses half that rate, so the sway is slower.
        mouthSideAngle = Mathf.Lerp(mouthSideAngle, mouthSideTargetAngle, Time.deltaTime * 10);
        // X carries the side sway around 270 and Y carries the opening angle.
        jaw.localRotation = Quaternion.Euler(mouthSideAngle, mouthOpenAngle, 0);

        // Nose bleed
        if (noseBleed > 0) {
            // Started once when a bleed begins, not every frame.
            if (!noseBleedParticles.isPlaying) {
                noseBleedParticles.Play();
                bloodDrops.Play();
            }
            noseBleed -= Time.deltaTime;
            // On running out, the value is pinned to zero and both systems are stopped, so the
            // isPlaying check above restarts them the next time noseBleed is set.
            if (noseBleed <= 0) {
                noseBleed = 0;
                noseBleedParticles.Stop();
                bloodDrops.Stop();
            }
        }

        // Blinking
        if (owner.stats.isAlive) {
            if (isBlinking) {
                leftUpperLid.localRotation = Quaternion.Lerp(leftUpperLid.localRotation, Quaternion.Euler(270, upperClosed, 0), Time.deltaTime * 20);
                rightUpperLid.localRotation = Quaternion.Lerp(rightUpperLid.localRotation, Quaternion.Euler(270, upperClosed, 0), Time.deltaTime * 20);

                leftLowerLid.localRotation = Quaternion.Lerp(leftLowerLid.localRotation, Quaternion.Euler(270, lowerClosed, 0), Time.deltaTime * 20);
                rightLowerLid.localRotation = Quaternion.Lerp(rightLowerLid.localRotation, Quaternion.Euler(270, lowerClosed, 0), Time.deltaTime * 20);

                // The blink ends once the right upper lid's Y angle is within one degree of
                // upperClosed; that lid stands for all four, which then ease open in later frames.
                if (rightUpperLid.localRotation.eulerAngles.y >= upperClosed - 1) {
                    isBlinking = false;
                }

            } else {
                leftUpperLid.localRotation = Quaternion.Lerp(leftUpperLid.localRotation, Quaternion.Euler(270, upperOpen, 0), Time.deltaTime * 20);
                rightUpperLid.localRotation = Quaternion.Lerp(rightUpperLid.localRotation, Quaternion.Euler(270, upperOpen, 0), Time.deltaTime * 20);

                leftLowerLid.localRotation = Quaternion.Lerp(leftLowerLid.localRotation, Quaternion.Euler(270, lowerOpen, 0), Time.deltaTime * 20);
                rightLowerLid.localRotation = Quaternion.Lerp(rightLowerLid.localRotation, Quaternion.Euler(270, lowerOpen, 0), Time.deltaTime * 20);
            }

            // Looking
            if (lookAtCamera) {
                // Each eye slerps toward the main camera at deltaTime*30, so it follows almost at
                // once.
                var cam = Camera.main;

                var look = (cam.transform.position - leftEye.transform.position);
                leftEye.transform.rotation = Quaternion.Slerp(leftEye.transform.rotation, Quaternion.LookRotation(look), Time.deltaTime * 30);

                look = (cam.transform.position - rightEye.transform.position);
                rightEye.transform.rotation = Quaternion.Slerp(rightEye.transform.rotation, Quaternion.LookRotation(look), Time.deltaTime * 30);
                
            } else {
                // Wander
                var look = owner.head.transform.position + (owner.head.transform.forward * 4) + (owner.head.transform.up * owner.head.GetComponent<Rigidbody>().angularVelocity.x * 2) + (owner.head.transform.right * owner.head.GetComponent<Rigidbody>().angularVelocity.y * 2);

                // The target point is 4 units ahead of the head, pushed up and right by twice the
                // head's angular velocity, so the eyes trail the head's turning; the slow
                // deltaTime*3 slerp makes them drift.
                var wander = look - leftEye.transform.position;
                leftEye.transform.rotation = Quaternion.Slerp(leftEye.transform.rotation, Quaternion.LookRotation(wander), Time.deltaTime * 3);

                wander = look - rightEye.transform.position;
                rightEye.transform.rotation = Quaternion.Slerp(rightEye.transform.rotation, Quaternion.LookRotation(wander), Time.deltaTime * 3);        
            }


        } else {
            // Dead
            leftUpperLid.localRotation = Quaternion.Lerp(leftUpperLid.localRotation, Quaternion.Euler(270, upperClosed, 0), Time.deltaTime * 20);
            // A dead face eases all four lids shut and no longer turns the eyes.
            rightUpperLid.localRotation = Quaternion.Lerp(rightUpperLid.localRotation, Quaternion.Euler(270, upperClosed, 0), Time.deltaTime * 20);

            leftLowerLid.localRotation = Quaternion.Lerp(leftLowerLid.localRotation, Quaternion.Euler(270, lowerClosed, 0), Time.deltaTime * 20);
            rightLowerLid.localRotation = Quaternion.Lerp(rightLowerLid.localRotation, Quaternion.Euler(270, lowerClosed, 0), Time.deltaTime * 20);
        }
    }

    /// <summary>
    /// Sets the blink flag, then waits between blinkRate and 1.2 times blinkRate seconds; with the
    /// default 3 that is 3 to 3.6 seconds.
    /// </summary>
    IEnumerator UpdateBlinking() {
        while (true) {
            isBlinking = true;
            yield return new WaitForSeconds(Random.Range(blinkRate, blinkRate * 1.2f));
        }
    }

    /// <summary>
    /// With the default maxMouthOpenAngle of 30, the jaw target becomes 22.5 to 30 degrees.
    /// </summary>
    public void MakeNoise(float length, bool wet = true) {
        lastVoiceTime = Time.time + length;

        mouthTargetOpenAngle = Random.Range(maxMouthOpenAngle * 0.75f, maxMouthOpenAngle);

        if (wet) {
            droolParticles.Play();
        }
    }

    /// <summary>
    /// After lastVoiceTime the jaw targets close and re-centre; before it, a new target is picked
    /// only when the jaw has nearly reached the last one.
    /// </summary>
    IEnumerator UpdateMouth() {
        while (true) {
            if (owner.stats.isAlive) {
                if (Time.time > lastVoiceTime) {
                    mouthTargetOpenAngle = mouthClosedAngle;
                    mouthSideTargetAngle = 270;
                } else {

                    // Rolls of 51 to 99 pass, about 49 percent per tick, and only when the jaw is
                    // within 5 degrees of its target, so each opening finishes first.
                    if (Random.Range(0, 100) > 50 && Mathf.Abs(mouthTargetOpenAngle - mouthOpenAngle) < 5) {
                        mouthTargetOpenAngle = Random.Range(maxMouthOpenAngle * 0.75f, maxMouthOpenAngle);
                    }

                    // About a 79 percent chance per tick to sway to between 250 and 290 degrees,
                    // once the last sway target is within 5 degrees.
                    if (Random.Range(0, 100) > 20 && Mathf.Abs(mouthSideAngle - mouthSideTargetAngle) < 5) {
                        mouthSideTargetAngle = 270 + Random.Range(-20f, 20f);
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

}
