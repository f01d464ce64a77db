using Assets.WebServices.Models;
using UnityEngine;
using Xunit;

[Collection("game")]
public class GameRulesTests
{
    private readonly ServerFixture server;

    public GameRulesTests(ServerFixture server)
    {
        this.server = server;
    }

    [Fact]
    public void PythonBaseReturnsThePrintedOutputOrTheErrorWithItsLine()
    {
        GameTestKit.Scene(() => new GameObject("Python").AddComponent<PythonBase>());

        Assert.Equal(new[] { "true", "7\n" }, PythonBase.Instance.Run("x = 3\nprint(x + 4)"));
        string[] error = PythonBase.Instance.Run("x = 1\nprint(y)");
        Assert.Equal("false", error[0]);
        Assert.Contains("Line 2", error[1]);
        string[] syntax = PythonBase.Instance.Run("print(1)\nif x\n");
        Assert.Equal("false", syntax[0]);
        Assert.Contains("Line 2", syntax[1]);
    }

    [Fact]
    public void MapGenerationCountsFollowTheDifficultyAndTheSameSeedGivesTheSameMap()
    {
        TheoryQuestion.theoryTask = new TheoryTask { Difficulty = "20" };
        MapGeneration map = null;
        GameTestKit.Scene(() =>
        {
            map = new GameObject("Map").AddComponent<MapGeneration>();
            map.groundPrefab = map.wallPrefab = map.obstaclePrefab = new GameObject("Block");
            map.playerPrefab = new GameObject("Start");
            map.diskPrefab = new GameObject("Disk");
            map.enemyPrefab = new GameObject("Enemy");
            map.energyPrefab = new GameObject("Energy");
        });

        map.seed = "42";
        map.NewMap();
        Headless.Frame();
        string first = Positions("Disk(Clone)") + Positions("Enemy(Clone)") + Positions("Energy(Clone)");
        Assert.Equal(3, GameObject.Find("GeneratedMap").GetComponentsInChildren<Transform>().Count(t => t.name == "Disk(Clone)"));
        Assert.Equal(3, GameObject.Find("GeneratedMap").GetComponentsInChildren<Transform>().Count(t => t.name == "Enemy(Clone)"));

        map.NewMap();
        Headless.Frame();
        Assert.Equal(first, Positions("Disk(Clone)") + Positions("Enemy(Clone)") + Positions("Energy(Clone)"));
    }

    private static string Positions(string name)
    {
        return string.Join(";", GameObject.Find("GeneratedMap").GetComponentsInChildren<Transform>()
            .Where(t => t.name == name).Select(t => t.position.ToString()));
    }

    [Fact]
    public void LogOptionAddsToTheCurrentScreensItemAndStartsANewOneOnAnotherScreen()
    {
        GameTestKit.Start(server);
        GameController.currentScreen = Screens.Skills;
        PlayerData.Instance.LogOption("Open");
        PlayerData.Instance.LogOption("Go Back");
        GameController.currentScreen = Screens.Courses;
        PlayerData.Instance.LogOption("Open");

        var logs = GameController.storage.Log.Logs;
        Assert.Equal(new[] { "Skills", "Courses" }, logs.Select(l => l.ScreenName));
        Assert.Equal(new[] { "Open", "Go Back" }, logs[0].ScreenOptions.Select(o => o.Name));
    }
}
