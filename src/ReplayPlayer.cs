/*
 * Plays back the static Replay record on this ragdoll, starting from Start when Replay.playing is
 * set. Every body is made kinematic so physics does not move the bones. Play then advances one
 * physics step at a time, showing each snapshot and blending rotations and root position between
 * snapshots. When playback ends, the level-finished text is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public struct characterState {
    public Vector3 rootPosition;
    public Quaternion[] jointRotations;

    public characterState(Vector3 _rootPosition, Quaternion[] _jointRotations) {
        rootPosition = _rootPosition;
        jointRotations = _jointRotations;

    }
}

public class ReplayPlayer : MonoBehaviour {

    Transform[] transforms;
    Transform root;

    private void Start() {
        if (Replay.playing) StartReplay();
    }

    public void StartReplay() {
        if (!Replay.replayAvailable) return;

        // Collected the same way as RagdollData.transforms on the same object, so the indices line
        // up with the recorded rotation arrays.
        transforms = GetComponentsInChildren<Transform>();
        // The first child receives the recorded root position.
        root = transform.GetChild(0);

        var bodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody body in bodies) body.isKinematic = true;

        StartCoroutine(Play());
    }

    IEnumerator Play() {

        var replay = Replay.GetReplay();

        // For example, 10 snapshots at resolution 5 give 46 steps: the first dequeue plus 9 more,
        // and the last step shows the final snapshot itself.
        int totalPFrames = (replay.Count - 1) * Replay.resolution;
        int res = Replay.resolution;

        characterState nextState = replay.Dequeue(), currentState = nextState;

        for (int PFrame = 0; PFrame <= totalPFrames; PFrame++) {
            if (PFrame % res == 0) { //in keys laden

                currentState = nextState;
                nextState = replay.Count > 0 ? replay.Dequeue() : currentState;

                root.position = currentState.rootPosition;
                for (int i = 0; i < transforms.Length; i++) {
                    transforms[i].rotation = currentState.jointRotations[i];
                }
                

            } else {
                // Fraction of the way to the next snapshot, e.g. with resolution 5, step 7 gives 2
                // / 5 = 0.4 between the second and third snapshots.
                float perc = (float)(PFrame % res) / res;

                for (int i = 0; i < transforms.Length; i++) {
                    transforms[i].rotation = Quaternion.Lerp(currentState.jointRotations[i], nextState.jointRotations[i], perc);
                }
                root.position = Vector3.Lerp(currentState.rootPosition, nextState.rootPosition, perc);

            }

            yield return new WaitForFixedUpdate();
        }

        Transform finishedText = GameObject.Find("Canvas").transform.Find("LevelFinished");
        finishedText.gameObject.SetActive(true);
    }
}
