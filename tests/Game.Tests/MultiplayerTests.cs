/*
 * Most tests boot the game as a registered player who joins course 1 by token, then steer it with
 * GameTestKit.Play. The other users are raw ClientWebSocket connections to the fixture's
 * /ws/chat/la/1, sending their name in a UserName header. Three tests instead start a small
 * WebApplication of their own to exercise WebSocketService alone. Socket traffic arrives in real
 * time while frames run faster, so assertions poll with ShowWhen. Dispose disconnects the game's
 * service and aborts every peer, so the next test in the collection starts unconnected. The
 * mission id is fixed at 1203, and lobby ids are read from PlaygroundManager.LobbyId once the
 * player is in a lobby.
 */
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text;
using Assets.WebServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using UnityEngine.SceneManagement;
using Xunit;
using static GameTestKit;

// Course and lobby chat, leaving a course, the lobby list and a joint robot mission: one player
// through the player's commands, the others plain WebSocket clients speaking the server's protocol.
[Collection("game")]
public class MultiplayerTests : IDisposable
{
    private readonly ServerFixture server;
    /// <summary>
    /// Every peer made by Peer is kept here, so that Dispose can abort it.
    /// </summary>
    private readonly List<ClientWebSocket> peers = new List<ClientWebSocket>();

    public MultiplayerTests(ServerFixture server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        // Instance can be null when the test never entered a course, hence the null-conditional
        // call.
        LearningActivityWebSocketServiceHandler.Instance?.WsService.Disconnect().Wait();
        peers.ForEach(peer => peer.Abort());
    }

    // A new player with the practical tutorial seen, in course 1 ("Python basics"): on its Skills
    // screen, or with its first skill solved on the second skill's Practice tab.
    private void EnterCourse(string name, bool secondSkill = false)
    {
        Start(server);
        Play("type Register(Clone)/Name " + name + "-iknowthisgame", "click Submit", "wait 1");
        // For the second skill, the first skill's three theory and two practice tasks are posted
        // as solved (Result "1") to the admin API before the course opens.
        foreach (string task in secondSkill ? new[] { "TheoryTask:111", "TheoryTask:112", "TheoryTask:113", "PracticeTask:1101", "PracticeTask:1102" } : new string[0])
        {
            // "TheoryTask:111" splits into kind "TheoryTask" and id "111"; the kind builds both
            // the JSON key "TheoryTaskId" and the endpoint "AnswerTheoryTask".
            var (kind, id) = (task.Split(':')[0], task.Split(':')[1]);
            var answer = new Dictionary<string, object> { ["StudentId"] = GameController.storage.student.StudentId, [kind + "Id"] = id, ["Result"] = "1" };
            // A failed post throws here, stopping the test before the game goes on with a skill
            // that is still closed.
            new HttpClient().PostAsJsonAsync(server.Url + "/admin/api/Data/Answer" + kind, answer).Result.EnsureSuccessStatusCode();
        }
        // The repeated waits give each scene load and server reply time to finish before the next
        // click.
        Play("click Courses", "wait 1", "click JoinCourse", "wait 0.5", "type Token PY-START", "click Submit", "wait 1", "wait 1", "click CourseBtn(Clone)", "wait 2", "wait 1");
        if (secondSkill)
            Play("click SkillsBtn(Clone)#2", "wait 1", "click Practice");
    }

    // Another user in course 1, speaking the server's protocol.
    private ClientWebSocket Peer(string name)
    {
        var peer = new ClientWebSocket();
        // This name is the sender shown in the player's chat, for example "[Chat-2]".
        peer.Options.SetRequestHeader("UserName", name);
        // Swapping http for ws turns the fixture URL into its WebSocket address.
        peer.ConnectAsync(new Uri(server.Url.Replace("http", "ws") + "/ws/chat/la/1"), default).Wait();
        peers.Add(peer);
        return peer;
    }

