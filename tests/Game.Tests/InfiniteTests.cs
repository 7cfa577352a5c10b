/*
 * Checks the endless level by moving the HIPS body with typed commands, then reading where the
 * trampoline clones and the floor stand after a frame or two. The helpers find trampolines by
 * their clone name and sort their z positions, so the checks hold whatever order the clones were
 * made in. The last test checks that reset here keeps the Player object and shows the finish
 * screen, saving the landed backflip's 100 as the high score.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The infinite level: trampolines and floor follow the rider, and a reset ends the run.</summary>
public class InfiniteTests : GameTest
{
    static GameObject[] Tramps() { return Engine.Objects.Where(g => g.name == "Trampoline(Clone)").ToArray(); }
    static float[] TrampZ() { return Tramps().Select(g => g.transform.position.z).OrderBy(z => z).ToArray(); }

    [Fact]
    public void FiveTrampolinesMoveWithTheRiderAndANewOneBounces()
    {
        Load("Infinite");
        Run("frames 1");
        // The five start 4 apart, centred on 0.
        Assert.Equal(new[] { -8f, -4, 0, 4, 8 }, TrampZ());
        // With the rider at 4.5 the row moves forward by one step: -8 goes and 12 appears. Going
        // back to 0 brings the first row back.
        Run("move HIPS 0 3 4.5", "frames 1");
        Assert.Equal(new[] { -4f, 0, 4, 8, 12 }, TrampZ());
        Run("move HIPS 0 3 0", "frames 1");
        Assert.Equal(new[] { -8f, -4, 0, 4, 8 }, TrampZ());

        Run("move HIPS 0 3 4.5", "frames 2");
        // The trampoline at 12 exists only after the move, so the bounce below shows that a moved
        // trampoline still works.
        Transform net = Tramps().Single(g => g.transform.position.z == 12).transform.Find("Net");
        // The net is raised and touched, then sunk to 0.2 before the frame, which sets the first
        // hinge's target to 30.
        net.localPosition = new Vector3(0, 0.4f, 0);
        net.gameObject.SendMessage("OnCollisionEnter", new Collision(Find("shin.L").GetComponent<Collider>()));
        net.localPosition = new Vector3(0, 0.2f, 0);
        Run("frames 1");
        Assert.Equal(30f, net.GetComponents<HingeJoint>()[0].spring.targetPosition);
    }

    [Fact]
    public void FloorFollowsTheRiderInThirdsOfItsWidth()
    {
        Load("Infinite");
        Transform floor = Find("Floor").transform;
        // At z 25 the floor settles on 20, and at z -5 it settles on 0.
        Run("frames 1", "move HIPS 0 3 25", "frames 2");
        Assert.Equal(20f, floor.position.z);
        Run("move HIPS 0 3 -5", "frames 3");
        Assert.Equal(0f, floor.position.z);
    }

    [Fact]
    public void ResetEndsTheRunWithTheFinishScreenInsteadOfReloading()
    {
        Load("Infinite");
        GameObject player = Find("Player");
        Run("frames 70", "turn HIPS -360 8", "touch shin.L Floor", "frames 10", "down Canvas/Reset", "frames 2");
        Assert.False(player == null);
        Assert.True(Active("Canvas/Finished"));
        Assert.Equal(100, Loader.Instance.highScoreData.GetHighScore("Infinite").highScore);
    }
}
