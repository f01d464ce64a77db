/*
 * Each test registers a player, switches exploration mode to Platformer in Options, joins course 1
 * and opens the first theory task, which must load the Platformer scene. Steer then plays step by
 * step. Each step reads the positions of the player, box colliders, disks and HorizontalBearEnemy
 * objects and sends axis and jump commands. It records and dismisses any MessageBox it meets, and
 * the first test compares those texts with the tutorial's lines. Dispose disconnects the course
 * chat that entering the course opened.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static GameTestKit;

// A theory task played in platformer mode from the start: the tutorial section, then the generated
// level, steered by what the player sees (positions of the player, disks, bears and platforms).
[Collection("game")]
public class PlatformerTests : IDisposable
{
    private readonly ServerFixture server;
    /// <summary>
    /// xUnit makes a new instance for each test, so this list starts empty every time.
    /// </summary>
    private readonly List<string> messages = new List<string>();

    public PlatformerTests(ServerFixture server)
    {
        this.server = server;
    }

    public void Dispose() => Assets.WebServices.LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();

    private string EnterPlatformer(string name)
    {
        Start(server);
        Play("type Register(Clone)/Name " + name, "click Submit", "wait 1");
        Play("click Options", "wait 1", "select ExplorationMode Platformer", "click Back", "wait 1");
        Play("click Courses", "wait 1", "click JoinCourse", "wait 0.5", "type Token PY-START", "click Submit", "wait 1", "wait 1");
        Play("click CourseBtn(Clone)", "wait 2", "wait 1", "click SkillsBtn(Clone)", "wait 1", "click TheoreticalTaskBtn(Clone)", "wait 1");
        Assert.Equal("Platformer", SceneManager.GetActiveScene().name);
        // The student id is returned for the later lookup of the skill tree on the server.
        return GameController.storage.student.StudentId;
    }

    // Sweeps right and left, turning now and then at random so that a way up missed on one sweep is
    // met on another: jumps onto platforms that carry a disk, over what blocks the way and, if told
    // to, onto bears' heads; dismisses each tutorial message.
    private void Steer(bool stomp, Func<bool> done)
    {
        // The generator has no seed, so the sweeps differ from run to run.
        System.Random turns = new System.Random();
        // End lies five units past the rightmost sprite; going beyond it turns the sweep left.
        float dir = 1, lastX = 0, lastY = 0, end = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Max(r => r.transform.position.x) + 5;
        // At most 3000 steps of 0.05 s each, about 150 s of game time.
        for (int i = 0; i < 3000 && !done(); i++)
        {
            GameObject box = GameObject.Find("MessageBox");
            if (box != null)
            {
                messages.Add(box.GetComponentInChildren<Text>().text);
                Play("click MessageBox/Next");
                // A step that dismisses a message sends no movement.
                continue;
            }
            Vector3 p = PlayerPlatformer.Instance.transform.position;
            // Past end the direction turns left; left of x 78 while going left it turns right;
            // otherwise there is a 1 in 40 chance to flip. For example, at x 70 going left, dir
            // becomes 1.
            dir = p.x > end ? -1 : p.x < 78 && dir < 0 ? 1 : turns.Next(40) == 0 ? -dir : dir;
            float axis = dir;
            // It jumps when x moved less than 0.02 since the last step (stuck against something)
            // or when y is below 0.5. It counts as airborne when y changed by more than 0.01.
            bool jump = Mathf.Abs(p.x - lastX) < 0.02f || p.y < 0.5f, airborne = Mathf.Abs(p.y - lastY) > 0.01f;
            lastX = p.x;
            lastY = p.y;
            foreach (BoxCollider2D c in UnityEngine.Object.FindObjectsOfType<BoxCollider2D>())
            {
                Bounds b = c.bounds;
                // Gap is the distance from the player's edge (half-width 0.5) to the collider's
                // near side in the direction of travel. For example, going right at x 10 toward
                // min x 12, the gap is 1.5.
                float gap = dir > 0 ? b.min.x - p.x - 0.5f : p.x - 0.5f - b.max.x;
                // It jumps toward an enabled collider 0.3 to 3 ahead whose bottom is above the
                // player and less than 3 higher, with a disk at its centre height inside its x
                // span.
                jump |= c.enabled && gap > 0.3f && gap < 3 && b.min.y > p.y && b.min.y < p.y + 3 && UnityEngine.Object.FindObjectsOfType<Disk>()
                    .Any(d => Mathf.Abs(d.transform.position.y - b.center.y) < 0.01f && d.transform.position.x > b.min.x && d.transform.position.x < b.max.x);
            }
            foreach (HorizontalBearEnemy bear in stomp ? UnityEngine.Object.FindObjectsOfType<HorizontalBearEnemy>() : new HorizontalBearEnemy[0])
            {
                float dx = bear.transform.position.x - p.x, height = p.y - bear.transform.position.y - 0.75f;
                // Bears more than 4 away across, more than 0.1 below, or higher than 2.2 (4.5
                // while airborne) are ignored.
                if (Mathf.Abs(dx) > 4 || height < -0.1f || height > (airborne ? 4.5f : 2.2f))
                    continue;
                jump = height < 1.1f;
                // Close above the bear (height under 1.1), it jumps: backing away when nearer than
                // 1.5, otherwise creeping toward at 0.2. Higher up it steers onto the head at dx ×
                // 3, clamped, so dx 0.2 gives 0.6.
                axis = !jump ? Mathf.Clamp(dx * 3, -1, 1) : Mathf.Abs(dx) < 1.5f ? -Mathf.Sign(dx) : Mathf.Sign(dx) * 0.2f;
            }
            // Jump is pressed and released within one step, so every step's jump is a fresh press.
            Play("axis Horizontal " + axis, "button Jump " + (jump ? 1 : 0), "button Jump 0", "wait 0.05");
        }
    }

    [Fact]
    public void APlatformerTheoryTaskIsPlayedThroughTheTutorialToTheServersAnswer()
    {
        string id = EnterPlatformer("Plat-1");
        Assert.Contains("Message: Text \"Use the joystick to move the robot!\"", Play("show"));

        // With stomping on, the loop ends once every disk is collected.
        Steer(true, () => PlayerStats.Instance.disks == PlayerStats.Instance.totalDisks);
        Assert.Equal(new[] { "Use the joystick to move the robot!", "Tap the highlighted area to jump!", "Collect all the disks to pass the level!",
            "This bear runs along platforms. Jump on its head!" }, messages);
        Assert.True(PlayerStats.Instance.coins >= 30, "the tutorial's bear was jumped on");
        Assert.True(PlayerStats.Instance.totalDisks >= 2);
        // Once the tutorial has run, its PlayerPrefs flag reads 0 even though 1 is given as the
        // default.
        Assert.Equal(0, PlayerPrefs.GetInt("showPlatformerTutorial", 1));

        // The question opens 1.5 s after the last disk; a tutorial message still open pauses that time.
        string shown = Play("axis Horizontal 0", "wait 2", "show");
        // Up to five rounds, each either dismissing a leftover message or waiting, until the
        // question pop-up shows.
        for (int i = 0; i < 5 && !shown.Contains("popups: TheoryQuestion(Clone)"); i++)
            shown = Play(GameObject.Find("MessageBox") != null ? "click MessageBox/Next" : "wait 1", "wait 1", "show");
        Assert.Contains("popups: TheoryQuestion(Clone)", shown);
        // It picks whichever of the three answer buttons holds the expected text.
        string answer = Enumerable.Range(1, 3).Select(n => "TheoryQuestion(Clone)/Answer" + n)
            .First(path => GameObject.Find(path).GetComponentInChildren<Text>().text == "Shows Hi on the screen");
        shown = Play("click " + answer, "wait 1", "show");
        // "log:" lines come from the Headless.Log set in Start and are captured by Play.
        Assert.Contains("log: OnSubmitCompleted:true", shown);
        Assert.Contains("popups: TheoryQuestion(Clone), Passed(Clone)", shown);
        JsonNode tree = new HttpClient().GetFromJsonAsync<JsonNode>(server.Url + "/admin/api/Students/" + id).Result;
        // The server's student tree must show the course's first theory task unlocked after the
        // correct answer.
        Assert.True((bool)tree["Courses"][0]["Skills"][0]["TheoryTasks"][0]["Unlocked"]);
    }

    [Fact]
    public void RunningIntoABearUntilHealthIsGoneEndsTheLevel()
    {
        EnterPlatformer("Plat-2");
        // With stomping off, the player runs into bears until health reaches zero.
        Steer(false, () => PlayerPlatformer.Instance.health <= 0);
        Assert.Contains("popups: Failed(Clone)", Play("wait 2", "show"));
    }
}
