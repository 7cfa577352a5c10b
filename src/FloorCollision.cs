/*
 * Sorts floor collisions by the colliding object's name: shin or toe means ground contact, hand,
 * forearm or thigh is ignored, and anything else is a crash.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class FloorCollision : MonoBehaviour {

    private void OnCollisionEnter(Collision collision) {

        string name = collision.collider.gameObject.name;

        // Patterns match anywhere in the name; this check wins ties.
        if (Regex.Match(name, "(shin.*|toe.*)").Success)
            EventManager.GroundContact();
        else if (Regex.Match(name, "(hand.*|forearm.*|thigh.*)").Success)
            return;
        else
            EventManager.Crash();

    }

    private void OnCollisionExit(Collision collision) {

    }

}
