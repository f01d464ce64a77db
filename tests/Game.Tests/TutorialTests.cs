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

    public void Dispose() => Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();

    // Closes the tutorial's boxes one after another, each once its text is fully shown.
    private static string Close(int boxes, params string[] then)
    {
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
        Assert.Contains("You crashed against an obstacle", Close(2, "click Compile", "wait 10"));
        shown = Close(3, "click OpenCloseBtn", "click CodeBtn", "drag CodeLine(Clone)#2 DeleteHolder", "wait 4");
        Assert.Contains("Perfect! Go ahead and run your code again!", shown);
        Assert.DoesNotContain("robot.Left(2)", shown);
        shown = Close(1, "click Play", "wait 0.5", "click Compile", "wait 12");
        Assert.Contains("Board/Robot: at (0, 0, -0)", shown);
        Assert.Contains("You finished the tutorial level.", shown);
        Assert.Contains("popups: PassedTutorial(Clone)", Close(1));
        Assert.True(GameController.storage.isPracticalTutorialShown);

        Play("click PassedTutorial(Clone)/Continue", "wait 2", "click Practice", "click PracticalTaskBtn(Clone)", "wait 2");
        Assert.Equal("PracticeMap", SceneManager.GetActiveScene().name);
    }
}
