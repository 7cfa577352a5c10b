/*
 * Prepares the ragdoll in Awake, before RagdollController.Start reads its public fields. It loads
 * the shared poses, gives every hinge joint a default spring and files it by GameObject name, and
 * tunes every rigidbody and collider. It also picks the HIPS body as root and collects all
 * transforms for recording.
 */
using System.Collections.Generic;
using UnityEngine;

public class RagdollData : MonoBehaviour {
    [Header("Dependencies")]
    [SerializeField] PhysicMaterial defaultMaterial;
    [SerializeField] GameObject trail1, trail2;

    [HideInInspector] public Dictionary<string, HingeJoint> joints;
    [HideInInspector] public Dictionary<string, Pose> poses;
    [HideInInspector] public Rigidbody root;
    [HideInInspector] public Transform[] transforms;

    [Header("Values")]
    public float strenghtMult = 1;

    public float defaultStrength = 20;
    [SerializeField] bool useSpring = true;
    [SerializeField] float defaultDamper = 2;

    [SerializeField] float mass = 0.1f;

    void Awake() {

        // Poses are parsed once and kept on Loader, so later scene loads reuse them.
        if (Loader.Instance.poses == null) {
            poses = Json2Poses.Parse("poses");
            Loader.Instance.poses = poses;
        } else {
            poses = Loader.Instance.poses;
        }

        joints = new Dictionary<string, HingeJoint>();

        HingeJoint[] hingeJoints = GetComponentsInChildren<HingeJoint>();

        //Vereinfachung der Gelenkeigenschaften, werden in Joints dictionary geschrieben, Spring Einstellungen werden auf default Wert gesetzt
        foreach (HingeJoint h in hingeJoints) {

            h.useSpring = useSpring;

            JointSpring spring = new JointSpring();
            spring.spring = defaultStrength * strenghtMult;
            spring.damper = defaultDamper;
            h.spring = spring;

            // Joint names must be unique, because Dictionary.Add throws on a duplicate key.
            joints.Add(h.gameObject.name, h);
        }

        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody b in bodies) {

            // Scales each body's existing mass, e.g. 2 × 0.1 = 0.2.
            b.mass *= mass;

            b.interpolation = RigidbodyInterpolation.Interpolate;
            b.angularDrag = 0;
            b.drag = 0;
            b.maxAngularVelocity = 1000;

            if (b.gameObject.name == "HIPS") root = b;
            if (b.gameObject.name == "foot.R" || b.gameObject.name == "foot.L") b.collisionDetectionMode = CollisionDetectionMode.Continuous;
        }

        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (Collider c in colliders) c.material = defaultMaterial;

        root.maxAngularVelocity = 1000;

        // Includes this object's own transform and every descendant; RecordFrames and ReplayPlayer
        // index rotations by this order.
        transforms = GetComponentsInChildren<Transform>();

        // Trails show only when the stored "trails" setting is 1; a missing key reads as 0, so
        // they stay off.
        trail1.SetActive(PlayerPrefs.GetInt("trails") == 1);
        trail2.SetActive(PlayerPrefs.GetInt("trails") == 1);
    }

}