    /// <summary>
    /// The JSON goes out as one complete text frame, and the call blocks until it is sent.
    /// </summary>
    private static void Send(ClientWebSocket peer, string json) => peer.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, default).Wait();

    // WebSocket messages come in real time, frames run faster: what the player shows once the
    // expected text is in (or after 5 s).
    private static string ShowWhen(string expected, string wait = "wait 0.1")
    {
        string shown = "";
        // At most 50 rounds of a 100 ms sleep and a wait command. The last shown text is returned
        // even when the expected text never appeared, so the caller's assertion reports what was
        // there. With "wait 5", each round also advances five seconds of game time.
        for (int i = 0; i < 50 && !shown.Contains(expected); i++)
        {
            Thread.Sleep(100);
            shown = Play(wait, "show");
        }
        return shown;
    }

    /// <summary>
    /// Lobby -1 is passed when the peer joins before any lobby exists; the list then shows a
    /// numbered lobby holding this peer at 1/2.
    /// </summary>
    private void Join(ClientWebSocket peer, int lobby, string role) =>
        Send(peer, "{\"type\":\"RobotMissionJoinLobby\",\"missionId\":1203,\"lobbyId\":" + lobby + ",\"role\":\"" + role + "\"}");

    /// <summary>
    /// The lobby id is read from PlaygroundManager when the message is built, so the player must
    /// already be in a lobby. codeLines is one JSON string, so callers write "\\n" in C# to produce
    /// the JSON escape between lines.
    /// </summary>
    private void Code(ClientWebSocket peer, int robot, string code) =>
        Send(peer, "{\"type\":\"RobotMissionCodeUpdate\",\"missionId\":1203,\"lobbyId\":" + PlaygroundManager.LobbyId + ",\"robotIndex\":" + robot + ",\"codeLines\":\"" + code + "\"}");

    /// <summary>
    /// W prefixes paths inside the coding menu; Robots is the clone name every multiplayer robot
    /// shows under.
    /// </summary>
    private const string W = "Canvas/Wrapper/", Robots = "MultiplayerRobot(Clone)";

    // A server of the test's own at /ws, each connection handled as given; and the game's service
    // connecting to it (off the player's main thread, as the test waits for it).
    private static WebApplication ChatServer(Func<HttpContext, Task> handle)
    {
        // Port 0 lets the system pick a free port, which is read back from app.Urls.
        var app = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
        app.UseWebSockets();
        app.Map("/ws", handle);
        app.StartAsync().Wait();
        // These tests do not call Start, so storage may still be null; it is created once and then
        // kept.
        GameController.storage ??= new Assets.WebServices.Models.Storage();
        return app;
    }

    private static Task<bool> Connect(WebSocketService<string> service, WebApplication app, Action<string> received) =>
        Task.Run(() => service.Connect(app.Urls.First().Replace("http", "ws") + "/ws", received));

    // The server sends "hello" and then closes the connection (end=close) or drops it.
    [Theory]
    [InlineData("close")]
    [InlineData("drop")]
    public void WhenTheServerEndsTheChatConnectionItCountsAsClosedAndNoEmptyMessageIsPassedOn(string end)
    {
        // The handler accepts, sends "hello", waits 200 ms and then either closes the output side
        // or aborts the connection.
        var app = ChatServer(async context =>
        {
            var socket = await context.WebSockets.AcceptWebSocketAsync();
            await socket.SendAsync(Encoding.UTF8.GetBytes("hello"), WebSocketMessageType.Text, true, default);
            await Task.Delay(200);
            if (end == "close")
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", default);
            else
                context.Abort();
        });
        try
        {
            var service = new WebSocketService<string>();
            var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
            Assert.True(Connect(service, app, received.Enqueue).Result);
            // The loop polls for up to 5 s until the service notices the end.
            for (int i = 0; i < 50 && service.Connected(); i++)
                Thread.Sleep(100);
            Assert.False(service.Connected());
            // Exactly one entry: an ending connection must not add an empty message to the queue.
            Assert.Equal(new[] { "hello" }, received);
            // Once closed, sending reports false instead of going out.
            Assert.False(service.SendMessage("anyone there?"));
        }
        finally
        {
            app.StopAsync().Wait();
        }
    }

    // Leaving a course before its chat has connected (the server answers late) calls the connect off.
    [Fact]
    public void ADisconnectWhileTheChatIsStillConnectingLeavesItUnconnected()
    {
        // The server accepts only after 500 ms, so at 200 ms the connect is still pending when
        // Disconnect runs.
        var app = ChatServer(async context =>
        {
            await Task.Delay(500);
            var socket = await context.WebSockets.AcceptWebSocketAsync();
            await socket.ReceiveAsync(new byte[100], default);
        });
        try
        {
            var service = new WebSocketService<string>();
            var connecting = Connect(service, app, message => { });
            Thread.Sleep(200);
            service.Disconnect().Wait();
            // A connect cut off by Disconnect must resolve to false, not hang or report success.
            Assert.False(connecting.Result);
            Assert.False(service.Connected());
        }
        finally
        {
            app.StopAsync().Wait();
        }
    }

    [Fact]
    public void TheCourseChatSendsAndShowsMessagesAndCountsUnreadOnesAfterScrollingUp()
    {
        EnterCourse("Chat-1");
        var peer = Peer("Chat-2");
        Play("type ChatInput hi all", "key Return");
        // The player's own message comes back through the server with the course prefix and the
        // player's full name.
        Assert.Contains("[Course 'Python basics'] [Chat-1-iknowthisgame]: hi all", ShowWhen("hi all"));
        Send(peer, "{\"type\":\"LearningActivityChatMessage\",\"text\":\"hi Chat-1\"}");
        Assert.Contains("[Course 'Python basics'] [Chat-2]: hi Chat-1", ShowWhen("hi Chat-1"));

        // Dragging the scrollbar onto the header scrolls the chat up, so the next incoming message
        // counts as unread.
        Play("drag DontDestroy/Chat/Body/Scrollbar DontDestroy/Chat/Header");
        Send(peer, "{\"type\":\"LearningActivityChatMessage\",\"text\":\"still there?\"}");
        // With one message arriving while scrolled up, the badge reads "1".
        Assert.Contains("NotificationBadge/Count: Text \"1\"", ShowWhen("still there?"));
        // Scrolling back down to the footer clears the badge; Collapse then hides the chat body,
        // checked below.
        string shown = Play("drag DontDestroy/Chat/Body/Scrollbar DontDestroy/Chat/Footer", "click Breadcrumbs", "click Collapse", "show");
        Assert.DoesNotContain("NotificationBadge", shown);
        Assert.Contains("Breadcrumbs/Text: Text \"Breadcrumbs: Last\"", shown);
        Assert.DoesNotContain("Chat/Body", shown);
        Assert.Contains("Chat/Footer/Send", Play("click Raise", "show"));
        // Clear leaves the message text empty.
        Assert.Contains("Messages: TMP \"\"", Play("click Clear", "show"));
    }

    [Fact]
    public void LeavingACourseDisconnectsAndALaterCourseConnectsAgain()
    {
        EnterCourse("Leave-1");
        // The first Back closes the course's start question, which opened on entering.
        Play("click Canvas/Back", "click Canvas/Back", "wait 1", "wait 1");
        // After leaving, the active scene is Courses, the service is disconnected and the chat
        // object is gone.
        Assert.Equal("Courses", SceneManager.GetActiveScene().name);
        Assert.False(LearningActivityWebSocketServiceHandler.Instance.WsService.Connected());
        Assert.DoesNotContain("DontDestroy/Chat", Play("show"));

        // Entering the course again has to reconnect, or the typed message would never come back.
        Play("click CourseBtn(Clone)", "wait 2", "wait 1", "type ChatInput back again", "click Send");
        Assert.Contains("[Leave-1-iknowthisgame]: back again", ShowWhen("back again"));
    }

    [Fact]
    public void AMultiplayerMissionsButtonOpensItsLobbyListRefreshedFromTheServer()
    {
        EnterCourse("Lobby-1", true);
        // The third practical task button is the multiplayer mission; before any lobby exists, its
        // list shows one "New Lobby" at 0/2.
        string shown = Play("click PracticalTaskBtn(Clone)#3", "wait 1", "show");
        Assert.Contains("ScrollView/Lobbies/Lobby/Title: Text \"New Lobby\"", shown);
        Assert.Contains("ScrollView/Lobbies/Lobby/Players: Text \"0/2\"", shown);

        Join(Peer("Lobby-2"), -1, "Player");
        shown = ShowWhen("Lobby(Clone)/Players: Text \"1/2\"");
        // The regex requires the lobby's title, player count and spectator count on consecutive
        // lines, in that order.
        Assert.Matches("Lobby\\(Clone\\)/Title: Text \"Lobby \\d+\"\n.*Players: Text \"1/2\"\n.*Spectators: Text \"0\"", shown);
        // A second click on the same button hides the lobby list again.
        Assert.DoesNotContain("ScrollView", Play("click PracticalTaskBtn(Clone)#3", "show"));
    }

    [Fact]
    public void TwoPlayersAndASpectatorJoinALobbyChatAndBothRobotsRunTheirCodeTogetherToTheDisk()
    {
        EnterCourse("Run-1", true);
        Play("click PracticalTaskBtn(Clone)#3", "wait 1", "click JoinAsPlayer", "wait 2");
        // Joining as player puts the player's name on the first robot's name plate.
        Assert.Contains(Robots + "/NamePlate#1: TextMesh \"Run-1-iknowthisgame\"", ShowWhen("joined as Player"));
        var (bob, cy) = (Peer("Run-2"), Peer("Run-3"));
        Join(bob, PlaygroundManager.LobbyId, "Player");
        Join(cy, PlaygroundManager.LobbyId, "Spectator");
        string shown = ShowWhen("Run-3 joined as Spectator");
        Assert.Contains(Robots + "/NamePlate#2: TextMesh \"Run-2\"", shown);
        // Once in a lobby, the chat target dropdown offers Lobby besides Course, with Course still
        // selected.
        Assert.Contains("ChatTarget: Dropdown 0 \"Course\" [Course|Lobby]", shown);
        // A fourth one is refused (the lobby is full), and so is its code.
        var dan = Peer("Run-4");
        Join(dan, PlaygroundManager.LobbyId, "Player");
        Code(dan, 1, "robot.Up(1)");
        Play("select ChatTarget Lobby", "type ChatInput ready?", "click Send");
        Assert.Contains("[Lobby '" + PlaygroundManager.LobbyId + "']] [Run-1-iknowthisgame]: ready?", ShowWhen("ready?"));
        // The second name plate still shows Run-2 after the fourth peer's join and code, so
        // neither took effect.
        Assert.Contains(Robots + "/NamePlate#2: TextMesh \"Run-2\"", Play("show"));

        // The player's robot moves and then signals 'go', which the second robot's code waits for
        // before moving up 12.
        Play("click " + W + "Tabs/Code", "type " + W + "MainContent/CodeLine(Clone)#1 robot.Up(12); robot.Right(6); robot.Signal('go')",
            "click " + W + "CodePanel/Compile", "click " + W + "Tabs/Output", "click " + W + "OutputPanel/Play");
        Code(bob, 1, "robot.Wait('go')\\nrobot.Up(12)");
        // Rounds of five game seconds run until the second robot reaches (12, 0, 12).
        shown = ShowWhen(Robots + "#2: at (12, 0, 12)", "wait 5");
        // The first robot's x prints as "-0", the way a negative zero is formatted.
        Assert.Contains(Robots + "#1: at (-0, 0, 12)", shown);
        Assert.DoesNotContain("MultiplayerDisk", shown);
        Assert.Contains("popups: Passed(Clone)", shown);
        // The server's answer for the mission must record it as solved ("1").
        Assert.Equal("1", PracticeManager.Instance.practiceResponse.Result);
    }

    [Fact]
    public void ASpectatorSeesTheRunWithTheMenuHiddenCollidingRobotsStopAndLeavingLeavesTheLobby()
    {
        EnterCourse("Watch-1", true);
        var (ann, bob) = (Peer("Watch-2"), Peer("Watch-3"));
        // The peer creates the lobby, so the player can join it from the list as a spectator.
        Join(ann, -1, "Player");
        Play("click PracticalTaskBtn(Clone)#3");
        ShowWhen("Lobby(Clone)/Players: Text \"1/2\"");
        Play("click Lobby(Clone)/JoinAsSpectator", "wait 2");
        Join(bob, PlaygroundManager.LobbyId, "Player");
        string shown = ShowWhen("Watch-3 joined as Player");
        Assert.Contains("Watch-1-iknowthisgame joined as Spectator", shown);
        // A spectator gets no coding menu under Canvas/Wrapper.
        Assert.DoesNotContain("Canvas/Wrapper", shown);

        // Both robots go up 2 to the same row and then head toward each other 12 cells, one right
        // and one left.
        Code(ann, 0, "robot.Up(2)\\nrobot.Right(12)");
        Code(bob, 1, "robot.Up(2)\\nrobot.Left(12)");
        // They meet half-way on their row and stop, a little apart (as the physics step meets the frames).
        shown = ShowWhen(Robots + "#2: at (0.", "wait 5");
        // The regex accepts any fraction: robot 1 just below zero, robot 2 just above, both on z
        // -8.
        Assert.Matches(@"MultiplayerRobot\(Clone\)#1: at \(-0\.\d+, 0, -8\)\n.*\n.*#2: at \(0\.\d+, 0, -8\)", shown);
        Assert.Contains(Robots + "/NamePlate#1: TextMesh \"Watch-2\"", shown);

        // Back asks for confirmation; Yes leaves the lobby and returns to the Skill scene.
        Play("click Canvas/Back", "wait 0.5", "click Confirm(Clone)/Yes", "wait 1");
        shown = ShowWhen("Watch-1-iknowthisgame left as Spectator");
        Assert.Equal("Skill", SceneManager.GetActiveScene().name);
        // Out of the lobby, the dropdown offers Course alone again.
        Assert.Contains("ChatTarget: Dropdown 0 \"Course\" [Course]", shown);
    }
}
