/*
 * Plays the practical tutorial through GameTestKit commands, checking the dump after each step to
 * see which control the step has just unlocked. The Close helper joins the steps: it waits out and
 * closes a given number of hint boxes, then runs that step's action and returns the dump. The
 * second test builds tutorial drop zones by hand inside Scene and calls OnPointerExit directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameTestKit;

// The practical tutorial, played from the start: the first practice task of a new student opens it.
[Collection("game")]
public class TutorialTests : IDisposable
{
    private readonly ServerFixture server;

    public TutorialTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// The null-conditional skips the whole call chain when no handler exists. Wait blocks until
    /// the socket is disconnected.
    /// </summary>
    public void Dispose() => Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();

    // Closes the tutorial's boxes one after another, each once its text is fully shown.
    private static string Close(int boxes, params string[] then)
    {
        // Each box gets 4 s before its close button is clicked. With boxes set to 0, only the
        // following commands run.
        for (int i = 0; i < boxes; i++)
            Play("wait 4", "click TutorialBox/CloseBtn");
        return Play(then.Append("show").ToArray());
    }

    [Fact]
    public void TheTutorialIsPlayedStepByStepToPassedAndTheNextTaskOpensThePracticeMap()
    {
        Start(server);
        Play("type Register(Clone)/Name Tut-1", "click Submit", "wait 1");
        Play("click Courses", "wait 1", "click JoinCourse", "wait 0.5", "type Token PY-START", "click Submit", "wait 1", "wait 1");
        // A new student's first practical task opens TutorialLevel, not the practice map.
        Play("click CourseBtn(Clone)", "wait 2", "wait 1", "click SkillsBtn(Clone)", "wait 1", "click Practice", "click PracticalTaskBtn(Clone)", "wait 2");
        Assert.Equal("TutorialLevel", SceneManager.GetActiveScene().name);

        Assert.Contains("CodeBtn: Button interactable", Close(2, "click OKBtn", "wait 4"));
        Assert.Contains("emptyLine/Input: InputField \"\" not interactable", Close(1, "click CodeBtn"));
        Assert.Contains("\"robot.Up()\"", Close(2, "drag Up MainContent"));
        Close(2, "type emptyLine robot.Right()", "key Return");
        Assert.Contains("OpenCloseBtn: Button interactable", Close(2, "type emptyLine#2 robot.Up(2)", "key Return"));
        string shown = Close(2, "click OpenCloseBtn", "wait 1", "click OpenCloseBtn");
        Assert.Contains("InputField \"robot.Left(2)\"", shown);
        Assert.Contains("Play: Button interactable", shown);
        Assert.Contains("Compile: Button interactable", Close(2, "click Play"));
        // Running the code as built so far crashes the robot. The next step drags the second code
        // line onto DeleteHolder to remove robot.Left(2).
        Assert.Contains("You crashed against an obstacle", Close(2, "click Compile", "wait 10"));
        shown = Close(3, "click OpenCloseBtn", "click CodeBtn", "drag CodeLine(Clone)#2 DeleteHolder", "wait 4");
        Assert.Contains("Perfect! Go ahead and run your code again!", shown);
        Assert.DoesNotContain("robot.Left(2)", shown);
        // The previous hint replayed and closed passes nothing: the finish was not shown yet.
        Close(1);
        // The current hint is replayed. Closing it must not count as finishing, so the stored flag
        // stays false.
        TutTutorialManager.instance.showCurrentTutorial();
        Assert.DoesNotContain("PassedTutorial", Close(1));
        Assert.False(GameController.storage.isPracticalTutorialShown);
        shown = Play("click Play", "wait 0.5", "click Compile", "wait 12", "show");
        Assert.Contains("Board/Robot: at (0, 0, -0)", shown);
        Assert.Contains("You finished the tutorial level.", shown);
        // PassedTutorial shows only after the finish box is closed, and only then is
        // isPracticalTutorialShown set.
        Assert.Contains("popups: PassedTutorial(Clone)", Close(1));
        Assert.True(GameController.storage.isPracticalTutorialShown);

        // With the flag set, the same practical task button now leads to PracticeMap.
        Play("click PassedTutorial(Clone)/Continue", "wait 2", "click Practice", "click PracticalTaskBtn(Clone)", "wait 2");
        Assert.Equal("PracticeMap", SceneManager.GetActiveScene().name);
    }

    // Leaving a drop zone while dragging, the card's target becomes the tutorial drop zone just
    // above it: the Content of the block around, or the zone it sits in.
    [Fact]
    public void LeavingATutorialDropZoneMakesTheZoneAboveItTheTarget()
    {
        // These are assigned inside the Scene lambda so that the assertions after it can reach
        // them.
        TutDropZone main = null, outer = null, inner = null, direct = null;
        TutDraggable card = null;
        TutDropZone Zone(string name, Component parent)
        {
            TutDropZone zone = new GameObject(name).AddComponent<TutDropZone>();
            zone.transform.SetParent(parent.transform);
            return zone;
        }
        // The hierarchy built here is MainContent > IfBlock > Content (outer) > ForBlock > Content
        // (inner), with Zone (direct) placed straight under MainContent.
        Scene(() =>
        {
            main = new GameObject("MainContent").AddComponent<TutDropZone>();
            outer = Zone("Content", new GameObject("IfBlock").transform);
            outer.transform.parent.SetParent(main.transform);
            inner = Zone("Content", new GameObject("ForBlock").transform);
            inner.transform.parent.SetParent(outer.transform);
            direct = Zone("Zone", main);
            GameObject block = new GameObject("Card");
            // The card's object is inactive when TutDraggable is added, so Unity does not call
            // that component's Awake yet.
            block.SetActive(false);
            card = block.AddComponent<TutDraggable>();
        });
        var drag = new UnityEngine.EventSystems.PointerEventData(null) { pointerDrag = card.gameObject };
        // Inner's parent is ForBlock, which sits in outer, so the target becomes outer.
        inner.OnPointerExit(drag);
        Assert.Same(outer.transform, card.parentToReturnTo);
        // Direct's parent is MainContent itself, so the target becomes main.
        direct.OnPointerExit(drag);
        Assert.Same(main.transform, card.parentToReturnTo);
    }
}
