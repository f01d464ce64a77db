using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using static GameTestKit;

// The theory task on the top-down map, a death, a level and the sample map, played from the start.
[Collection("game")]
public class TheoryTests : IDisposable
{
    private readonly ServerFixture server;

    public TheoryTests(ServerFixture server)
    {
        this.server = server;
    }

    public void Dispose() => Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();

    // A new player registers, joins the Python course and opens a theory task of its first skill.
    internal void OpenTheoryTask(string name, int task)
    {
        Start(server);
        Play("type Register(Clone)/Name " + name, "click Submit", "wait 1", "click Courses", "wait 1", "click JoinCourse", "wait 0.5",
            "type Token PY-START", "click Submit", "wait 1", "wait 1", "wait 1", "click CourseBtn(Clone)", "wait 1", "wait 1", "wait 1",
            "click SkillsBtn(Clone)", "wait 1", "wait 1", "click TheoreticalTaskBtn(Clone)#" + task, "wait 1");
        Assert.Contains("popups: TheoreticalTutorial(Clone)", Play("show"));
        Play("click Ok", "wait 0.5");
    }

    // Walks the player with the axes over the map's cells to the target, round trees and the other
    // enemies; returns what the commands printed.
    private static string WalkTo(Vector3 target)
    {
        int columns = MapGeneration.Instance.width / 2, rows = MapGeneration.Instance.height / 2;
        (int x, int y) Cell(Vector3 p) => ((int)Math.Round(p.x / 2 + (columns - 1) / 2f), (int)Math.Round(p.z / 2 + (rows - 1) / 2f));
        Vector3 Centre((int x, int y) c) => new Vector3((c.x - (columns - 1) / 2f) * 2, 0, (c.y - (rows - 1) / 2f) * 2);
        var goal = Cell(target);
        var blocked = Object.FindObjectsOfType<LSystem>().Select(t => Cell(t.transform.position))
            .Concat(Object.FindObjectsOfType<Enemy>().Select(e => Cell(e.transform.position))).Where(c => c != goal).ToHashSet();
        var start = Cell(Player.Instance.transform.position);
        var previous = new Dictionary<(int x, int y), (int x, int y)> { [start] = start };
        var queue = new Queue<(int x, int y)>(new[] { start });
        while (queue.Count > 0 && !previous.ContainsKey(goal))
        {
            var c = queue.Dequeue();
            foreach (var n in new[] { (c.x + 1, c.y), (c.x - 1, c.y), (c.x, c.y + 1), (c.x, c.y - 1) })
                if (n.Item1 >= 0 && n.Item2 >= 0 && n.Item1 < columns && n.Item2 < rows && !blocked.Contains(n) && previous.TryAdd(n, c))
                    queue.Enqueue(n);
        }
        var path = new List<(int x, int y)>();
        string output = "";
        for (var c = goal; c != start; c = previous[c])
            path.Insert(0, c);
        for (int i = 0; i < path.Count; i++)
            for (int step = 0; step < 100 && !LevelManager.Instance.IsLevelEnded(); step++)
            {
                Vector3 d = Centre(path[i]) - Player.Instance.transform.position;
                if (Math.Abs(d.x) + Math.Abs(d.z) < (i == path.Count - 1 ? 0.1f : 0.4f))
                    break;
                output += Play("axis Horizontal " + Math.Clamp(d.x, -1, 1).ToString(CultureInfo.InvariantCulture),
                    "axis Vertical " + Math.Clamp(d.z, -1, 1).ToString(CultureInfo.InvariantCulture), "wait 0.05");
            }
        return output + Play("axis Horizontal 0", "axis Vertical 0");
    }

    // Collects every disk, then picks the right answer of the question that opens.
    internal static void PassTheMap()
    {
        while (Object.FindObjectsOfType<Disk>().FirstOrDefault() is Disk disk)
            WalkTo(disk.transform.position);
        Assert.Contains("popups: TheoryQuestion(Clone)", Play("wait 2", "show"));
        var answers = GameObject.Find("TheoryQuestion(Clone)").GetComponent<TheoryQuestion>().answerTexts;
        Play("click Answer" + (Array.FindIndex(answers, a => a.text == TheoryQuestion.theoryTask.Solution) + 1), "wait 1");
    }

