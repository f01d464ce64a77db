using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text;
using Assets.WebServices;
using UnityEngine.SceneManagement;
using Xunit;
using static GameTestKit;

// Course and lobby chat, leaving a course, the lobby list and a joint robot mission: one player
// through the player's commands, the others plain WebSocket clients speaking the server's protocol.
[Collection("game")]
public class MultiplayerTests : IDisposable
{
    private readonly ServerFixture server;
    private readonly List<ClientWebSocket> peers = new List<ClientWebSocket>();

    public MultiplayerTests(ServerFixture server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();
        peers.ForEach(peer => peer.Abort());
    }

    // A new player with the practical tutorial seen, in course 1 ("Python basics"): on its Skills
    // screen, or with its first skill solved on the second skill's Practice tab.
    private void EnterCourse(string name, bool secondSkill = false)
    {
        Start(server);
        Play("type Register(Clone)/Name " + name + "-iknowthisgame", "click Submit", "wait 1");
        foreach (var (field, task) in secondSkill ? new[] { ("TheoryTaskId", "111"), ("TheoryTaskId", "112"), ("TheoryTaskId", "113"), ("PracticeTaskId", "1101"), ("PracticeTaskId", "1102") } : new (string, string)[0])
        {
            var answer = new Dictionary<string, object> { ["StudentId"] = GameController.storage.student.StudentId, [field] = task, ["Result"] = "1", ["Points"] = 1 };
            new HttpClient().PostAsJsonAsync(server.Url + "/admin/api/Data/Answer" + field.Replace("Id", ""), answer).Result.EnsureSuccessStatusCode();
        }
        Play("click Courses", "wait 1", "click JoinCourse", "wait 0.5", "type Token PY-START", "click Submit", "wait 1", "wait 1");
        Play("click CourseBtn(Clone)", "wait 2", "wait 1");
        if (secondSkill)
            Play("click SkillsBtn(Clone)#2", "wait 1", "click Practice");
    }

    // Another user in course 1.
    private ClientWebSocket Peer(string name)
    {
        var peer = new ClientWebSocket();
        peer.Options.SetRequestHeader("UserName", name);
        peer.ConnectAsync(new Uri(server.Url.Replace("http", "ws") + "/ws/chat/la/1"), default).Wait();
        peers.Add(peer);
        return peer;
    }

    private static void Send(ClientWebSocket peer, string json) => peer.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, default).Wait();

    // WebSocket messages come in real time, frames run faster: what the player shows once the
    // expected text is in (or after 5 s).
    private static string ShowWhen(string expected)
    {
        string shown = "";
        for (int i = 0; i < 50 && !shown.Contains(expected); i++)
        {
            Thread.Sleep(100);
            shown = Play("wait 0.1", "show");
        }
        return shown;
    }

    [Fact]
    public void TheCourseChatSendsAndShowsMessagesAndCountsUnreadOnesAfterScrollingUp()
    {
        EnterCourse("Chat-1");
        var peer = Peer("Chat-2");
        Play("type ChatInput hi all", "key Return");
        Assert.Contains("[Course 'Python basics'] [Chat-1-iknowthisgame]: hi all", ShowWhen("hi all"));
        Send(peer, "{\"type\":\"LearningActivityChatMessage\",\"text\":\"hi Chat-1\"}");
        string shown = ShowWhen("hi Chat-1");
        Assert.Contains("[Course 'Python basics'] [Chat-2]: hi Chat-1", shown);
        Assert.Contains("ChatTarget: Dropdown 0 \"Course\" [Course]", shown);

        Play("drag DontDestroy/Chat/Body/Scrollbar DontDestroy/Chat/Header");
        Send(peer, "{\"type\":\"LearningActivityChatMessage\",\"text\":\"still there?\"}");
        Assert.Contains("NotificationBadge/Count: Text \"1\"", ShowWhen("still there?"));
        shown = Play("drag DontDestroy/Chat/Body/Scrollbar DontDestroy/Chat/Footer", "click Breadcrumbs", "click Collapse", "show");
        Assert.DoesNotContain("NotificationBadge", shown);
        Assert.Contains("Breadcrumbs/Text: Text \"Breadcrumbs: Last\"", shown);
        Assert.DoesNotContain("Chat/Body", shown);
        Assert.Contains("Chat/Footer/Send", Play("click Raise", "show"));
    }

    [Fact]
    public void LeavingACourseDisconnectsAndALaterCourseConnectsAgain()
    {
        EnterCourse("Leave-1");
        Play("click Canvas/Back", "wait 1", "wait 1");
        Assert.Equal("Courses", SceneManager.GetActiveScene().name);
        Assert.False(LearningActivityWebSocketServiceHandler.Instance.WsService.Connected());
        Assert.DoesNotContain("DontDestroy/Chat", Play("show"));

        Play("click CourseBtn(Clone)", "wait 2", "wait 1", "type ChatInput back again", "click Send");
        Assert.Contains("[Leave-1-iknowthisgame]: back again", ShowWhen("back again"));
    }

    [Fact]
    public void AMultiplayerMissionsButtonOpensItsLobbyListRefreshedFromTheServer()
    {
        EnterCourse("Lobby-1", true);
        string shown = Play("click PracticalTaskBtn(Clone)#3", "wait 1", "show");
        Assert.Contains("ScrollView/Lobbies/Lobby/Title: Text \"New Lobby\"", shown);
        Assert.Contains("ScrollView/Lobbies/Lobby/Players: Text \"0/2\"", shown);

        Send(Peer("Lobby-2"), "{\"type\":\"RobotMissionJoinLobby\",\"missionId\":1203,\"lobbyId\":-1,\"role\":\"Player\"}");
        shown = ShowWhen("Lobby(Clone)/Players: Text \"1/2\"");
        Assert.Matches("Lobby\\(Clone\\)/Title: Text \"Lobby \\d+\"", shown);
        Assert.Contains("Lobby(Clone)/Players: Text \"1/2\"", shown);
        Assert.Contains("Lobby(Clone)/Spectators: Text \"0\"", shown);
        Assert.DoesNotContain("ScrollView", Play("click PracticalTaskBtn(Clone)#3", "show"));
    }
}
