/*
 * Drives a hinge-jointed ragdoll by setting spring targets. While steering is on, each physics
 * step turns held Back or Front input into leg, arm, spine and head targets, and button events
 * blend groups of joints into named poses through the ApplyPose coroutine. Joints, poses and the
 * root body come from RagdollData in Start. Unless a replay is playing, a snapshot goes to Replay
 * every few physics steps. Reset or a fall reloads the scene or finishes the level, and in hard
 * mode a crash event makes the body go limp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RagdollData))]
[RequireComponent(typeof(ReplayPlayer))]
public class RagdollController : MonoBehaviour {

    [SerializeField] bool testMode;

    RagdollData data;
    ReplayPlayer replayPlayer;

    Dictionary<string, HingeJoint> joints;
    Dictionary<string, Pose> poses;
    Rigidbody root;
    Transform[] transforms;

    Coroutine current;

    const float defaultLegMoveSpeed = 1f;
    float legMoveSpeed;
    const float defaultArmMoveSpeed = 2.05f;
    float armMoveSpeed;

    float legAngle;
    float armAngle;

    bool backButton;
    bool frontButton;
    bool resetButton;

    [SerializeField] Vector3 gravity = new Vector3(0, -10, 0);

    float maxLegAngle = 10;
    bool crouchBoolSwitch = true;
    bool jumpBoolSwitch = true;
    bool bodyMovement = true;

    void Start() {
        data = GetComponent<RagdollData>();

        joints = data.joints;
        poses = data.poses;
        root = data.root;
        transforms = data.transforms;

        // Runs the game at half speed; WaitForSeconds in noGravity counts scaled time, so its
        // delays last twice as long in real time.
        Time.timeScale = 0.5f;

        // During playback ReplayPlayer moves the bones, so steering stays off and RecordFrames is
        // not started below.
        if (Replay.playing) bodyMovement = false;

        legMoveSpeed = defaultLegMoveSpeed;
        armMoveSpeed = defaultArmMoveSpeed;

        setTarget(joints["forearm.R"], 0, 50);
        setTarget(joints["forearm.L"], 0, 50);
        setTarget(joints["hand.R"], 0, 50);
        setTarget(joints["hand.L"], 0, 50);

        legAngle = 0;
        armAngle = 0;

        if (!Replay.playing) StartCoroutine(RecordFrames());
    }

    /// <summary>
    /// Awake runs before Start, so gravity is zero and Front is held from the first frame; test
    /// mode stretches this to 100 seconds.
    /// </summary>
    void Awake() {
        if (testMode) {
            StartCoroutine(noGravity(100));
        } else {
            StartCoroutine(noGravity(0.5f));
        }
    }

    void OnEnable() {
        if (Loader.Instance.hardMode) EventManager.OnCrash += GoLimp;

        PlayerInput input = GetComponent<PlayerInput>();
        input.resetDown += onResetButtonDown;
        input.resetUp += onResetButtonUp;
        input.backDown += onBackButtonDown;
        input.backUp += onBackButtonUp;
        input.frontDown += onFrontButtonDown;
        input.frontUp += onFrontButtonUp;
        input.flipDown += onFlipButtonDown;
        input.flipUp += onFlipButtonUp;
    }

    void OnDisable() {
        EventManager.OnCrash -= GoLimp;

        PlayerInput input = GetComponent<PlayerInput>();
        input.backDown -= onBackButtonDown;
        input.backUp -= onBackButtonUp;
        input.frontDown -= onFrontButtonDown;
        input.frontUp -= onFrontButtonUp;
        input.flipDown -= onFlipButtonDown;
        input.flipUp -= onFlipButtonUp;
    }

    void FixedUpdate() {
        BodyMovement();
    }

    void BodyMovement() {
        if (bodyMovement) {
            float legDirection, armDirection;

            if (Input.GetButton("Back") || backButton) {
                legDirection = -1;
                armDirection = 1;
            } else if (Input.GetButton("Front") || frontButton) {
                legDirection = 1;
                armDirection = -1;
            } else {
                legDirection = 0;
                armDirection = 0;
            }

            float legSpeed = legMoveSpeed;
            if (legDirection > 0) legSpeed *= 1.3f;

            // Back (direction -1) raises legAngle toward maxLegAngle, and Front lowers it toward
            // -130 at 1.3 times the speed; with a fixed step of 0.02 s that is 10 or 13 degrees
            // per step.
            legAngle -= legDirection * Time.fixedDeltaTime * legSpeed * 500;
            legAngle = Mathf.Clamp(legAngle, -130, maxLegAngle);

            // Maps legAngle -130..10 onto -5..5, so the negated spine target is 5 at -130 and -5
            // at 10.
            float spineAngle = (legAngle + 130) / 140 * 10 - 5;
            setTarget(joints["spine"], -spineAngle, 60);

            armAngle += armDirection * Time.fixedDeltaTime * armMoveSpeed * 500;
            armAngle = Mathf.Clamp(armAngle, 0, 200);

            float thighStrength = 300;
            setTarget(joints["thigh.R"], legAngle, thighStrength);
            setTarget(joints["thigh.L"], legAngle, thighStrength);
            setTarget(joints["arm.R"], armAngle, 80);
            setTarget(joints["arm.L"], armAngle, 80);

            // Arms at 0 give 90 / 240 × 20 - 10 = -2.5, which is negated to 2.5 and times 4 gives
            // a head target of 10; arms at 200 give about -56.7.
            float headAngle = -((armAngle + 90) / 240 * 20 - 10);
            setTarget(joints["head"], headAngle * 4, 40);

            // Raising the arms past 160 starts the jumpLegs pose once, because ApplyPose clears
            // jumpBoolSwitch; it can fire again only after the arms drop back to 160 or below.
            if (armAngle > 160 && jumpBoolSwitch) {
                StopCoroutine(current);
                current = StartCoroutine(ApplyPose(poses["jumpLegs"], 0.1f));
            } else if (armAngle <= 160) {
                jumpBoolSwitch = true;
            }

            if (root.velocity.y <= -2) {
                setTarget(joints["foot.L"], -10, 20);
                setTarget(joints["foot.R"], -10, 20);
            }

            // Starts crouchStraight only while crouchBoolSwitch is set, which ApplyPose clears, so
            // the blend is not restarted every physics step.
            if (legAngle <= 20 || root.velocity.y <= -2) {
                if (crouchBoolSwitch) current = StartCoroutine(ApplyPose(poses["crouchStraight"], 0.1f));
            } else {
                crouchBoolSwitch = true;
            }
        }

        // Falling below y = -3 acts like pressing reset, even while steering is off.
        if (root.position.y <= -3) onResetButtonDown();
    }

    /// <summary>
    /// Every Replay.resolution-th physics step stores the root position and the world rotation of
    /// each transform, in the order RagdollData gathered them; ReplayPlayer relies on that same
    /// order when playing back.
    /// </summary>
    IEnumerator RecordFrames() {
        for (int frame = 0; ; frame++) {
            if (frame % Replay.resolution == 0) {
                var rotations = new Quaternion[transforms.Length + 1];
                for (int i = 0; i < transforms.Length; i++) rotations[i] = transforms[i].rotation;
                Replay.log(root.position, rotations);
            }

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// JointSpring is a struct, so it is copied, changed and written back; the target is in degrees
    /// and the strength is scaled by strenghtMult, e.g. 50 × 1 = 50.
    /// </summary>
    private void setTarget(HingeJoint j, float degrees, float strength) {
        j.useSpring = true;

        JointSpring s = j.spring;

        s.targetPosition = degrees;
        s.spring = strength * data.strenghtMult;

        j.spring = s;
    }

    /// <summary>
    /// Calling OnDisable drops the input and crash handlers, StopAllCoroutines ends recording and
    /// any pose blend, and turning the springs off leaves the joints to physics alone.
    /// </summary>
    void GoLimp() {
        OnDisable();
        StopAllCoroutines();
        bodyMovement = false;

        GetComponent<PlayerInput>().enabled = false;
        foreach (var j in joints.Values) j.useSpring = false;
    }

    // Apply Pose: Man kann mittels einem Pose und einem Speed(Sekunden) die Position eines Ragdolls verändern mit einem sanften übergang
    IEnumerator ApplyPose(Pose p, float transitionTime, float overwriteStrenght = 0, bool resetChest = false) {
        jumpBoolSwitch = false;
        crouchBoolSwitch = false;

        var oldPos = new float[30];

        float currentTime = 0;

        while (currentTime <= transitionTime) {
            int count = 0;

            if (p != null) {
                foreach (JointPose jp in p.affectedJoints) {
                    if (joints.ContainsKey(jp.stringKey)) {
                        HingeJoint j = joints[jp.stringKey];

                        // currentTime is exactly 0 only on the first pass, so each matched joint's
                        // starting target is read once, indexed by match order, before any
                        // blending.
                        if (currentTime == 0) oldPos[count] = j.spring.targetPosition;

                        // A positive overwriteStrenght replaces each joint's strength; otherwise a
                        // negative pose strength falls back to data.defaultStrength.
                        if (overwriteStrenght > 0) {
                            setTarget(j, Mathf.Lerp(oldPos[count], jp.targetPosition, currentTime / transitionTime), overwriteStrenght);
                        } else {
                            setTarget(j, Mathf.Lerp(oldPos[count], jp.targetPosition, currentTime / transitionTime), jp.strength >= 0 ? jp.strength : data.defaultStrength);
                        }

                        count++;
                    }
                }
            } else { //wenn Pose = Null, dann Reset nach 0 mit specified speed
                foreach (var x in joints) {
                    HingeJoint j = x.Value;

                    if (currentTime == 0) oldPos[count] = j.spring.targetPosition;

                    setTarget(j, Mathf.Lerp(oldPos[count], 0, currentTime / transitionTime), data.defaultStrength);
                    count++;
                }
            }

            // Steps once per frame by Time.deltaTime, so a 0.1 s blend spans only a few frames and
            // ends once currentTime passes transitionTime.
            yield return null;
            currentTime += Time.deltaTime;
        }

        // Restores the chest's upper limit to 10 after the blend, undoing the 70 set in
        // onFlipButtonDown.
        if (resetChest) {
            JointLimits limits = joints["chest"].limits;
            limits.max = 10;
            joints["chest"].limits = limits;
        }
    }

    IEnumerator noGravity(float seconds) {
        Physics.gravity = Vector3.zero;
        frontButton = true;

        yield return new WaitForSeconds(seconds);

        Physics.gravity = gravity;
        frontButton = false;
    }

    public void onFrontButtonDown() {
        frontButton = true;
        current = StartCoroutine(ApplyPose(poses["crouchStraight"], 0.1f));
    }

    public void onFrontButtonUp() {
        frontButton = false;
    }

    public void onBackButtonDown() {
        backButton = true;
        setTarget(joints["foot.L"], -10, 60);
        setTarget(joints["foot.R"], -10, 60);
    }

    public void onBackButtonUp() {
        backButton = false;
        legMoveSpeed = defaultLegMoveSpeed;
        armMoveSpeed = defaultArmMoveSpeed;
        maxLegAngle = 10;
    }

    public void onResetButtonDown() {
        // Stops recording and pose blends, then either finishes the level in infinite mode or
        // clears the replay and reloads the current scene.
        StopAllCoroutines();

        if (Loader.Instance.infinite) {
            EventManager.LevelFinished();
        } else {
            Replay.Clear();
            resetButton = true;
            Loader.Instance.loadScene("current");
        }
    }

    public void onResetButtonUp() {
        resetButton = false;
    }

    /// <summary>
    /// Flip stops the current blend and steering, lets the chest bend to 70 and pulls into the tuck
    /// pose over 0.3 s at strength 300.
    /// </summary>
    public void onFlipButtonDown() {
        StopCoroutine(current);
        bodyMovement = false;

        JointLimits limits = joints["chest"].limits;
        limits.max = 70;
        joints["chest"].limits = limits;

        current = StartCoroutine(ApplyPose(poses["tuck"], 0.3f, 300));
    }

    public void onFlipButtonUp() {
        StopCoroutine(current);
        // Steering stays off during playback, as Start left it.
        bodyMovement = !Replay.playing;

        current = StartCoroutine(ApplyPose(poses["crouchStraight"], 0.1f, 40, true));

        // Resyncs legAngle from the right thigh's present target minus 30 and drops the arms to 0,
        // so steering resumes from near the current pose.
        legAngle = joints["thigh.R"].spring.targetPosition - 30;
        armAngle = 0;
    }

    /// <summary>
    /// Sets the static playing flag before reloading; in the new scene Start leaves steering off
    /// and ReplayPlayer begins playback.
    /// </summary>
    public void StartReplay() {
        Replay.playing = true;
        Loader.Instance.loadScene("current");
    }
}