    [Fact]
    public void ATheoryTaskIsPlayedToTheServersAnswer()
    {
        OpenTheoryTask("Theory-1", 1);
        Assert.True(QuestionnaireManager.Instance.playingTheoreticalTask);

        PassTheMap();
        Assert.Contains("popups: TheoryQuestion(Clone), Passed(Clone)", Play("show"));
        Assert.Equal("After exploring", QuestionnaireManager.Instance.currentQuestionnaire?.Title);

        Assert.Contains("TheoryPercentage: Text \"33%\"", Play("key Escape", "wait 2", "show"));
        Assert.Equal("Skill", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LosingAllHealthShowsFailedAndRetryPlaysTheMapAgain()
    {
        // The second task has six disks, so the way to the enemy does not pass the level.
        OpenTheoryTask("Theory-2", 2);

        Assert.Contains("OnSubmitCompleted:true", WalkTo(Object.FindObjectOfType<Enemy>().transform.position));
        Assert.Equal("0", LevelManager.Instance.theoryResponse.Result);
        Assert.Contains("popups: Failed(Clone)", Play("wait 2", "show"));

        Play("click Retry", "wait 1");
        Assert.Equal("TheoryMap", SceneManager.GetActiveScene().name);
        Assert.Contains("Disks: Text \"0/6\"", Play("show"));
    }

    [Fact]
    public void ALevelPlaysTheSampleQuestionAndItsPauseOpensTheLessons()
    {
        Start(server);
        Play("type Register(Clone)/Name Theory-3", "click Submit", "wait 1", "click Canvas/Levels", "wait 1");
        Assert.Contains("Canvas/Levels/Level/Text#2: Text \"2\"", Play("show"));

        Play("click Level#1", "wait 1", "click Ok", "wait 0.5");
        Assert.Equal("Level0", SceneManager.GetActiveScene().name);
        PassTheMap();
        Assert.Equal("What is Python?", TheoryQuestion.theoryTask.Title);
        Assert.Contains("Passed(Clone)", Play("show"));
        // A level has no course: Close closes Passed as the back key does.
        Assert.Contains("popups: TheoryQuestion(Clone)\n", Play("wait 0.5", "click Close", "show"));

        Play("click Pause", "click BasicConcepts", "click Variables");
        Assert.Contains("popups: TheoryQuestion(Clone), DiskCategories(Clone), Disks(Clone), Learning(Clone)", Play("show"));
        Play(Enumerable.Repeat("key Escape", 6).Append("wait 1").ToArray());
        Assert.Equal("Levels", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AHitEnemyFiresFromAfarOnlyForTheChaseTime()
    {
        Start(server);
        Play("type Register(Clone)/Name Theory-5", "click Submit", "wait 1", "click Canvas/TestTheoryMap", "wait 1", "click Ok");
        Enemy enemy = Object.FindObjectsOfType<Enemy>().OrderBy(e => Vector3.Distance(e.transform.position, Player.Instance.transform.position)).Last();
        Assert.True(Vector3.Distance(enemy.transform.position, Player.Instance.transform.position) > 10);
        // The others go, so that none near the player fires at it too.
        foreach (Enemy other in Object.FindObjectsOfType<Enemy>().Where(e => e != enemy))
            Object.Destroy(other.gameObject);

        Vector3 muzzle = enemy.transform.position + Vector3.up;
        var fired = new HashSet<CannonBall>();
        int Shots(float seconds)
        {
            fired.Clear();
            for (int frame = 0; frame < seconds * 60; frame++)
            {
                Headless.Frame();
                fired.UnionWith(Object.FindObjectsOfType<CannonBall>().Where(b => Vector3.Distance(b.transform.position, muzzle) < 0.5f));
            }
            return fired.Count;
        }
        // Hit once, it fires at once and after its 3 s reload, then no more once the 3.5 s chase ends.
        enemy.TakeDamage(10);
        Assert.Equal(2, Shots(8));
        // Hit again 3.25 s into a chase, it chases 3.5 s from the new hit: a third shot at 6 s.
        Player.Instance.AddEnergy(100); // its shots land on the player
        enemy.TakeDamage(10);
        Assert.Equal(2, Shots(3.25f));
        enemy.TakeDamage(10);
        Assert.Equal(1, Shots(4));
    }

    [Fact]
    public void TheSampleMapOpensFromTheMainMenuWithTheSampleQuestion()
    {
        Start(server);
        string shown = Play("type Register(Clone)/Name Theory-4", "click Submit", "wait 1", "click Canvas/TestTheoryMap", "wait 1", "click Ok", "show");
        Assert.Contains("scenes: TestTheoryMap", shown);
        Assert.Contains("Disks: Text \"0/6\"", shown);
        Assert.Equal("What is Python?", TheoryQuestion.theoryTask.Title);
        Play("key Escape", "wait 1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
