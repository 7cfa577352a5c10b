/*
 * Tests the tutorial one stage at a time. Each test picks its start stage by writing
 * Loader.Instance.tutorial before the scene loads. Progress comes from the Panel's Continue
 * button, the Skip and Previous buttons, and contacts on the rider. The tests read the stage from
 * Loader.tutorial and read prompt pauses from Time.timeScale. Most panel texts are matched only by
 * their opening words, using StartsWith.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The staged tutorial; its stage lives in Loader.tutorial.</summary>
public class TutorialTests : GameTest
{
    /// <summary>
    /// Load starts the host and Loader. The stage is set before Tutorial loads, so the scene opens
    /// at that stage.
    /// </summary>
    static void LoadStage(int stage)
    {
        Load("LevelSelection");
        Loader.Instance.tutorial = stage;
        Engine.LoadScene("Tutorial");
        Run("frames 2");
    }

    /// <summary>Stage 1 up to its first prompt: the rider falls to 1.1 and the game pauses.</summary>
    static void ToBackPrompt()
    {
        Run("move HIPS 0 1 0", "frames 2");
    }

    [Fact]
    public void IntroductionPanelsThenStageOneLocksTheButtonsAndPromptsBackThenFront()
    {
        LoadStage(0);
        string[] starts = { "Introduction: \n\nWelcome", "Introduction: \n\nAll movement", "There are 4 Buttons", "Backflip:\n\nLet's start" };
        string[] hints = { "ResetHint", "BackHint", "FrontHint", "TuckHint" };
        // There are four intro panels, and only the third shows all four hints. Continuing past
        // the fourth moves the stage to 1.
        for (int i = 0; i < starts.Length; i++)
        {
            Assert.StartsWith(starts[i], Text("Panel/Text"));
            Assert.All(hints, h => Assert.Equal(i == 2, Active(h)));
            Run("click Canvas/Panel/Continue", "frames 1");
        }
        Assert.Equal(1, Loader.Instance.tutorial);
        Assert.False(Active("Panel"));
        // At stage 1 the three button triggers stay disabled until a prompt needs them.
        Assert.All(new[] { "Left", "Right", "Flip" }, b => Assert.False(Find("Canvas/" + b).GetComponent<EventTrigger>().enabled));

        ToBackPrompt();
        // The prompt pauses the game at timeScale 0. Holding Back hides the hint and runs the game
        // at 0.5.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Press and hold the \"Back\" button to initiate the backflip", Text("BackHint/Description"));
        Run("down Canvas/Left", "frames 2");
        Assert.False(Active("BackHint"));
        Assert.Equal(0.5f, Time.timeScale);

        // Raising the HIPS to 1.6 pauses the game again for the Front prompt.
        Run("move HIPS 0 1.6 0", "frames 2");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Press and hold the \"Front\" button to pull your legs down", Text("FrontHint/Description"));
        Run("down Canvas/Right", "frames 2");
        Assert.False(Active("FrontHint"));
    }

    [Fact]
    public void ACrashBeforeTheLandingShowsAlmostAndRetriesTheStage()
    {
        LoadStage(1);
        ToBackPrompt();
        GameObject player = Find("Player");
        // A head contact before landing shows Almost. Continue then reloads the scene and keeps
        // stage 1.
        Run("down Canvas/Left", "frames 2", "touch head Floor", "frames 2");
        Assert.StartsWith("Backflip:\n\nAlmost..", Text("Panel/Text"));
        Run("click Canvas/Panel/Continue", "frames 2");
        Assert.True(player == null);
        Assert.Equal(1, Loader.Instance.tutorial);
    }

    [Fact]
    public void StageTwoPassesOnALandedBackflipOnly()
    {
        LoadStage(2);
        // Two shin landings with no turn show the wasn't-a-Backflip text and keep stage 2. A
        // landing after a -360 turn passes to stage 3.
        Run("touch shin.L Floor", "frames 2", "touch shin.L Floor", "frames 20");
        Assert.Equal("Backflip:\n\nGood job but that wasn't a Backflip!", Text("Panel/Text"));
        Run("click Canvas/Panel/Continue", "frames 3");
        Assert.Equal(2, Loader.Instance.tutorial);

        Run("touch shin.L Floor", "frames 2", "turn HIPS -360 8", "touch shin.L Floor", "frames 20");
        Assert.Equal("Backflip:\n\nAwesome, you're a natural!", Text("Panel/Text"));
        Run("click Canvas/Panel/Continue", "frames 2");
        Assert.Equal(3, Loader.Instance.tutorial);
    }

    [Fact]
    public void StageFourFailsACrashThatComesJustAfterTheLanding()
    {
        LoadStage(4);
        // At stage 4 a head contact one frame after a landed backflip still fails, with the feet
        // message.
        Run("touch shin.L Floor", "frames 2", "turn HIPS -360 8", "move HIPS 0 0.5 0", "touch shin.L Floor", "frames 1", "touch head Floor", "frames 20");
        Assert.StartsWith("Backflip x 2:\n\nTry landing on your feet", Text("Panel/Text"));
    }

    [Fact]
    public void SkipAndPreviousStayWithinTheStagesAndTheLastOneEndsAtTheFinishCube()
    {
        LoadStage(0);
        // Previous clicked twice after one Skip does not go below 0.
        Run("click Canvas/Skip", "frames 2", "click Canvas/Previous", "click Canvas/Previous", "frames 2");
        Assert.Equal(0, Loader.Instance.tutorial);

        Loader.Instance.tutorial = 6;
        // From 6, two Skips stop at 7. The last stage hides both buttons and shows the FinishCube,
        // and reaching it opens the finish screen.
        Run("click Canvas/Skip", "click Canvas/Skip", "frames 2");
        Assert.Equal(7, Loader.Instance.tutorial);
        Assert.False(Active("Canvas/Previous") || Active("Canvas/Skip"));
        Assert.True(Active("FinishCube"));
        Run("click Canvas/Panel/Continue", "frames 1", "click Canvas/Panel/Continue", "frames 1", "touch HIPS FinishCube", "frames 150");
        Assert.True(Active("Canvas/Finished"));

        Run("click Canvas/Finished/Menu", "frames 1");
        // Menu goes back to LevelSelection and resets the stage to 0.
        Assert.Equal(("LevelSelection", 0), (SceneManager.GetActiveScene().name, Loader.Instance.tutorial));
    }

    [Fact]
    public void AHintPulsesItsScaleWhileTheGameIsPaused()
    {
        LoadStage(1);
        ToBackPrompt();
        Transform hint = Find("BackHint").transform;
        // Sixty frames are sampled while timeScale is 0. The hint's scale still moves between
        // about 1 and 1.05, so the pulse does not rely on scaled time.
        float[] scales = Enumerable.Range(0, 60).Select(i => { Run("frames 1"); return hint.localScale.x; }).ToArray();
        Assert.Equal(0f, Time.timeScale);
        Assert.InRange(scales.Min(), 1f, 1.01f);
        Assert.InRange(scales.Max(), 1.04f, 1.051f);
    }
}
