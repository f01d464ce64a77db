using System.Net.Http.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static GameTestKit;

// Robot missions played from the start: a registered player (whose name skips the practical
// tutorial) opens a practice task of the Python course and codes, compiles and runs the robot.
[Collection("game")]
public class PracticeTests : IDisposable
{
    private readonly ServerFixture server;

    public PracticeTests(ServerFixture server)
    {
        this.server = server;
    }

    // Also gives back the statics a new player process starts with (a test ending on a map would
    // have the next one's Register pop-up leave the main menu, and the Skill screen open on Practice).
    public void Dispose()
    {
        Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();
        GameController.currentScreen = Screens.MainMenu;
        SkillManager.isMissionRobot = false;
    }

    private static Assets.WebServices.Models.Request.AnswerPracticeTask Response => PracticeManager.Instance.practiceResponse;

    // Opens the task-th practice task of the skill-th skill, shows it and goes to its Code tab; the
    // second skill opens once the first one's tasks are solved.
    internal string Open(int skill, int task)
    {
        Start(server);
        Play("type Register(Clone)/Name Robo-" + Guid.NewGuid().ToString("N")[..8] + "-iknowthisgame", "click Submit", "wait 1");
        foreach (string id in skill == 1 ? new string[0] : new[] { "Theory:111", "Theory:112", "Theory:113", "Practice:1101", "Practice:1102" })
        {
            string[] kind = id.Split(':');
            var answer = new Dictionary<string, object> { ["StudentId"] = GameController.storage.student.StudentId, [kind[0] + "TaskId"] = kind[1], ["Result"] = "1" };
            new HttpClient().PostAsJsonAsync(server.Url + "/admin/api/Data/Answer" + kind[0] + "Task", answer).Result.EnsureSuccessStatusCode();
        }
        // A fixed sequence of random numbers, so that the board's boxes and fields stand where they stood.
        UnityEngine.Random.InitState(0);
        Play("click Courses", "wait 1", "click JoinCourse", "wait 0.5", "type Token PY-START", "click Submit", "wait 1", "wait 1", "click CourseBtn(Clone)", "wait 2", "wait 1",
            "click SkillsBtn(Clone)#" + skill, "wait 1", "click Practice", "click PracticalTaskBtn(Clone)#" + task, "wait 2");
        return Play("show", "click Tabs/Code");
    }

    // Types the lines into the code lines from the first on (the last line is the empty one), then
    // compiles and plays.
    internal static string Run(int first, params string[] lines)
    {
        for (int i = 0; i < lines.Length; i++)
            Play("type CodeLine(Clone)#" + (first + i) + " " + lines[i]);
        return Play("click Compile", "click Tabs/Output", "click Play", "wait " + (lines.Length == 0 ? 1 : 30), "show");
    }

    private static string Again(params string[] lines) => Play("click ToggleMenu", "click Tabs/Code") + Run(1, lines);

    // The moves from the robot to the target shown: across, then up or down.
    internal static string PathTo(string shown, string target = "Board/Disk")
    {
        var at = (string name) => Regex.Match(shown, Regex.Escape(name) + @": at \((\S+), \S+, (\S+)\)").Groups;
        int dx = (int.Parse(at(target)[1].Value) - int.Parse(at("Board/Robot")[1].Value)) / 2, dz = (int.Parse(at(target)[2].Value) - int.Parse(at("Board/Robot")[2].Value)) / 2;
        return $"robot.Right({dx}); robot.Left({-dx}); robot.Up({dz}); robot.Down({-dz})";
    }

