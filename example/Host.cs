/*
 * Turns each text line into an action on the simulated engine: advancing frames, pressing keys,
 * sending pointer events, reporting a contact on both bodies, placing or turning bodies, and
 * printing the active hierarchy. Start must run before Run, since it registers the scene builders
 * and then loads the first scene. Every object argument is found by the end of its path through
 * Get, and numbers are read with the invariant culture.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Does the engine host's part: loads the scenes and runs the typed commands, moving bodies and
/// reporting contacts in physics' place.
/// </summary>
public static class Host
{
    public static void Start()
    {
        Scenes.Register();
        // LoadScene looks the builder up by name, so this works only after Register has filled the
        // table.
        Engine.LoadScene("LevelSelection");
    }

    public static void Run(string line)
    {
        // Empty pieces are dropped, so "move  Player 1 2 3" still gives five words; blank lines
        // and lines starting with # do nothing.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        switch (w[0])
        {
            case "frames": Frames(int.Parse(w[1])); break;
            case "press": Input.Press(w[1]); break;
            case "release": Input.Release(w[1]); break;
            case "down": ExecuteEvents.Execute(Get(w[1]), new PointerEventData(), ExecuteEvents.pointerDownHandler); break;
            case "up": ExecuteEvents.Execute(Get(w[1]), new PointerEventData(), ExecuteEvents.pointerUpHandler); break;
            case "click":
                // A click goes through down, then up, then click, in that order, as a real tap
                // would, and each step reuses Get.
                Run("down " + w[1]);
                Run("up " + w[1]);
                ExecuteEvents.Execute(Get(w[1]), new PointerEventData(), ExecuteEvents.pointerClickHandler);
                break;
            case "touch":
                GameObject part = Get(w[1]), thing = Get(w[2]);
                // Each side gets OnCollisionEnter with the other's collider, since nothing here
                // detects contacts.
                part.SendMessage("OnCollisionEnter", new Collision(thing.GetComponent<Collider>()));
                thing.SendMessage("OnCollisionEnter", new Collision(part.GetComponent<Collider>()));
                break;
            case "move":
                GameObject body = Get(w[1]);
                body.transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4]));
                // Velocity is set only when all three of its values are given (words 5 to 7);
                // "move Player 0 3 0" only places the body.
                if (w.Length > 7) body.GetComponent<Rigidbody>().velocity = new Vector3(F(w[5]), F(w[6]), F(w[7]));
                break;
            case "turn":
                Transform turned = Get(w[1]).transform;
                int frames = w.Length > 3 ? int.Parse(w[3]) : 1;
                for (int i = 0; i < frames; i++)
                {
                    // The angle is split over the frames: "turn Player 90 3" turns 30 degrees
                    // about world z, then runs a frame, three times.
                    turned.rotation = Quaternion.AngleAxis(F(w[2]) / frames, Vector3.forward) * turned.rotation;
                    Frames(1);
                }
                break;
            // With no argument, every active object is listed; with one, only that object and what
            // lies under it.
            case "show": Show(w.Length > 1 ? Get(w[1]) : null); break;
            default: throw new ArgumentException("unknown command: " + w[0]);
        }
    }

    static void Frames(int n)
    {
        // Stops early once Application.Quit has been called during a frame.
        for (int i = 0; i < n && !Engine.quit; i++) Engine.Frame();
    }

    static void Show(GameObject under)
    {
        foreach (GameObject g in Engine.Objects.Where(g => g.activeInHierarchy).ToList())
        {
            string path = g.name;
            // An object is printed if no filter is given, if it is the filter object, or if any
            // ancestor is; its path is built root first, as in "Canvas/Settings/Dialog".
            bool inside = under == null || g == under;
            for (Transform t = g.transform.parent; t != null; t = t.parent)
            {
                path = t.gameObject.name + "/" + path;
                inside |= t.gameObject == under;
            }
            if (inside) Console.WriteLine(path + ": " + string.Join("; ", g.GetComponents<Component>()));
        }
    }

    static GameObject Get(string path)
    {
        // The ArgumentException lets the input loop print the message and go on.
        return Engine.Find(path) ?? throw new ArgumentException("no object " + path);
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
