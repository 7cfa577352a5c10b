/*
 * Holds one recording of character snapshots in static state, so it survives scene reloads between
 * recording and playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Replay {

    public static bool replayAvailable;
    public static bool playing;

    public static int resolution = 5;

    static Queue<characterState> record;

    public static void log(Vector3 rootPosition, Quaternion[] jointRotations) {
        if (record == null) record = new Queue<characterState>();

        record.Enqueue(new characterState(rootPosition, jointRotations));
        replayAvailable = true;
    }

    /// <summary>
    /// Returns a copy, so playback can dequeue from it while the record stays intact for another
    /// replay.
    /// </summary>
    public static Queue<characterState> GetReplay() {
        return new Queue<characterState>(record);
    }

    public static void Clear() {
        playing = false;
        if (record != null) record.Clear();
        replayAvailable = false;
    }

}
