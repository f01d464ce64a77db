/*
 * Drives the game end to end with GameTestKit's Start and Play command strings, against one server
 * fixture that every test in the "game" collection shares. Each test first registers a new player
 * through NewPlayer, which starts the game and submits the Register popup. Solve posts answers
 * straight to the server's admin API, so progress exists before the game asks for it. EnterCourse
 * walks from the main menu into a course. Play returns the game's output; tests search it for what
 * the "show" step printed, or read static game state such as GameController.storage,
 * ExplorationModeManager, PlayerData.SkillTree and MobileServices.appUrl.
 */
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using Xunit;
using static GameTestKit;

// Register, options, courses, a course's skills, a skill's tasks and the course highscores, played
// from the start against the server stand-in.
[Collection("game")]
public class CourseTests : IDisposable
{
    /// <summary>
    /// xUnit injects the one collection fixture here; its Url is where Solve posts answers, and
    /// Patches holds the request bodies the fixture recorded.
    /// </summary>
    private readonly ServerFixture server;

    public CourseTests(ServerFixture server)
    {
        this.server = server;
    }

    // Leaving a course closes its socket; one left open ends the test run when the server stops.
    public void Dispose() => Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();

    // A new player registers under a name of its own (the server is shared by all tests).
    private string NewPlayer(string name)
    {
        Start(server);
        Play("type Register(Clone)/Name " + name, "click Submit", "wait 1");
        // The "wait 1" gives the server's reply time to arrive, so the id read here is the one the
        // game stored after the name was accepted.
        return GameController.storage.student.StudentId;
    }

    private string Scene() => SceneManager.GetActiveScene().name;

    /// <summary>
    /// The route comes from the field name: "TheoryTaskId" posts to
    /// /admin/api/Data/AnswerTheoryTask and "PracticeTaskId" posts to AnswerPracticeTask. Blocking
    /// on Result and calling EnsureSuccessStatusCode fails the test at once if the server refuses
    /// the answer.
    /// </summary>
    private void Solve(string studentId, string field, string taskId, int points)
    {
        var answer = new Dictionary<string, object> { ["StudentId"] = studentId, [field] = taskId, ["Result"] = "1", ["Points"] = points };
        new HttpClient().PostAsJsonAsync(server.Url + "/admin/api/Data/Answer" + field.Replace("Id", ""), answer).Result.EnsureSuccessStatusCode();
    }

    // From the main menu to the Skills screen of the course joined with the token.
    private void EnterCourse(string token)
    {
        // The token goes into the JoinCourse popup's Token field. The waits let the join and the
        // refreshed course list arrive before the course button is clicked.
        Play("click Courses", "wait 1", "click JoinCourse", "wait 0.5", "type Token " + token, "click Submit", "wait 1", "wait 1");
        // Clicking by name is enough because each player in these tests has joined only the course
        // being entered.
        Play("click CourseBtn(Clone)", "wait 2", "wait 1");
    }

    [Fact]
    public void ANewPlayerMustRegisterAndEmptyAndTakenNamesAreRefused()
    {
        NewPlayer("Reg-Taken");
        Start(server);
        Assert.Contains("popups: Register(Clone)", Play("key Escape", "wait 0.5", "show"));

        // No wait is needed for the empty name, because the message shows at once. The taken name
        // needs the server's answer, hence "wait 1" on the next line.
        Assert.Contains("Errors: Text \"Please insert your name.\"", Play("type Register(Clone)/Name", "click Submit", "show"));
        Assert.Contains("Errors: Text \"Username already taken.\"", Play("type Register(Clone)/Name Reg-Taken", "click Submit", "wait 1", "show"));
        Assert.Contains("popups: (none)", Play("type Register(Clone)/Name Reg-New", "click Submit", "wait 1", "show"));
        // A successful registration must leave both the id and the api_token set.
        Assert.False(string.IsNullOrEmpty(GameController.storage.student.StudentId));
        Assert.False(string.IsNullOrEmpty(GameController.storage.student.api_token));
    }

