/*
 * Checks single game rules one at a time. Most tests build a scene of their own objects through
 * GameTestKit.Scene, run frames or player commands on it, and assert on what results: Python
 * output and error lines, map counts and repeatability under a seed, tree branch angles and
 * lengths, and movement speed. The last test instead boots the whole game against the shared
 * ServerFixture and checks how chosen options are grouped by screen. Statics such as
 * TheoryQuestion.theoryTask and GameController.currentScreen are set directly, which relies on the
 * assembly running no tests in parallel.
 */
using Assets.WebServices.Models;
using UnityEngine;
using Xunit;

/// <summary>
/// Joining the "game" collection is what gets the shared ServerFixture passed into the constructor.
/// </summary>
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

        // A run that succeeds gives "true" and then the printed text with its trailing newline, so
        // 3 + 4 comes back as "7\n".
        Assert.Equal(new[] { "true", "7\n" }, PythonBase.Instance.Run("x = 3\nprint(x + 4)"));
        // The name y is never assigned, so the failure happens on the script's second line, and
        // the message must name it.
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
        // The difficulty is set on the static task before the scene is built; with "20" the test
        // expects three disks and three enemies.
        TheoryQuestion.theoryTask = new TheoryTask { Difficulty = "20" };
        MapGeneration map = null;
        GameTestKit.Scene(() =>
        {
            map = new GameObject("Map").AddComponent<MapGeneration>();
            // One empty object serves as ground, wall and obstacle, since only disks, enemies and
            // energy are located.
            map.groundPrefab = map.wallPrefab = map.obstaclePrefab = new GameObject("Block");
            map.playerPrefab = new GameObject("Start");
            map.diskPrefab = new GameObject("Disk");
            map.enemyPrefab = new GameObject("Enemy");
            map.energyPrefab = new GameObject("Energy");
        });

        map.seed = "42";
        map.NewMap();
        // A frame runs before the map is searched.
        Headless.Frame();
        // Positions of all three kinds go into one string, so the second map can be checked with a
        // single comparison.
        string first = Positions("Disk(Clone)") + Positions("Enemy(Clone)") + Positions("Energy(Clone)");
        Assert.Equal(3, GameObject.Find("GeneratedMap").GetComponentsInChildren<Transform>().Count(t => t.name == "Disk(Clone)"));
        Assert.Equal(3, GameObject.Find("GeneratedMap").GetComponentsInChildren<Transform>().Count(t => t.name == "Enemy(Clone)"));

        // The same seed is used for the second map, so every disk, enemy and energy position, and
        // their order, must repeat.
        map.NewMap();
        Headless.Frame();
        Assert.Equal(first, Positions("Disk(Clone)") + Positions("Enemy(Clone)") + Positions("Energy(Clone)"));
    }

    private static string Positions(string name)
    {
        // Positions are joined with ";" in hierarchy order, so equal strings also require the same
        // order.
        return string.Join(";", GameObject.Find("GeneratedMap").GetComponentsInChildren<Transform>()
            .Where(t => t.name == name).Select(t => t.position.ToString()));
    }

    [Fact]
    public void TreesBranchAtTheirOwnRandomAnglesAndShortenFromTheDepthTheyStartAt()
    {
        var trees = new List<LSystem>();
        GameTestKit.Scene(() =>
        {
            // Eleven trees: indexes 0–9 take a custom depth of 0 (one node), and index 10 takes no
            // custom depth with 3 in iterationNum.
            for (int i = 0; i <= 10; i++)
            {
                LSystem tree = new GameObject("Tree").AddComponent<LSystem>();
                tree.treeBranch = new GameObject("Branch");
                tree.treeTop = new GameObject("TreeTop");
                tree.customIterationNum = i < 10;
                tree.iterationNum = i < 10 ? 0 : 3;
                trees.Add(tree);
            }
        });
        // A single frame grows all eleven trees in the same frame. A pair at 60 and 120 degrees
        // sums to 180 and would not count, while 60 and 125 sum to 185 and would.
        Headless.Frame();

        // The branches of a tree: the trunk at 90 degrees, then one pair turned each way a node.
        Transform[] Branches(LSystem tree) => tree.GetComponentsInChildren<Transform>()
            .Where(t => t.name == "Branch(Clone)" && Mathf.Abs(t.localEulerAngles.z) > 0.01f && Mathf.Abs(t.localEulerAngles.z - 90) > 0.01f).ToArray();
        // Ten one-node trees built in the same frame: their two branches do not all turn by the same angle.
        Assert.Contains(trees.Take(10), tree => Mathf.Abs(Branches(tree)[0].localEulerAngles.z + Branches(tree)[1].localEulerAngles.z - 180) > 0.5f);
        // A tree of random depth starts at full length, whatever depth the inspector holds.
        Assert.Equal(1f, Branches(trees[10])[0].localScale.x, 3);
    }

    [Fact]
    public void APlayerBehaviourMovesAtItsSpeedInUnitsASecond()
    {
        PlayerBehaviour player = null;
        GameTestKit.Scene(() =>
        {
            GameObject body = new GameObject("Ball");
            body.AddComponent<Rigidbody>();
            player = body.AddComponent<PlayerBehaviour>();
            // The field is set by name to 5 units a second.
            SceneKit.Set(player, "moveSpeed", 5f);
        });

        // The axis is held at 1 for one second of game time, so x should be near 5; the range
        // 4.5–5.5 allows for frame timing.
        GameTestKit.Play("axis Horizontal 1", "wait 1", "axis Horizontal 0");
        Assert.InRange(player.transform.position.x, 4.5f, 5.5f);
    }

    [Fact]
    public void LogOptionAddsToTheCurrentScreensItemAndStartsANewOneOnAnotherScreen()
    {
        GameTestKit.Start(server);
        // The screen is set directly, without navigating; the two options logged next must land in
        // one Skills entry.
        GameController.currentScreen = Screens.Skills;
        PlayerData.Instance.LogOption("Open");
        PlayerData.Instance.LogOption("Go Back");
        GameController.currentScreen = Screens.Courses;
        // On another screen, LogOption starts a second entry instead of adding to the first.
        PlayerData.Instance.LogOption("Open");

        var logs = GameController.storage.Log.Logs;
        Assert.Equal(new[] { "Skills", "Courses" }, logs.Select(l => l.ScreenName));
        Assert.Equal(new[] { "Open", "Go Back" }, logs[0].ScreenOptions.Select(o => o.Name));
    }
}
