using Xunit;
using static GameTestKit;

// Questionnaires played from the start against the server stand-in: the course's start questions,
// answers, skipping, the questionnaire menu, and the questionnaires after a task.
[Collection("game")]
public class QuestionnaireTests : IDisposable
{
    private readonly ServerFixture server;

    public QuestionnaireTests(ServerFixture server)
    {
        this.server = server;
    }

    // Leaving a course closes its socket; one left open ends the test run when the server stops.
    public void Dispose() => Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();

    // A new player registers, joins the Python course and enters it; returns what the entry showed.
    private string EnterCourse(string name)
    {
        Start(server);
        Play("type Register(Clone)/Name " + name, "click Submit", "wait 1", "click Courses", "wait 1",
            "click JoinCourse", "wait 0.5", "type Token PY-START", "click Submit", "wait 1", "wait 1");
        return Play("click CourseBtn(Clone)", "wait 2", "wait 1", "show");
    }

    // Taps, then Submit; the answer's reply brings the next question, which fills itself in.
    private static string Submit(params string[] commands) => Play(commands.Append("click Submit").Append("wait 1").Append("wait 1").Append("show").ToArray());

    private static string Sent(int questionId, string answer) =>
        "{\"QuestionID\":" + questionId + ",\"StudentID\":" + GameController.storage.student.StudentId + ",\"Answer\":" + answer;

    [Fact]
    public void EnteringACourseShowsItsStartQuestionsOneAfterAnother()
    {
        Assert.Contains("OpenQuestion(Clone)/QuestionName: Text \"What do you want to learn in this course?\"", EnterCourse("Q-Start"));
        Assert.Contains("LikertScale(Clone)/Answers/Answer(Clone)/Text#5: Text \"A lot\"", Submit("type Answers/Answer Loops"));
        Assert.DoesNotContain("QuestionName", Submit("click Answer(Clone)#2"));
        // A second start questionnaire shows once the first is all answered.
        QuestionnaireManager.Instance.questionnaires.Add(new Assets.WebServices.Models.Questionnaire { QuestionnaireID = 1, TimeDisplayed = 0,
            Questions = new List<Assets.WebServices.Models.Question> { new Assets.WebServices.Models.Question { QuestionID = 13, QuestionName = "Anything else?" } } });
        QuestionnaireManager.Instance.CheckQuestionnaireDisplayTime(0);
        Assert.Contains("OpenQuestion(Clone)/QuestionName: Text \"Anything else?\"", Play("wait 1", "show"));
    }

    [Fact]
    public void OpenLikertAndChoiceAnswersReachTheServerAndAddTheirRewards()
    {
        EnterCourse("Q-Answers");
        // An answer the server never gets gives no reward and leaves the question open to send again.
        string appUrl = Assets.WebServices.MobileServices.appUrl;
        Assets.WebServices.MobileServices.appUrl = "http://127.0.0.1:1/admin";
        Assert.Contains("OpenQuestion(Clone)/QuestionName", Submit("type Answers/Answer Loops"));
        Assets.WebServices.MobileServices.appUrl = appUrl;
        Assert.Empty(GameController.storage.student.AnsweredQuestionIDs);
        Assert.Contains(Sent(11, "\"Loops\""), Submit("type Answers/Answer Loops"));
        // A Likert scale takes one point: another tap replaces it.
        Assert.Contains(Sent(12, "\"{\\\"answers\\\":[4]}\""), Submit("click Answer(Clone)#1", "click Answer(Clone)#5"));
        Play("click Questionnaires", "wait 1", "click EndQuestionnaire", "wait 1");
        // A second tap takes a choice out again.
        Assert.Contains(Sent(21, "\"{\\\"answers\\\":[0,2]}\""), Submit("click Answer(Clone)#1", "click Answer(Clone)#2", "click Answer(Clone)#3", "click Answer(Clone)#2"));
        Assert.Equal(20, GameController.storage.student.Crystalls);
    }

    [Fact]
    public void ASkippedQuestionComesBackThroughTheMenu()
    {
        EnterCourse("Q-Skip");
        Assert.Contains("LikertScale(Clone)/QuestionName", Play("click Skip", "click Cancel", "click Skip", "click ConfirmSkip/SkipQuestion", "wait 1", "show"));
        Play("click Skip", "click ConfirmSkip/SkipQuestion", "wait 1", "click Questionnaires", "wait 1");
        Assert.Contains("OpenQuestion(Clone)/QuestionName: Text \"What do you want to learn in this course?\"", Play("click SkippedQuestions", "wait 1", "show"));
        // The answered one leaves the list and the second skipped question follows at once.
        Assert.Contains("LikertScale(Clone)/QuestionName", Submit("type Answers/Answer Later"));
        Submit("click Answer(Clone)#1");
        Assert.Empty(GameController.storage.student.SkippedQuestionIDs);
        Assert.Contains("NoQuestionnaire(Clone)/Message", Play("click SkippedQuestions", "wait 1", "show"));
    }

    [Fact]
    public void TheEndOfCourseQuestionnaireComesFromTheMenuAndThenNoQuestionnaire()
    {
        EnterCourse("Q-End");
        Play("click Skip", "click ConfirmSkip/SkipQuestion", "wait 1");
        Submit("click Answer(Clone)#1");
        Play("click Questionnaires", "wait 1");
        Assert.Contains("ChoiceQuestion(Clone)/QuestionName: Text \"Which part did you like best?\"", Play("click EndQuestionnaire", "wait 1", "show"));
        Submit("click Answer(Clone)#2");
        Assert.Contains("NoQuestionnaire(Clone)/Message", Play("click EndQuestionnaire", "wait 1", "show"));

        // Robot lab, entered next, has questionnaires of its own; the question skipped in the other
        // course is passed over. Back pops the five pop-ups (questions closed by their answers too).
        Play(Enumerable.Repeat("key Escape", 6).Concat(new[] { "wait 1", "click JoinCourse", "wait 0.5", "type Token ROBOT-LAB", "click Submit", "wait 1", "wait 1" }).ToArray());
        string shown = Play("click CourseBtn(Clone)#2", "wait 2", "wait 1", "show");
        Assert.Contains("LikertScale(Clone)/QuestionName: Text \"How do you feel about robots?\"", shown);
        Play("click Skip", "click ConfirmSkip/SkipQuestion", "wait 1", "click Questionnaires", "wait 1");
        Assert.Contains("QuestionName: Text \"Which robot move was hardest?\"", Play("click EndQuestionnaire", "wait 1", "show"));
        Assert.Contains(Sent(61, "\"{\\\"answers\\\":[3]}\""), Submit("click Answer(Clone)#4"));
        Assert.Contains("QuestionName: Text \"How do you feel about robots?\"", Play("click SkippedQuestions", "wait 1", "show"));
    }

    [Fact]
    public void AfterATheoryTaskItsQuestionnaireShows()
    {
        new TheoryTests(server).OpenTheoryTask("Q-Theory", 1);
        TheoryTests.PassTheMap();
        Assert.Contains("ChoiceQuestion(Clone)/QuestionName: Text \"What does print do?\"", Play("wait 1", "show"));
    }

    [Fact]
    public void AfterAPracticeTaskItsQuestionnaireShows()
    {
        string shown = new PracticeTests(server).Open(1, 1);
        shown = PracticeTests.Run(1, "print(\"Hello robot\")", PracticeTests.PathTo(shown));
        Assert.Contains("popups: Passed(Clone), ChoiceQuestion(Clone)", shown);
        Assert.Contains("ChoiceQuestion(Clone)/QuestionName: Text \"Which blocks did you use?\"", shown);
    }
}
