// Stand-in for the game's learning server: the WebSocket /ws/chat/la/{learningActivityId} with course chat and robot mission lobbies.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace LearningServer
{
    public class LearningActivitySocket
    {
        private class Client
        {
            public WebSocket Socket;
            public string UserName;
            public string CourseId;
            public SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
        }

        private class Member
        {
            public Client Client;
            public string Role;
            public int RobotIndex;
        }

        private class Lobby
        {
            public int Id;
            public int MissionId;
            public int MaxPlayers;
            public List<Member> Members = new List<Member>();
            public Dictionary<int, string> Code = new Dictionary<int, string>();
        }

        private const double SecondsUntilExecution = 3;

        private readonly Store store;
        private readonly object gate = new object();
        private readonly List<Client> clients = new List<Client>();
        private readonly Dictionary<int, Lobby> lobbies = new Dictionary<int, Lobby>();
        private int nextLobbyId = 1;

        public LearningActivitySocket(Store store)
        {
            this.store = store;
        }

        public async Task Handle(HttpContext context, string learningActivityId)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                await context.Response.WriteAsync("WebSocket requests only");
                return;
            }
            var client = new Client
            {
                Socket = await context.WebSockets.AcceptWebSocketAsync(),
                UserName = context.Request.Headers["UserName"].ToString(),
                CourseId = learningActivityId
            };
            lock (gate) clients.Add(client);
            try
            {
                string text;
                while ((text = await Receive(client.Socket)) != null)
                {
                    JsonObject message = null;
                    try { message = JsonNode.Parse(text) as JsonObject; } catch (System.Text.Json.JsonException) { }
                    if (message != null) await OnMessage(client, message);
                }
            }
            catch (WebSocketException) { }
            finally
            {
                var outbox = new List<(JsonObject, List<Client>)>();
                lock (gate)
                {
                    clients.Remove(client);
                    foreach (var lobby in lobbies.Values.ToList())
                        foreach (var member in lobby.Members.Where(m => m.Client == client).ToList())
                            Leave(lobby, member, outbox);
                }
                await SendAll(outbox);
                if (client.Socket.State == WebSocketState.CloseReceived)
                    await client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
        }

        private async Task OnMessage(Client client, JsonObject message)
        {
            var outbox = new List<(JsonObject, List<Client>)>();
            lock (gate) OnMessage(client, message, outbox);
            await SendAll(outbox);
        }

        /// <summary>Handles one message under the lock, putting what to send, and to whom, in the outbox.</summary>
        private void OnMessage(Client client, JsonObject message, List<(JsonObject, List<Client>)> outbox)
        {
            var type = Store.Str(message, "type") ?? "";
            var missionId = Store.Int(message, "missionId");
            var lobbyId = message["lobbyId"] == null ? 0 : Store.Int(message, "lobbyId");
            var sender = new List<Client> { client };
            JsonObject Fail(string field, string key, string text)
            {
                var error = Error(type, client, field, key, text);
                if (type.StartsWith("RobotMission") && type != "RobotMissionLobbiesInfo")
                {
                    error["missionId"] = missionId;
                    error["lobbyId"] = lobbyId;
                }
                return error;
            }
            Lobby lobby = null;
            if (type.StartsWith("RobotMission") && type != "RobotMissionLobbiesInfo" && !(type == "RobotMissionJoinLobby" && lobbyId == -1))
            {
                lobbies.TryGetValue(lobbyId, out lobby);
                if (lobby == null || lobby.MissionId != missionId)
                {
                    outbox.Add((Fail("lobbyId", "notFound", "No lobby " + lobbyId + " for mission " + missionId), sender));
                    return;
                }
            }
            JsonObject answer;
            switch (type)
            {
                case "LearningActivityChatMessage":
                    answer = Message(type, client);
                    answer["text"] = Store.Str(message, "text");
                    outbox.Add((answer, clients.Where(c => c.CourseId == client.CourseId).ToList()));
                    return;

                case "RobotMissionLobbiesInfo":
                    if (MaxPlayers(missionId) == 0)
                    {
                        outbox.Add((Fail("missionId", "notFound", "No multiplayer mission " + missionId), sender));
                        return;
                    }
                    answer = Message(type, client);
                    answer["missionId"] = missionId;
                    var list = new JsonObject();
                    foreach (var l in lobbies.Values.Where(l => l.MissionId == missionId))
                        list[l.Id.ToString()] = new JsonObject
                        {
                            ["id"] = l.Id,
                            ["numPlayers"] = l.Members.Count(m => m.Role == "Player"),
                            ["numSpectators"] = l.Members.Count(m => m.Role != "Player"),
                            ["maxPlayers"] = l.MaxPlayers
                        };
                    answer["lobbies"] = list;
                    outbox.Add((answer, sender));
                    return;

                case "RobotMissionJoinLobby":
                    var role = Store.Str(message, "role");
                    if (role != "Player" && role != "Spectator")
                    {
                        outbox.Add((Fail("role", "invalid", "Role must be Player or Spectator"), sender));
                        return;
                    }
                    var max = lobby == null ? MaxPlayers(missionId) : lobby.MaxPlayers;
                    if (max == 0)
                    {
                        outbox.Add((Fail("missionId", "notFound", "No multiplayer mission " + missionId), sender));
                        return;
                    }
                    if (lobby != null && lobby.Members.Any(m => m.Client == client))
                    {
                        outbox.Add((Fail("lobbyId", "alreadyJoined", "Already in lobby " + lobby.Id), sender));
                        return;
                    }
                    var robotIndex = -1;
                    if (role == "Player")
                    {
                        robotIndex = Enumerable.Range(0, max).FirstOrDefault(i => lobby == null || lobby.Members.All(m => m.RobotIndex != i), -1);
                        if (robotIndex == -1)
                        {
                            outbox.Add((Fail("lobbyId", "full", "Lobby " + lobby.Id + " is full"), sender));
                            return;
                        }
                    }
                    if (lobby == null)
                    {
                        lobby = new Lobby { Id = nextLobbyId++, MissionId = missionId, MaxPlayers = max };
                        lobbies[lobby.Id] = lobby;
                    }
                    lobby.Members.Add(new Member { Client = client, Role = role, RobotIndex = robotIndex });
                    answer = LobbyMessage(type, client, lobby);
                    answer["role"] = role;
                    answer["robotIndex"] = robotIndex;
                    outbox.Add((answer, Clients(lobby)));
                    return;

                case "RobotMissionLeaveLobby":
                    var member = lobby.Members.FirstOrDefault(m => m.Client == client);
                    if (member == null)
                        outbox.Add((Fail("lobbyId", "notJoined", "Not in lobby " + lobby.Id), sender));
                    else
                        Leave(lobby, member, outbox);
                    return;

                case "RobotMissionLobbyChatMessage":
                    answer = LobbyMessage(type, client, lobby);
                    answer["text"] = Store.Str(message, "text");
                    outbox.Add((answer, Clients(lobby)));
                    return;

                case "RobotMissionCodeUpdate":
                    if (!lobby.Members.Any(m => m.Client == client))
                    {
                        outbox.Add((Fail("lobbyId", "notJoined", "Not in lobby " + lobby.Id), sender));
                        return;
                    }
                    answer = LobbyMessage(type, client, lobby);
                    var index = Store.Int(message, "robotIndex");
                    answer["robotIndex"] = index;
                    answer["codeLines"] = Store.Str(message, "codeLines");
                    lobby.Code[index] = Store.Str(message, "codeLines");
                    outbox.Add((answer, Clients(lobby)));
                    StartIfReady(lobby, outbox);
                    return;

                default:
                    outbox.Add((Fail("type", "unknown", "Unknown message type " + type), sender));
                    return;
            }
        }

        /// <summary>Once every player of the lobby has sent code, the start goes to all of the lobby.</summary>
        private void StartIfReady(Lobby lobby, List<(JsonObject, List<Client>)> outbox)
        {
            var players = lobby.Members.Where(m => m.Role == "Player").ToList();
            if (players.Count == 0 || !players.All(p => lobby.Code.ContainsKey(p.RobotIndex))) return;
            lobby.Code.Clear();
            var start = LobbyMessage("RobotMissionStartExecution", null, lobby);
            start["secondsUntilExecution"] = SecondsUntilExecution;
            outbox.Add((start, Clients(lobby)));
        }

        /// <summary>The leave goes to everyone who was in the lobby, the leaver included; an empty lobby is dropped.</summary>
        private void Leave(Lobby lobby, Member member, List<(JsonObject, List<Client>)> outbox)
        {
            var to = Clients(lobby);
            lobby.Members.Remove(member);
            lobby.Code.Remove(member.RobotIndex);
            if (lobby.Members.Count == 0) lobbies.Remove(lobby.Id);
            var answer = LobbyMessage("RobotMissionLeaveLobby", member.Client, lobby);
            answer["role"] = member.Role;
            answer["robotIndex"] = member.RobotIndex;
            outbox.Add((answer, to));
            StartIfReady(lobby, outbox);
        }

        private static List<Client> Clients(Lobby lobby)
        {
            return lobby.Members.Select(m => m.Client).ToList();
        }

        /// <summary>The players of the mission's custom map (0 when it is no multiplayer mission).</summary>
        private int MaxPlayers(int missionId)
        {
            var task = store.PracticeTask(missionId.ToString());
            var map = Store.Str(task, "CustomMapJSON");
            if (map == null) return 0;
            try
            {
                var details = JsonNode.Parse(map);
                return details?["isMultiplayer"]?.GetValue<bool>() == true ? details["multiplayerPlayers"]?.AsArray().Count ?? 0 : 0;
            }
            catch (Exception) { return 0; }
        }

        private static JsonObject Message(string type, Client from, JsonObject errors = null)
        {
            return new JsonObject
            {
                ["type"] = type,
                ["timestamp"] = DateTime.UtcNow,
                ["userName"] = from?.UserName ?? "",
                ["errors"] = errors ?? new JsonObject()
            };
        }

        private static JsonObject LobbyMessage(string type, Client from, Lobby lobby)
        {
            var message = Message(type, from);
            message["missionId"] = lobby.MissionId;
            message["lobbyId"] = lobby.Id;
            return message;
        }

        private static JsonObject Error(string type, Client from, string field, string key, string text)
        {
            return Message(type, from, new JsonObject { [field] = new JsonObject { [key] = text } });
        }

        private static async Task SendAll(List<(JsonObject Message, List<Client> To)> outbox)
        {
            foreach (var (message, to) in outbox)
            {
                var bytes = Encoding.UTF8.GetBytes(message.ToJsonString(Store.JsonOptions));
                foreach (var client in to) await Send(client, bytes);
            }
        }

        private static async Task Send(Client client, byte[] bytes)
        {
            await client.SendLock.WaitAsync();
            try
            {
                if (client.Socket.State == WebSocketState.Open)
                    await client.Socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (WebSocketException) { }
            finally { client.SendLock.Release(); }
        }

        private static async Task<string> Receive(WebSocket socket)
        {
            var buffer = new byte[8192];
            using var text = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close) return null;
                text.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage);
            return Encoding.UTF8.GetString(text.ToArray());
        }
    }
}
