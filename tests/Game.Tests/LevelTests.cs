/*
 * Plays Level1 through Host command lines: frames advances the game, press and release work keys,
 * down, up and click work UI paths, move and turn place body parts, and touch raises a contact
 * between two objects. Each test then reads hinge springs, active objects, UI texts or the saved
 * high-score file. Gravity is still zero after 30 frames and is on by 70, so most tests wait 70
 * frames before acting. Springs are read back after enough frames for a pose to take hold.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Level1, played from typed commands as in the example.</summary>
public class LevelTests : GameTest
{
    [Fact]
    public void RagdollDataHoldsJointsPosesAndRootAndTrailsFollowThePref()
    {
        Load("Level1");
        RagdollData data = Find("Player").GetComponent<RagdollData>();
        // The 17 joints are keyed by body-part name. Assert.Same checks that the entry for shin.L
        // is the very HingeJoint on that object.
        Assert.Equal(17, data.joints.Count);
        Assert.Same(Find("shin.L").GetComponent<HingeJoint>(), data.joints["shin.L"]);
        Assert.Equal(new[] { "crouchStraight", "jumpLegs", "tuck" }, data.poses.Keys.OrderBy(k => k));
        Assert.Equal("HIPS", data.root.name);
        Assert.True(Active("Trail1"));

        // The trails pref is checked after a reload of the scene rather than after more frames.
        PlayerPrefs.SetInt("trails", 0);
        Engine.LoadScene("Level1");
        Assert.False(Active("Trail1") || Active("Trail2"));
    }

    [Fact]
    public void PosesReadWholeNumbersAsWellAsDecimals()
    {
        // The pose file is written under Resources beside the test binaries and parsed by its name
        // without the extension. The finally block deletes it even when an assertion fails.
        string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "wholePoses.json");
        // strength is the whole number 100 and targetPos is a decimal, so both number forms must
        // parse to floats.
        File.WriteAllText(file, "{\"Poses\":[{\"name\":\"p\",\"affectedJoints\":[{\"stringKey\":\"shin.L\",\"strength\":100,\"targetPos\":30.5}]}]}");
        try
        {
            JointPose joint = Json2Poses.Parse("wholePoses")["p"].affectedJoints[0];
            Assert.Equal((100f, 30.5f), (joint.strength, joint.targetPosition));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void BackByKeySetsTheFeetRaisesTheArmsAndExtendsTheThighs()
    {
        Load("Level1");
        Run("frames 30");
        Assert.Equal(Vector3.zero, Physics.gravity);
        Run("frames 40");
        Assert.Equal(new Vector3(0, -10, 0), Physics.gravity);

        // One frame after the a key the feet are already set. The arms, thighs and shins are
        // checked 40 frames later.
        Run("press a", "frames 1");
        Assert.Equal((-10f, 60f), (Spring("foot.L").targetPosition, Spring("foot.R").spring));
        Run("frames 40");
        Assert.Equal((200f, 80f), (Spring("arm.L").targetPosition, Spring("arm.R").spring));
        Assert.Equal((10f, 300f), (Spring("thigh.L").targetPosition, Spring("thigh.R").spring));
        Assert.Equal((0f, 200f), (Spring("shin.L").targetPosition, Spring("shin.R").spring));
    }

    [Fact]
    public void FrontByButtonCrouchesAndBendsTheThighsAndTheArrowKeyWorksAsBack()
    {
        Load("Level1");
        // The on-screen Right button gives the front pose. After it is released, the left arrow
        // key gives the back pose's arm target of 200, just as the a key did.
        Run("frames 70", "down Canvas/Right", "frames 40");
        Assert.Equal((30f, 100f), (Spring("shin.L").targetPosition, Spring("shin.R").spring));
        Assert.Equal((-130f, 300f), (Spring("thigh.L").targetPosition, Spring("thigh.R").spring));

        Run("up Canvas/Right", "press left", "frames 30");
        Assert.Equal(200f, Spring("arm.L").targetPosition);
    }

    [Fact]
    public void FlipTucksWithAWidenedChestAndItsReleaseRestoresIt()
    {
        Load("Level1");
        // Flip widens the chest hinge's upper limit to 70 on its first frame. The thigh and chest
        // targets are compared within 5 and 3 rather than exactly.
        Run("frames 70", "press s", "frames 1");
        Assert.Equal(70f, Find("chest").GetComponent<HingeJoint>().limits.max);
        Run("frames 40");
        Assert.Equal(300f, Spring("thigh.L").spring);
        Assert.Equal(-130f, Spring("thigh.L").targetPosition, 5f);
        Assert.Equal(70f, Spring("chest").targetPosition, 3f);

        // Releasing s sets the chest limit back to 10 and puts the shins at target 30 with spring
        // 40.
        Run("release s", "frames 30");
        Assert.Equal(10f, Find("chest").GetComponent<HingeJoint>().limits.max);
        Assert.Equal((30f, 40f), (Spring("shin.L").targetPosition, Spring("shin.L").spring));
    }

    [Fact]
    public void ResetKeyAndAFallBelowMinusThreeReloadTheLevel()
    {
        Load("Level1");
        GameObject player = Find("Player");
        // Unity's overloaded == makes a destroyed object equal null, so the old Player turning
        // null shows the scene was reloaded.
        Run("frames 10", "press r", "frames 2");
        Assert.True(player == null);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);

        player = Find("Player");
        // A drop to -4 goes below the -3 line, and the new HIPS stands back at height 3.
        Run("release r", "frames 10", "move HIPS 0 -4 0", "frames 2");
        Assert.True(player == null);
        Assert.Equal(3f, Find("HIPS").transform.position.y);
    }

    [Fact]
    public void TrampolineBouncesOnceTheNetSinksPastItsOffsetOrRises()
    {
        Load("Level1");
        HingeJoint[] net = Find("Trampoline/Net").GetComponents<HingeJoint>();
        // Raising the net to 0.4 and touching it only sets the first hinge's spring to 50. It does
        // not bounce yet.
        Run("frames 2", "move Trampoline/Net 0 0.4 0", "touch shin.L Trampoline/Net", "frames 1");
        Assert.Equal(50f, net[0].spring.spring);

        // Sinking the net to 0.2 starts the bounce: the two net hinges aim at 30 and -30, and the
        // net and side springs go to 400.
        Run("move Trampoline/Net 0 0.2 0", "frames 1");
        Assert.Equal((30f, -30f, 400f), (net[0].spring.targetPosition, net[1].spring.targetPosition, net[1].spring.spring));
        Assert.Equal(400f, Find("SpringLeft").GetComponent<HingeJoint>().spring.spring);

        // Raising the net to 0.5 ends the bounce, setting the target to 0 and the springs back to
        // 50.
        Run("move Trampoline/Net 0 0.5 0", "frames 1");
        Assert.Equal((0f, 50f, 50f), (net[0].spring.targetPosition, net[1].spring.spring, Find("SpringRight").GetComponent<HingeJoint>().spring.spring));

        // A new touch at 0.45 followed by another move brings the first hinge back to its bounce
        // target of 30.
        Run("move Trampoline/Net 0 0.45 0", "touch toe.L Trampoline/Net", "frames 1", "move Trampoline/Net 0 0.45 0 0 1 0", "frames 1");
        Assert.Equal(30f, net[0].spring.targetPosition);
    }

    [Fact]
    public void CameraFollowsTheSpineAndZoomsOutWhileItsLayersWrap()
    {
        Load("Level1");
        // 600 frames let the camera settle on a rider at height 9 and z 40. Its z, height and
        // orthographic size are then checked within 0.1.
        Run("frames 5", "move HIPS 0 9 40", "frames 600");
        Transform cam = Find("Main Camera").transform;
        Assert.Equal(40f, cam.position.z, 0.1f);
        Assert.Equal(1 + 9.2f / 2, cam.position.y, 0.1f);
        Assert.Equal(5 + 9.2f / 3, Find("Main Camera").GetComponent<Camera>().orthographicSize, 0.1f);
        // The background layers are moved along so each stays within 14 of the camera on z.
        foreach (string layer in new[] { "Layer1", "Layer2" })
            Assert.InRange(cam.position.z - Find(layer).transform.position.z, -14f, 14f);

        AssertBackgroundOffHidesLayers("Level1");
    }

    [Fact]
    public void FinishBlockIsABeveledMeshWithAColliderOfItsSize()
    {
        Load("Level1");
        Run("frames 1");
        // The Finish mesh is built with 32 vertices. Its box collider is 2 by 2 by 1 and centred
        // at (1, 1, -0.025).
        Assert.Equal(32, Find("Finish").GetComponent<MeshFilter>().mesh.vertices.Length);
        BoxCollider box = Find("Finish").GetComponent<BoxCollider>();
        Assert.Equal((new Vector3(2, 2, 1), new Vector3(1, 1, -0.025f)), (box.size, box.center));
    }

    [Fact]
    public void LandedFlipsScoreAsTricksWithARisingCombo()
    {
        Load("Level1");
        Run("frames 70", "turn HIPS -360 8", "touch shin.L Floor");
        // The trick text is already set at the touch, before any frame runs. The score and combo
        // texts change only after the 80 frames below.
        Assert.Equal("Backflip \n100", Text("TrickText"));
        Run("frames 80");
        Assert.Equal(("Score: 00100", "x1"), (Text("ScoreText"), Text("ComboText")));
        Assert.True(Active("ScoreBar/1"));

        // A second backflip shows 200 and raises the total from 100 to 300 at combo x2. A 170 turn
        // then lands with no trick, leaving score and combo as they were.
        Run("turn HIPS -360 8", "touch toe.R Floor", "frames 80");
        Assert.Equal(("Backflip \n200", "Score: 00300", "x2"), (Text("TrickText"), Text("ScoreText"), Text("ComboText")));

        Run("turn HIPS 170 4", "touch shin.L Floor", "frames 80");
        Assert.Equal(("Score: 00300", "x2"), (Text("ScoreText"), Text("ComboText")));

        // A 720 turn reads as Double-Frontflip and shows 900.
        Run("turn HIPS 720 16", "touch shin.L Floor");
        Assert.Equal("Double-Frontflip \n900", Text("TrickText"));
    }

    [Fact]
    public void HeadOnTheFloorBreaksTheComboButHandsForearmsAndThighsDoNothing()
    {
        Load("Level1");
        Run("frames 70", "turn HIPS -360 8", "touch shin.L Floor", "frames 80");
        // Contacts with the hands, forearms and thighs leave score and combo alone. A head contact
        // shows Combo Broken at once, and the combo reads x0 and the first score bar segment is
        // hidden after the frames.
        Run("touch hand.L Floor", "touch forearm.R Floor", "touch thigh.L Floor", "frames 80");
        Assert.Equal(("Score: 00100", "x1"), (Text("ScoreText"), Text("ComboText")));

        Run("touch head Floor");
        Assert.Equal("Combo Broken", Text("TrickText"));
        Run("frames 80");
        Assert.Equal(("Score: 00100", "x0"), (Text("ScoreText"), Text("ComboText")));
        Assert.False(Active("ScoreBar/1"));
    }

    [Fact]
    public void HardModeCrashGoesLimpAndFadesButTheResetButtonStillReloads()
    {
        Load("Level1", hardMode: true);
        // In hard mode a head contact turns off every joint spring and the PlayerInput. The
        // fade-out is already showing, with alpha between 0.1 and 1 after 30 frames.
        Run("frames 70", "touch head Floor", "frames 30");
        Assert.All(Find("Player").GetComponentsInChildren<HingeJoint>(), j => Assert.False(j.useSpring));
        Assert.False(Find("Player").GetComponent<PlayerInput>().enabled);
        Assert.True(Active("FadeOut"));
        Assert.InRange(Find("FadeOut").GetComponent<UnityEngine.UI.Image>().color.a, 0.1f, 1f);

        GameObject player = Find("Player");
        Run("down Canvas/Reset", "frames 2");
        Assert.True(player == null);
    }

    [Fact]
    public void FinishShowsTheRunWithItsStarsAndKeepsTheBestRun()
    {
        Load("Level1", hardMode: true);
        // The run finishes about a second after gravity comes on, so the time reads 00:01 and only
        // its star is lit. The skull marks a hard-mode finish.
        Run("frames 70", "turn HIPS -360 8", "touch shin.L Floor", "frames 10", "touch HIPS Finish", "frames 150");
        Assert.Equal(("00100", "1"), (Text("ScoreCircle/Score"), Text("ComboCircle/Combo")));
        Assert.StartsWith("00:01.", Text("TimeCircle/Time"));
        Assert.Equal((true, false, false), (Active("TimeCircle/Star"), Active("ScoreCircle/Star"), Active("ComboCircle/Star")));
        Assert.True(Active("Canvas/Skull"));

        Engine.LoadScene("Level1");
        // The second run scores nothing and finishes later. Reading HighScores.json from disk
        // shows that the saved best keeps score 100 and combo 1 from the first run, with a best
        // time between 1 and 2.
        Run("frames 200", "touch HIPS Finish", "frames 150");
        Loader.Instance.highScoreData = JsonUtility.FromJson<HighScoreData>(File.ReadAllText(Path.Combine(dataPath, "HighScores.json")));
        HighScore best = Loader.Instance.highScoreData.GetHighScore("Level1");
        Assert.Equal((100, 1), (best.highScore, best.bestCombo));
        Assert.InRange(best.bestTime, 1, 2);
    }

    [Fact]
    public void ReplayPlaysTheRecordBackThenTheMenuClearsIt()
    {
        Load("Level1");
        Run("frames 70", "move HIPS 0 3 2", "frames 30", "move HIPS 0 3 4", "frames 30", "touch HIPS Finish", "frames 150");
        Run("click Canvas/Finished/Replay", "frames 1");
        // During the replay the HIPS rigidbody is kinematic, so its moves come from the recording
        // rather than from physics.
        Assert.True(Find("HIPS").GetComponent<Rigidbody>().isKinematic);

        var passed = new System.Collections.Generic.HashSet<float>();
        // Frames advance one at a time, at most 600, until the finished panel shows. Every HIPS z
        // along the way is collected, and the set must hold exactly the recorded 2 and 4.
        for (int i = 0; i < 600 && !Active("Canvas/LevelFinished"); i++)
        {
            Run("frames 1");
            passed.Add(Find("HIPS").transform.position.z);
        }
        Assert.True(Active("Canvas/LevelFinished"));
        Assert.Contains(2f, passed);
        Assert.Contains(4f, passed);

        // Going back to the menu clears replayAvailable.
        Run("click Canvas/LevelFinished/Menu", "frames 1");
        Assert.Equal("LevelSelection", SceneManager.GetActiveScene().name);
        Assert.False(Replay.replayAvailable);
    }
}