    [Fact]
    public void BlocksAreAddedByTappingOneAndAddAndByDraggingOneIntoTheCode()
    {
        Assert.Contains("Objective: Text \"Make the robot say Hello robot with a print block.\"", Open(1, 1));

        string shown = Play("click HandHolder/Print", "click AddBtn", "drag HandHolder/Print MainContent", "show");
        Assert.Contains("CodeLine(Clone)/Input#2: InputField \"print(\\\"Hello World!\\\")\"", shown);
        Assert.Contains("CodeLine(Clone)/Input#3: InputField \"\"", shown);
        Assert.DoesNotContain("HandHolder/Up", shown);
        Assert.Equal(new[] { "Print", "Print" }, Response.DraggedOptions.Select(o => o.Command));
    }

    // Leaving a drop zone while dragging, the block's target becomes the drop zone just above it,
    // here the one it sits in.
    [Fact]
    public void LeavingADropZoneMakesTheZoneAboveItTheTarget()
    {
        DropZone main = null, inner = null;
        Draggable block = null;
        Scene(() =>
        {
            main = new GameObject("MainContent").AddComponent<DropZone>();
            inner = new GameObject("Content").AddComponent<DropZone>();
            inner.transform.SetParent(main.transform);
            GameObject card = new GameObject("Card");
            card.SetActive(false);
            block = card.AddComponent<Draggable>();
        });
        inner.OnPointerExit(new UnityEngine.EventSystems.PointerEventData(null) { pointerDrag = block.gameObject });
        Assert.Same(main.transform, block.parentToReturnTo);
        Assert.Same(main.transform, block.placeholderParent);
    }

    [Fact]
    public void TheKeyboardTypesALineThatCompiles()
    {
        Open(1, 1);
        string shown = Play("click CodeLine(Clone)", "click Letters/p", "click Letters/r", "click Letters/i", "click Letters/n", "click Letters/t", "click Letters/123",
            "click Rows/(", "click Rows/7", "click Rows/7", "click Backspace", "click Rows/)", "click Compile", "click Tabs/Output", "show");
        Assert.Contains("Output: Text \"7\\n\"", shown);
        // The typed line stays as it is when the editor is hidden for the run and shown again.
        Assert.Contains("Output: Text \"7\\n\"", Play("click Play", "wait 1", "click ToggleMenu", "click Tabs/Code", "click Compile", "click Tabs/Output", "show"));
    }

    [Fact]
    public void CompileShowsThePythonErrorAndNoPlayButton()
    {
        Open(1, 1);
        string shown = Play("type CodeLine(Clone) print(", "click Compile", "click Tabs/Output", "show");
        Assert.Matches("Error: Text \"Line \\d: SyntaxError", shown);
        Assert.DoesNotContain("OutputPanel/Play", shown);
    }

    [Fact]
    public void ALineDraggedToTheBinIsDeletedAndRecorded()
    {
        Open(1, 1);
        Assert.DoesNotContain("Hello World", Play("click HandHolder/Print", "click AddBtn", "drag CodeLine(Clone)#1 Bin", "show"));
        Assert.Contains("print(\"Hello World!\")", Response.DeletedCodes.Single().Code);
    }

    [Fact]
    public void TheTabsShowOnePanelEachAndTheKeyboardOnlyWithTheCode()
    {
        Open(1, 1);
        string shown = Play("click Tabs/Output", "show");
        Assert.Contains("OutputPanel/Output", shown);
        Assert.DoesNotContain("CodePanel", shown);
        Assert.DoesNotContain("Keyboard", shown);
        Assert.Contains("Objective", Play("click Tabs/Description", "show"));
        Assert.Equal(new[] { "Code", "Output", "Description" }, Response.Tabs.Select(t => t.Name));
    }

    [Fact]
    public void ThePlayedRobotStopsAtBoxesAndClosedDoorsATriggerOpensItsDoorAndCoinsAreCollected()
    {
        Open(2, 2); // start [1, 13], door [7, 7] opened by the trigger at [3, 10], box [5, 5], coin [7, 3], disk [13, 1]
        Assert.Contains("Board/Robot: at (-4, 0, ", Run(1, "robot.Right(4); robot.Up(8)")); // stopped by the box
        Assert.Contains("Board/Robot: at (0, 0, -", Again("robot.Right(6); robot.Up(6)")); // stopped by the closed door
        Assert.Equal(new[] { "Box", "Door" }, Response.RobotCollisions.Select(c => c.Obstacle));

        Assert.Contains("popups: Passed(Clone)", Again("robot.Right(2); robot.Up(3); robot.Right(4); robot.Up(9); robot.Right(6)"));
        Assert.Equal(1, PlaygroundManager.Instance.coinsCollected);
    }

