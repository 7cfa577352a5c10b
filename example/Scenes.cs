/*
 * Builds every scene in code. Three LevelData assets are made once and shared by the selection
 * buttons and each level's ScoreKeeper. Register binds one builder to each scene name, and every
 * builder creates objects with Make, adds components and fills their fields by name through Set.
 * The level scenes share BuildLevel for the ragdoll rider, floor, camera and HUD; each then adds
 * its own pieces. Builders run inside Engine.LoadScene, which holds back Awake and OnEnable until
 * the builder returns, so fields set after AddComponent are already in place when the scripts
 * wake.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes, built in code with the objects, names and components that the scripts look up,
/// wire or are wired to, and their serialized fields set as the scene would set them. Missing art
/// is a blank placeholder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Arguments in order: scene name, minimumScore, maximumTime, minimumCombo, starRequirement,
    /// infinite; Infinite, for example, gets 3000, 600, 5, 3 and true.
    /// </summary>
    public static readonly LevelData Tutorial = Level("Tutorial", 300, 90, 2, 0, false);
    public static readonly LevelData Level1 = Level("Level1", 300, 60, 2, 0, false);
    public static readonly LevelData Infinite = Level("Infinite", 3000, 600, 5, 3, true);

    public static void Register()
    {
        // These names must match the LevelData sceneName values and the MyButton sceneName
        // strings, because LoadScene finds builders only by exact name.
        Engine.RegisterScene("LevelSelection", BuildLevelSelection);
        Engine.RegisterScene("Level1", BuildLevel1);
        Engine.RegisterScene("Tutorial", BuildTutorial);
        Engine.RegisterScene("Infinite", BuildInfinite);
    }

    static LevelData Level(string sceneName, int score, double time, int combo, int stars, bool infinite)
    {
        LevelData data = ScriptableObject.CreateInstance<LevelData>();
        data.sceneName = sceneName;
        data.minimumScore = score;
        data.maximumTime = time;
        data.minimumCombo = combo;
        data.starRequirement = stars;
        data.infinite = infinite;
        return data;
    }

    static void BuildLevelSelection()
    {
        // Every scene makes its own Loader, since loading a scene destroys all root objects that
        // are not kept.
        Make("Loader").AddComponent<Loader>();
        GameObject camera = Camera();
        Set(camera.AddComponent<CamScrolling>(), "layers", Layers(camera));
        Make("LevelSelection").AddComponent<LevelSelection>();

        GameObject canvas = Make("Canvas");
        Set(canvas.AddComponent<Utility>(), "font", new Font());
        GameObject levels = Make("Levels", canvas);
        GameObject display = Make("LevelDisplay", canvas);
        // One button per level, named after its scene, so Engine.Find can reach it by that name.
        foreach (LevelData data in new[] { Tutorial, Level1, Infinite })
        {
            GameObject button = Make(data.sceneName, levels);
            Set(button.AddComponent<LevelButton>(), "levelData", data, "levelDisplay", display);
            Label("Name", button, "");
            // Star holders, Skull and LockedImage start inactive, so each shows only if a script
            // turns it on.
            foreach (string star in new[] { "TimeStar", "ScoreStar", "ComboStar" }) Make("Star", Make(star, button)).SetActive(false);
            Make("Skull", button).SetActive(false);
            GameObject locked = Make("LockedImage", button);
            Label("Text", locked, "");
            locked.SetActive(false);
        }

        // LevelDisplay is added after the buttons have been handed a reference to this object, and
        // the object is switched off once its children are built.
        display.AddComponent<LevelDisplay>();
        Label("LevelName", display, "");
        Circles(display);
        Make("Skull", display);
        Button("PlayButton", display);
        display.SetActive(false);

        GameObject settingsObject = Make("Settings", canvas);
        Settings settings = settingsObject.AddComponent<Settings>();
        // Each toggle gets both a Settings listener and a MyToggle carrying the name it is stored
        // under.
        Toggle("Bloom", settingsObject, "bloom").onValueChanged.AddListener(settings.setBloom);
        Toggle("Trails", settingsObject, "trails").onValueChanged.AddListener(settings.setTrails);
        Toggle("Background", settingsObject, "background").onValueChanged.AddListener(settings.setBackground);
        GameObject hardMode = Make("HardMode", settingsObject);
        // HardMode gets a Toggle and a HardModeToggle but no listener or stored name here.
        hardMode.AddComponent<Toggle>();
        hardMode.AddComponent<HardModeToggle>();
        Button("ResetHighScores", settingsObject).onClick.AddListener(settings.OpenDialog);
        GameObject dialog = Make("Dialog", settingsObject);
        Button("Yes", dialog).onClick.AddListener(settings.ResetHighScores);
        Button("No", dialog).onClick.AddListener(settings.CloseDialog);
        dialog.SetActive(false);
        // The dialog is handed to Settings only after its Yes and No buttons are wired and it has
        // been switched off.
        Set(settings, "dialog", dialog);

        Button("Exit", canvas).gameObject.AddComponent<MyButton>().sceneName = "Exit";
    }

    static Toggle Toggle(string name, GameObject parent, string prefName)
    {
        GameObject toggle = Make(name, parent);
        Toggle t = toggle.AddComponent<Toggle>();
        toggle.AddComponent<MyToggle>().prefName = prefName;
        return t;
    }

    static void BuildLevel1()
    {
        BuildLevel(Level1);
        Trampoline();
        // The finish block is a 2 by 2 BeveledCube placed 20 units along z from the origin.
        GameObject finish = Make("Finish", null, 0, 0, 20);
        BeveledCube cube = finish.AddComponent<BeveledCube>();
        cube.width = 2;
        cube.height = 2;
        finish.AddComponent<FinishBlock>();
    }

    static void BuildTutorial()
    {
        LevelScene level = BuildLevel(Tutorial);
        Trampoline();
        // The Tutorial script sits on the Player object, so it wakes and updates with the rider.
        Tutorial tutorial = level.player.AddComponent<Tutorial>();

        GameObject panel = Make("Panel", level.canvas);
        Text text = Label("Text", panel, "");
        Button("Continue", panel).onClick.AddListener(tutorial.Continue);
        panel.SetActive(false);
        Button("Previous", level.canvas).onClick.AddListener(tutorial.Back);
        Button("Skip", level.canvas).onClick.AddListener(tutorial.Skip);

        GameObject[] hints = new GameObject[4];
        string[] names = { "ResetHint", "BackHint", "FrontHint", "TuckHint" };
        // Index order matters: hints 0 to 3 are ResetHint, BackHint, FrontHint and TuckHint, and
        // the Set call below hands them out as reset, back, front and tuck.
        for (int i = 0; i < hints.Length; i++)
        {
            hints[i] = Make(names[i], level.canvas);
            hints[i].AddComponent<Indicator>();
            Label("Description", hints[i], "");
            hints[i].SetActive(false);
        }

        // The finish cube (z 6) and the step cube (y 0.5) start inactive; each shows only if a
        // script turns it on.
        GameObject finishCube = Make("FinishCube", null, 0, 0, 6);
        finishCube.AddComponent<BoxCollider>();
        finishCube.AddComponent<FinishBlock>();
        finishCube.SetActive(false);
        GameObject stepCube = Make("StepCube", null, 0, 0.5f, 0);
        stepCube.AddComponent<BoxCollider>();
        stepCube.SetActive(false);

        // Field names are matched exactly, case included; a name that no class in the chain
        // declares makes Set throw.
        Set(tutorial, "text", text, "panel", panel, "reset", hints[0], "back", hints[1], "front", hints[2], "tuck", hints[3],
            "root", level.hips.transform, "scoreKeeper", level.scoreKeeper, "finishCube", finishCube, "StepCube", stepCube);
    }

    static void BuildInfinite()
    {
        LevelScene level = BuildLevel(Infinite);
        GameObject tramp = Trampoline();
        // KeepOut drops the trampoline and its children from the engine's object list, so its
        // scripts are never woken, updated or found, and it serves only as the template handed to
        // InfiniteTramps.
        Engine.KeepOut(tramp);
        Set(Make("Trampolines").AddComponent<InfiniteTramps>(), "player", level.hips.transform, "tramp", tramp, "offset", 4f);
        // The floor repeats along with the hips, the transform the rider's other scripts also
        // follow.
        Set(level.floor.AddComponent<InfiniteRepeat>(), "player", level.hips.transform);
        Set(level.floor.GetComponent<BorderSprite>(), "width", 30f);
    }

    /// <summary>
    /// Holds what BuildLevel made so that each level builder can wire its own pieces to the rider,
    /// HUD or floor.
    /// </summary>
    class LevelScene
    {
        public GameObject player, hips, canvas, floor;
        public ScoreKeeper scoreKeeper;
    }

    /// <summary>What every level holds: the Loader, the rider, the floor, the camera and the canvas.</summary>
    static LevelScene BuildLevel(LevelData data)
    {
        var level = new LevelScene();
        Make("Loader").AddComponent<Loader>();

        // The rider starts 3 units up, and every part below is placed relative to its parent.
        level.player = Make("Player", null, 0, 3, 0);
        RagdollData ragdoll = level.player.AddComponent<RagdollData>();
        RagdollController controller = level.player.AddComponent<RagdollController>();
        PlayerInput input = level.player.AddComponent<PlayerInput>();
        // Only the hips have no joint; the chain runs hips, spine, chest, head, so the head ends
        // 0.2 + 0.3 + 0.35 = 0.85 above the hips, at y 3.85.
        GameObject hips = level.hips = Part("HIPS", level.player, 0, 0, 0, false);
        GameObject chest = Part("chest", Part("spine", hips, 0, 0.2f, 0), 0, 0.3f, 0);
        // Only the chest hinge is limited, to -10..10; every other hinge keeps default limits.
        chest.GetComponent<HingeJoint>().limits = new JointLimits { min = -10, max = 10 };
        Part("head", chest, 0, 0.35f, 0);
        foreach (string side in new[] { "L", "R" })
        {
            // s mirrors the left side: arm.L sits 0.2 to the left of the chest (x -0.2), arm.R 0.2
            // to the right.
            float s = side == "L" ? -1 : 1;
            Part("hand." + side, Part("forearm." + side, Part("arm." + side, chest, 0.2f * s, 0.25f, 0), 0, -0.3f, 0), 0, -0.25f, 0);
        }
        foreach (string side in new[] { "L", "R" })
        {
            float s = side == "L" ? -1 : 1;
            // Each leg steps down 0.1, 0.45 and 0.45 from the hips, so a foot ends at y 3 - 1.0 =
            // 2.0, with the toe 0.15 ahead of it on z.
            GameObject foot = Part("foot." + side, Part("shin." + side, Part("thigh." + side, hips, 0.1f * s, -0.1f, 0), 0, -0.45f, 0), 0, -0.45f, 0);
            Part("toe." + side, foot, 0, 0, 0.15f);
        }
        Set(ragdoll, "defaultMaterial", new PhysicMaterial(), "trail1", Make("Trail1", level.player), "trail2", Make("Trail2", level.player));

        level.floor = Make("Floor", null, 0, -0.5f, 0);
        // A 1 by 1 by 200 box centred at y -0.5 puts the floor's top at y 0, reaching 100 units
        // each way along z.
        level.floor.AddComponent<BoxCollider>().size = new Vector3(1, 1, 200);
        level.floor.AddComponent<FloorCollision>();

        GameObject camera = Camera();
        Set(camera.AddComponent<Cam>(), "layers", Layers(camera));

        GameObject canvas = level.canvas = Make("Canvas");
        // PlayerInput gets its four on-screen buttons by field name; they carry no listeners here.
        Set(input, "reset", Button("Reset", canvas), "left", Button("Left", canvas), "right", Button("Right", canvas), "flip", Button("Flip", canvas));
        GameObject trickText = Label("TrickText", canvas, "").gameObject;
        // The score and combo labels start with placeholder text.
        GameObject scoreText = Label("ScoreText", canvas, "Score: 00000").gameObject;
        GameObject comboText = Label("ComboText", canvas, "x0").gameObject;
        GameObject scoreBar = Make("ScoreBar", canvas);
        // ScoreBar children are named "1" to "5" and start inactive.
        for (int i = 1; i <= 5; i++)
        {
            Make(i.ToString(), scoreBar).AddComponent<Image>().gameObject.SetActive(false);
        }
        GameObject finished = Make("Finished", canvas);
        Circles(finished);
        // Replay calls straight into this rider's RagdollController.
        Button("Replay", finished).onClick.AddListener(controller.StartReplay);
        Button("Menu", finished).gameObject.AddComponent<MyButton>().sceneName = "LevelSelection";
        finished.SetActive(false);
        Image fadeOut = Make("FadeOut", canvas).AddComponent<Image>();
        fadeOut.gameObject.SetActive(false);
        GameObject skull = Make("Skull", canvas);
        skull.AddComponent<Image>();
        skull.SetActive(false);
        GameObject levelFinished = Label("LevelFinished", canvas, "Replay finished").gameObject;
        Button("Menu", levelFinished).gameObject.AddComponent<MyButton>().sceneName = "LevelSelection";
        levelFinished.SetActive(false);

        // The ScoreKeeper sits on the canvas and gets every HUD piece built above plus this
        // level's LevelData; failedColor is pure red.
        level.scoreKeeper = canvas.AddComponent<ScoreKeeper>();
        Set(level.scoreKeeper, "playerRootBone", hips.transform, "trickText", trickText, "scoreText", scoreText, "finished", finished,
            "scoreBar", scoreBar, "comboText", comboText, "levelData", data, "trickColor", Color.white,
            "failedColor", new Color(1, 0, 0), "fadeOutImage", fadeOut, "skull", skull.transform);
        return level;
    }

    /// <summary>A body part: Rigidbody, BoxCollider and, but for the hips, a HingeJoint.</summary>
    static GameObject Part(string name, GameObject parent, float x, float y, float z, bool joint = true)
    {
        // Every part gets the same 0.1 by 0.2 by 0.1 collider, whatever its name.
        GameObject part = Make(name, parent, x, y, z);
        part.AddComponent<Rigidbody>();
        part.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 0.1f);
        if (joint) part.AddComponent<HingeJoint>();
        return part;
    }

    static GameObject Trampoline()
    {
        // Fixed trampoline tuning: strength 50, bounce strength 400, net offset 0.2.
        GameObject trampoline = Make("Trampoline");
        Trampoline t = trampoline.AddComponent<Trampoline>();
        t.strength = 50;
        t.bounceStrength = 400;
        t.netOffset = 0.2f;
        GameObject net = Make("Net", trampoline, 0, 0.5f, 0);
        net.AddComponent<Rigidbody>();
        net.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 2);
        // The net has two sprung hinges, and two more sprung hinges sit at z -1 and z +1, one at
        // each end of the net's 2-unit length.
        net.AddComponent<HingeJoint>().useSpring = true;
        net.AddComponent<HingeJoint>().useSpring = true;
        net.AddComponent<Net>();
        Make("SpringLeft", trampoline, 0, 0.5f, -1).AddComponent<HingeJoint>().useSpring = true;
        Make("SpringRight", trampoline, 0, 0.5f, 1).AddComponent<HingeJoint>().useSpring = true;
        return trampoline;
    }

    static GameObject Camera()
    {
        // The camera sits 1 unit up with an orthographic size of 5.
        GameObject camera = Make("Main Camera", null, 0, 1, 0);
        camera.AddComponent<Camera>().orthographicSize = 5;
        return camera;
    }

    /// <summary>Two background layers under the camera at different depths (x), each a blank placeholder sprite.</summary>
    static Transform[] Layers(GameObject camera)
    {
        Transform[] layers = new Transform[2];
        // Layer1 sits at x -3 and Layer2 at x -8, each with a 20 by 10 blank sprite.
        float[] depths = { -3, -8 };
        for (int i = 0; i < layers.Length; i++)
        {
            GameObject layer = Make("Layer" + (i + 1), camera, depths[i], 0, 0);
            layer.AddComponent<SpriteRenderer>().sprite = new Sprite(new Vector3(20, 10, 0));
            layers[i] = layer.transform;
        }
        return layers;
    }

    /// <summary>Circles/ScoreCircle, TimeCircle and ComboCircle, each with its value, Star and StarOutline/Text.</summary>
    static void Circles(GameObject parent)
    {
        GameObject circles = Make("Circles", parent);
        foreach (string value in new[] { "Score", "Time", "Combo" })
        {
            GameObject circle = Make(value + "Circle", circles);
            // The value label is named after the circle's value: "Score", "Time" or "Combo".
            Label(value, circle, "");
            Make("Star", circle).AddComponent<Image>();
            Label("Text", Make("StarOutline", circle), "");
        }
    }

    static Button Button(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<Button>();
    }

    static Text Label(string name, GameObject parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        // Position is set after parenting, so x, y and z are relative to the parent, or world
        // coordinates for a root.
        go.transform.SetParent(parent == null ? null : parent.transform);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>Sets serialized fields by name, as the scene file would: name, value, name, value...</summary>
    static void Set(object target, params object[] fields)
    {
        // Arguments come in name, value pairs; an odd count runs past the end of the array.
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            // Walks up through the base types because GetField with NonPublic finds private fields
            // only on the type that declares them, not on its base classes.
            for (Type t = target.GetType(); field == null; t = t.BaseType)
                field = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(target, fields[i + 1]);
        }
    }
}