    [Fact]
    public void OptionsSendTheConsentAndKeepTheExplorationMode()
    {
        NewPlayer("Opt-1");
        // Choosing NO under Privacy must both clear the flag locally and send IsConsentGiven
        // false; Last() picks the most recent recorded body.
        Play("click Options", "wait 1", "click Privacy", "click NO", "wait 1", "wait 1");
        Assert.False(GameController.storage.student.IsConsentGiven);
        Assert.Contains("\"IsConsentGiven\":false", server.Patches.Last());

        // Leaving Options and opening it again checks that the choice survives. The dropdown must
        // show index 1, "Platformer", and the manager must hold the same mode.
        string shown = Play("select ExplorationMode Platformer", "click Back", "wait 1", "click Options", "wait 1", "show");
        Assert.Contains("ExplorationMode: Dropdown 1 \"Platformer\"", shown);
        Assert.Equal(ExplorationMode.Platformer, ExplorationModeManager.Instance.CurrentMode);
        Play("key Escape", "wait 1");
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void CoursesListTheJoinedCoursesAndJoinCourseChecksTheToken()
    {
        NewPlayer("Courses-1");
        // A new player has joined no course, so the list has no course buttons yet.
        string shown = Play("click Courses", "wait 1", "show");
        Assert.Contains("log: ConnectingToServer", shown);
        Assert.DoesNotContain("CourseBtn(Clone)", shown);

        Play("click JoinCourse", "wait 0.5");
        // Three tokens are tried in turn: none at all, an unknown one (NOPE) and a valid one
        // (ROBOT-LAB). Only the valid token closes the popup and adds a button named after the
        // course.
        Assert.Contains("Errors: Text \"Please insert your token.\"", Play("click Submit", "show"));
        Assert.Contains("Errors: Text \"Please check your token...\"", Play("type Token NOPE", "click Submit", "wait 1", "show"));
        shown = Play("type Token ROBOT-LAB", "click Submit", "wait 1", "wait 1", "show");
        Assert.Contains("popups: (none)", shown);
        Assert.Contains("CourseBtn(Clone)/Text: Text \"Robot lab\"", shown);
        Play("key Escape", "wait 1");
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void ACourseShowsItsSkillsWithLockedOnesNotClickable()
    {
        NewPlayer("Skills-1");
        EnterCourse("PY-START");

        // A new player sees 0% on the first skill. The second skill button must not be
        // interactable because it is still locked.
        string shown = Play("show");
        Assert.Equal("Skills", Scene());
        Assert.Contains("Canvas/Title: Text \"Python basics\"", shown);
        Assert.Contains("SkillsBtn(Clone)/Text#1: Text \"Output and variables\"", shown);
        Assert.Contains("SkillsBtn(Clone)/Percentage: Text \"0%\"", shown);
        Assert.Contains("SkillsBtn(Clone)#2: Button not interactable", shown);
        Assert.Contains("Highscores(Clone)/Close", Play("click Canvas/Highscores", "wait 1", "show"));
        // The first Back closes the course's start question, which opened on entering.
        Play("click Highscores(Clone)/Close", "wait 0.5", "click Canvas/Back", "click Canvas/Back", "wait 1");
        Assert.Equal("Courses", Scene());
    }

    [Fact]
    public void ASkillShowsItsTasksOnTwoTabsAndDoneWhenAllAreSolved()
    {
        // Solving three theory tasks and one of the two practice tasks (1101 of 1101 and 1102)
        // should give 3/3 = 100% theory, 1/2 = 50% practice, and no Done text yet.
        string id = NewPlayer("Skill-1");
        foreach (string task in new[] { "111", "112", "113" })
            Solve(id, "TheoryTaskId", task, 10);
        Solve(id, "PracticeTaskId", "1101", 10);
        EnterCourse("PY-START");

        string shown = Play("click SkillsBtn(Clone)", "wait 1", "show");
        Assert.Contains("Title: Text \"Output and variables (Python basics)\"", shown);
        Assert.Contains("TheoryPercentage: Text \"100%\"", shown);
        Assert.Contains("PracticePercentage: Text \"50%\"", shown);
        Assert.Contains("Done: Text \"\"", shown);
        Assert.Contains("TheoreticalTasks/TheoreticalTaskBtn(Clone)/Text#3: Text \"Strings and numbers\"", shown);
        Assert.DoesNotContain("PracticalTaskBtn(Clone)", shown);
        // The theory tab is the one shown first. Clicking Practice swaps the lists, so each tab
        // shows only its own buttons.
        shown = Play("click Practice", "show");
        Assert.Contains("PracticalTasks/PracticalTaskBtn(Clone)/Text#2: Text \"Adding up\"", shown);
        Assert.DoesNotContain("TheoreticalTaskBtn(Clone)", shown);

        // The last practice task, 1102, completes the skill, which should unlock the next skill
        // and later show Done.
        Solve(id, "PracticeTaskId", "1102", 10);
        PlayerData.SkillTree.UpdateRequired = true; // as the task managers flag it after an answer
        // The skills are drawn from the refreshed tree, where the solved skill opens the next one.
        Assert.DoesNotContain("SkillsBtn(Clone)#2: Button not interactable", Play("key Escape", "wait 1", "show"));
        // While the server cannot be reached the tree is asked for every two seconds, until it answers.
        string appUrl = Assets.WebServices.MobileServices.appUrl;
        // Port 1 on the loopback address has no server behind it, so every request to the changed
        // appUrl fails and is logged as a response error.
        Assets.WebServices.MobileServices.appUrl = "http://127.0.0.1:1/admin";
        PlayerData.SkillTree.UpdateRequired = true;
        // Three seconds of waiting with a two-second retry yields one or two failed requests,
        // depending on timing, so the count must fall in 1..2.
        Assert.InRange(Regex.Matches(Play("click SkillsBtn(Clone)", "wait 3"), "Response error").Count, 1, 2);
        // Restoring the address lets the next retry reach the server. After "wait 2" that answer
        // has arrived and the skill shows "Done !".
        Assets.WebServices.MobileServices.appUrl = appUrl;
        Assert.Contains("Done: Text \"Done !\"", Play("wait 2", "show"));
    }

    [Fact]
    public void HighscoresListTheCourseStudentsWithTheirPointsInTheServersOrder()
    {
        string first = NewPlayer("Score-1");
        // The first player joins ROBOT-LAB, so it is listed among the course's students, and
        // scores 5 points from one theory task.
        Play("click Courses", "wait 1", "click JoinCourse", "wait 0.5", "type Token ROBOT-LAB", "click Submit", "wait 1");
        Solve(first, "TheoryTaskId", "211", 5);
        // NewPlayer restarts the game as the second player, who scores 5 + 20 = 25 points before
        // entering the same course.
        string second = NewPlayer("Score-2");
        Solve(second, "TheoryTaskId", "211", 5);
        Solve(second, "PracticeTaskId", "2101", 20);
        EnterCourse("ROBOT-LAB");

        string shown = Play("click Canvas/Highscores", "wait 1", "show");
        // The backreferences tie each Points line to the Name with the same index. The pattern
        // therefore checks that Score-2 with 25 points comes before Score-1 with 5.
        Assert.Matches("Name#(\\d+): Text \"Score-2\"\n.*Points#\\1: Text \"25\"[\\s\\S]*Name#(\\d+): Text \"Score-1\"\n.*Points#\\2: Text \"5\"", shown);
    }
}
