/*
 * Forwards every collision on the net to the parent Trampoline.
 */
using UnityEngine;

public class Net : MonoBehaviour {

    Trampoline t;

    private void Start() {
        t = GetComponentInParent<Trampoline>();
    }

    private void OnCollisionEnter(Collision col) {
        t.OnContactEnter();
    }

}