    [Fact]
    public void APortalMovesTheRobotToItsPartner()
    {
        Open(2, 2); // portals [1, 1] and [13, 13]
        Assert.Contains("popups: Passed(Clone)", Run(1, "robot.Up(12); robot.Up(12)"));
    }

    [Fact]
    public void AHiddenFieldHalvesTheCoins()
    {
        string shown = Open(1, 2);
        GameController.storage.student.Coins = 40;
        Assert.Contains("A hidden field was passed", Run(1, PathTo(shown, "HiddenField(Clone)")));
        Assert.Equal(20, GameController.storage.student.Coins);
    }

    [Fact]
    public void ReachingTheDiskWithTheRightOutputPassesAndRaisesThePracticePercentage()
    {
        string shown = Open(1, 1);
        Assert.Contains("popups: Passed(Clone)", Run(1, "print(\"Hello robot\")", PathTo(shown)));
        Assert.Equal("Hello robot\n", Response.Answer);
        // Confirm's No closes only itself.
        Assert.Contains("popups: Passed(Clone), ChoiceQuestion(Clone)\n", Play("click Canvas/Back", "click Confirm(Clone)/No", "wait 1", "show"));
        Assert.Contains("PracticePercentage: Text \"50%\"", Play("key Escape", "wait 2", "show"));
    }

    [Fact]
    public void APrintMissionWithTheWrongOutputShowsOutputMismatch()
    {
        string shown = Open(1, 1);
        shown = Play("click HandHolder/Print", "click AddBtn") + Run(2, PathTo(shown));
        Assert.Contains("popups: OutputMismatch(Clone)", shown);
        Assert.Contains("ExpectedOutput: Text \"Hello robot\"", shown);
        Assert.Contains("YourOutput: Text \"Hello World!\\n\"", shown);
    }

    [Fact]
    public void RunningOutOfAttemptsShowsFailed()
    {
        Open(1, 1);
        // As an earlier pass left it: a failed retry keeps it solved.
        PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[0].PracticalTasks[0].Unlocked = true;
        string shown = Run(1);
        for (int i = 0; i < 9 && !shown.Contains("Failed(Clone)"); i++)
            shown = Again();
        Assert.Contains("popups: Failed(Clone)", shown);
        Assert.Contains("Attempts: Text \"0\"", shown);
        Assert.Equal(1, Response.TasksSolved);
    }

    [Fact]
    public void TheTestMapFromTheMainMenuHasTheTutorialBoardAndTheGenericObjective()
    {
        Start(server);
        string shown = Play("type Register(Clone)/Name Robo-" + Guid.NewGuid().ToString("N")[..8], "click Submit", "wait 1", "click TestPracticeMap", "wait 1", "show");
        Assert.Matches("Objective: Text \"Reach the finish line in [6-9] attempts.\"", shown);
        Assert.Contains("Board/Disk: at (0, 0, 0)", shown);
        Assert.Contains("Box(Clone): at (0, 0, -6)", shown);
        Assert.Contains("popups: Passed(Clone)", Play("click Tabs/Code") + Run(1, "robot.Left(); robot.Up(6); robot.Right()"));
        // With no course, Close closes Passed as the back key does, and leaving goes to the main menu.
        Assert.Contains("popups: (none)", Play("wait 0.5", "click Close", "show"));
        Assert.Contains("scenes: MainMenu", Play("click Canvas/Back", "click Confirm(Clone)/Yes", "wait 1", "show"));
    }
}
