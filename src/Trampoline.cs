/*
 * Drives a trampoline's springs: a Net child with a Rigidbody and two HingeJoints, plus the
 * SpringLeft and SpringRight hinges. A net collision sets contact. Update then switches to
 * bounceStrength with opposite hinge targets, and restores normal strength once the net is back
 * up.
 */
using UnityEngine;

public class Trampoline : MonoBehaviour
{

    public float strength, bounceStrength, netOffset;

    HingeJoint left, right;

    float startPosition;

    Transform net;
    Rigidbody netRb;

    public bool contact, bouncing;

    private void Start()
    {

        net = transform.Find("Net").transform;
        netRb = net.GetComponent<Rigidbody>();

        left = transform.Find("SpringLeft").GetComponent<HingeJoint>();
        right = transform.Find("SpringRight").GetComponent<HingeJoint>();

        startPosition = net.localPosition.y;

        contact = false;

        ApplySpring(strength);

    }

    private void Update()
    {

        if (contact) {

            // A bounce starts when the net sinks more than netOffset below rest or begins rising;
            // with rest 0 and netOffset 0.5, a net at -0.6 bounces.
            if (net.localPosition.y < startPosition) {

                if (net.localPosition.y < startPosition - netOffset || netRb.velocity.y > 0) {
                    
                    ApplySpring(bounceStrength, true);

                    contact = false;
                    bouncing = true;
                    
                }
            }
        }

        // Runs every frame regardless of contact, ending a bounce and rearming contact.
        if (net.localPosition.y >= startPosition) {
            ApplySpring(strength);
            contact = false;
            bouncing = false;
        }

    }

    /// <summary>
    /// s copies left's spring with its targetPosition unchanged, so a normal call gives the net's
    /// first two joints left's target, while a bounce sets them to 30 and -30. The net needs at
    /// least two HingeJoints.
    /// </summary>
    private void ApplySpring(float spring, bool bounce = false) {

        JointSpring s = left.spring;
        s.spring = spring;

        left.spring = s;
        right.spring = s;

        HingeJoint[] joints = net.GetComponents<HingeJoint>();

        if (bounce)
            s.targetPosition = 30;
        joints[0].spring = s;

        if (bounce)
            s.targetPosition = -30;
        joints[1].spring = s;

    }

    public void OnContactEnter() {
        // Collisions during a bounce are ignored, so the rebound cannot restart it.
        if (!bouncing)
            contact = true;
    }

}
