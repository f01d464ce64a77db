using System;
using System.Collections;
using System.Collections.Generic;
using Assets.WebServices;
using Assets.WebServices.Models;
using Assets.WebServices.Models.WebSocket;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Drives the practice board: lays out the 15 by 15 grid from the practice task, counts attempts
/// and decides on pass, output mismatch or failure when the robot stops.
/// </summary>
public class PlaygroundManager : MonoBehaviour
{
    /// <summary>
    /// Role and lobby chosen in the lobby list before the multiplayer board loads.
    /// </summary>
    public static string UserRole = RobotMissionClientType.Player;
    public static int LobbyId = -1;

    public static PlaygroundManager Instance;

    public int attempts;
    public int coinsCollected;
    /// <summary>
    /// The disk with its FinishPoint is moved in the scene; the others are copied from these.
    /// </summary>
    public GameObject disk,
        box,
        coin,
        hiddenField,
        portal,
        door,
        doorTrigger;
    public List<GameObject> disabledCoins = new List<GameObject>();
    /// <summary>
    /// A multiplayer board copies these onto its player cells and disk cells.
    /// </summary>
    public MultiplayerRobot multiplayerRobot;
    public MultiplayerDisk multiplayerDisk;
    public FieldType.FieldTypes[,] fieldType;

    private int performedAttempts;
    private bool finishReached;
    private bool diskPlaced;
    private string ownCode;
    private readonly List<DoorTrigger> doorTriggers = new List<DoorTrigger>();
    private readonly List<MultiplayerRobot> robots = new List<MultiplayerRobot>();
    private readonly List<MultiplayerDisk> multiplayerDisks = new List<MultiplayerDisk>();
    // The joined mission (0 until then), this player's robot (-1 for a spectator) and the
    // subscription to the lobby's messages.
    private int missionId;
    private int ownRobotIndex = -1;
    private (Func<string, bool>, Action<string>) lobbySubscription;

    /// <summary>
    /// The custom map format: one start cell per robot, and fields on the grid, where target is
    /// the index in fields of the linked door (for a DoorTrigger) or portal.
    /// </summary>
    private class CustomMapData
    {
        public bool isMultiplayer;
        public List<CellData> multiplayerPlayers = new List<CellData>();
        public List<FieldData> fields = new List<FieldData>();
    }

    private class CellData
    {
        public int x;
        public int y;
    }

    private class FieldData : CellData
    {
        public string type;
        public int target = -1;
    }

    /// <summary>
    /// Instance and the grid are set in Awake so other scripts can reach them from their own Start.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        fieldType = new FieldType.FieldTypes[15, 15];
    }

    private void Start()
    {
        // Exposes the robot to the Python scope as "robot".
        PythonBase.Instance.Scope.SetVariable("robot", Robot.Instance);
        StartCoroutine(LayOut());
    }

    /// <summary>
    /// Grid index to world position: index i is at 2 * i - 14 on x, and row j at 14 - 2 * j on z,
    /// so [7, 7] is the origin and rows grow downward.
    /// </summary>
    public static Vector3 CellPosition(int x, int y, float height)
    {
        return new Vector3(2 * x - 14, height, 14 - 2 * y);
    }

    public static int CellX(Vector3 position)
    {
        return Mathf.RoundToInt((position.x + 14) / 2);
    }

    public static int CellY(Vector3 position)
    {
        return Mathf.RoundToInt((14 - position.z) / 2);
    }

    IEnumerator LayOut()
    {
        // The short delay lets PracticeManager pick its task in Start; an adaptive task comes
        // later from the server.
        yield return new WaitForSeconds(0.1f);
        while (PracticeManager.isAdaptive && CurrentTask() == null)
        {
            yield return null;
        }
        PracticeTask task = CurrentTask();
        if (task == null)
        {
            TutorialBoard();
        }
        else if (task.CustomMap && !string.IsNullOrEmpty(task.CustomMapJSON))
        {
            CustomBoard(JsonConvert.DeserializeObject<CustomMapData>(task.CustomMapJSON));
        }
        else
        {
            RandomBoard(task);
        }
    }

    /// <summary>
    /// PracticeManager's task, or null where it has none: the test screen leaves its task empty.
    /// </summary>
    private PracticeTask CurrentTask()
    {
        if (PracticeManager.Instance == null || PracticeManager.Instance.practiceTask == null || string.IsNullOrEmpty(PracticeManager.Instance.practiceTask.PracticeTaskId))
        {
            return null;
        }
        return PracticeManager.Instance.practiceTask;
    }

    /// <summary>
    /// The tutorial's board, for the test screen that has no task: start [7, 13], disk [7, 7],
    /// a box at [7, 10].
    /// </summary>
    private void TutorialBoard()
    {
        PlaceRobot(7, 13);
        PlaceDisk(7, 7);
        Place(box, FieldType.FieldTypes.Box, 7, 10);
    }

    /// <summary>
    /// Start [7, 13], the disk on a random column of a row chosen by difficulty, then the task's
    /// boxes, coins and hidden fields on random free cells; a box never cuts the start off the
    /// disk.
    /// </summary>
    private void RandomBoard(PracticeTask task)
    {
        PlaceRobot(7, 13);
        int diskX, diskY;
        do
        {
            diskX = UnityEngine.Random.Range(0, 15);
            diskY = AdjustY(task.Difficulty);
        } while (fieldType[diskX, diskY] != FieldType.FieldTypes.EmptyField);
        PlaceDisk(diskX, diskY);

        Fields fields = task.Fields ?? new Fields();
        for (int i = 0; i < fields.NumberOfBoxes; i++)
        {
            for (int tries = 0; tries < 100; tries++)
            {
                int x, y;
                if (!RandomFreeCell(out x, out y))
                {
                    break;
                }
                fieldType[x, y] = FieldType.FieldTypes.Box;
                if (Reachable(7, 13, diskX, diskY))
                {
                    Place(box, FieldType.FieldTypes.Box, x, y);
                    break;
                }
                fieldType[x, y] = FieldType.FieldTypes.EmptyField;
            }
        }
        PlaceRandom(coin, FieldType.FieldTypes.Coin, fields.NumberOfCoins);
        PlaceRandom(hiddenField, FieldType.FieldTypes.HiddenField, fields.NumberOfHidden);
    }

    /// <summary>
    /// A custom map: the robot on the first start cell, each field on its cell, then doors linked
    /// to their triggers and portals to their partners. A multiplayer map has a multiplayer robot
    /// on each start cell and multiplayer disks, and joins the lobby.
    /// </summary>
    private void CustomBoard(CustomMapData map)
    {
        if (map.isMultiplayer)
        {
            Robot.Instance.gameObject.SetActive(false);
            foreach (CellData cell in map.multiplayerPlayers)
            {
                MultiplayerRobot robot = Place(multiplayerRobot.gameObject, FieldType.FieldTypes.Player, cell.x, cell.y).GetComponent<MultiplayerRobot>();
                robot.SetStartCell(cell.x, cell.y);
                robots.Add(robot);
            }
        }
        else if (map.multiplayerPlayers != null && map.multiplayerPlayers.Count > 0)
        {
            PlaceRobot(map.multiplayerPlayers[0].x, map.multiplayerPlayers[0].y);
        }
        else
        {
            PlaceRobot(7, 13);
        }
        GameObject[] placed = new GameObject[map.fields.Count];
        for (int i = 0; i < map.fields.Count; i++)
        {
            FieldData field = map.fields[i];
            FieldType.FieldTypes type = (FieldType.FieldTypes)Enum.Parse(typeof(FieldType.FieldTypes), field.type);
            switch (type)
            {
                case FieldType.FieldTypes.Disk when map.isMultiplayer:
                    placed[i] = Place(multiplayerDisk.gameObject, type, field.x, field.y);
                    multiplayerDisks.Add(placed[i].GetComponent<MultiplayerDisk>());
                    break;
                case FieldType.FieldTypes.Disk:
                    placed[i] = PlaceDisk(field.x, field.y);
                    break;
                case FieldType.FieldTypes.Box:
                    placed[i] = Place(box, type, field.x, field.y);
                    break;
                case FieldType.FieldTypes.Coin:
                    placed[i] = Place(coin, type, field.x, field.y);
                    break;
                case FieldType.FieldTypes.HiddenField:
                    placed[i] = Place(hiddenField, type, field.x, field.y);
                    break;
                case FieldType.FieldTypes.Portal:
                    placed[i] = Place(portal, type, field.x, field.y);
                    break;
                case FieldType.FieldTypes.Door:
                    placed[i] = Place(door, type, field.x, field.y);
                    break;
                case FieldType.FieldTypes.DoorTrigger:
                    placed[i] = Place(doorTrigger, type, field.x, field.y);
                    doorTriggers.Add(placed[i].GetComponent<DoorTrigger>());
                    break;
                default:
                    fieldType[field.x, field.y] = type;
                    break;
            }
        }
        for (int i = 0; i < map.fields.Count; i++)
        {
            int target = map.fields[i].target;
            if (placed[i] == null || target < 0 || target >= placed.Length || placed[target] == null)
            {
                continue;
            }
            DoorTrigger trigger = placed[i].GetComponent<DoorTrigger>();
            if (trigger != null)
            {
                trigger.door = placed[target].GetComponent<Door>();
            }
            Portal portalScript = placed[i].GetComponent<Portal>();
            if (portalScript != null)
            {
                portalScript.otherPortal = placed[target].GetComponent<Portal>();
            }
        }
        if (map.isMultiplayer)
        {
            JoinLobby();
        }
    }

    /// <summary>
    /// Joins the lobby chosen in the lobby list (-1 opens a new one) in the chosen role; a
    /// spectator only watches, with the menu hidden.
    /// </summary>
    private void JoinLobby()
    {
        missionId = int.Parse(CurrentTask().PracticeTaskId);
        LearningActivityWebSocketService service = LearningActivityWebSocketServiceHandler.Instance.WsService;
        lobbySubscription = service.Subscribe(IsLobbyMessage, OnLobbyMessage);
        service.SendRobotMissionJoinLobbyMessage(missionId, LobbyId, UserRole);
        if (UserRole == RobotMissionClientType.Spectator)
        {
            MainContent.Instance.ToggleMenu();
        }
    }

    private bool IsLobbyMessage(string text)
    {
        string type = JsonConvert.DeserializeObject<LearningActivityWebSocketMessage>(text).type;
        return type == LearningActivityWebSocketMessageType.RobotMissionJoinLobby || type == LearningActivityWebSocketMessageType.RobotMissionCodeUpdate || type == LearningActivityWebSocketMessageType.RobotMissionStartExecution;
    }

    /// <summary>
    /// A join gives the player its robot (and this player the lobby's id), a code update sets that
    /// robot's code, and the start runs all robots after its delay. Refusals are shown by the chat.
    /// </summary>
    private void OnLobbyMessage(string text)
    {
        var message = JsonConvert.DeserializeObject<RobotMissionCodeUpdateMessage>(text);
        if (message.errors.Count > 0)
        {
            return;
        }
        switch (message.type)
        {
            case LearningActivityWebSocketMessageType.RobotMissionJoinLobby:
                if (message.userName == GameController.storage.student.Name)
                {
                    LobbyId = message.lobbyId;
                    ownRobotIndex = message.robotIndex;
                }
                if (message.robotIndex >= 0)
                {
                    robots[message.robotIndex].PlayerName = message.userName;
                }
                break;
            case LearningActivityWebSocketMessageType.RobotMissionCodeUpdate:
                robots[message.robotIndex].PlayerName = message.userName;
                robots[message.robotIndex].CodeLines = message.codeLines;
                break;
            default:
                StartCoroutine(RunRobots((float)JsonConvert.DeserializeObject<RobotMissionStartExecutionMessage>(text).secondsUntilExecution));
                break;
        }
    }

    /// <summary>
    /// Builds each robot's path from its own code, with "robot" bound to it, then starts them all
    /// in the same frame as one attempt.
    /// </summary>
    private IEnumerator RunRobots(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Attempt();
        List<MultiplayerRobot> running = robots.FindAll(robot => robot.CodeLines != null);
        foreach (MultiplayerRobot robot in running)
        {
            robot.ResetPath();
            PythonBase.Instance.Scope.SetVariable("robot", robot);
            PythonBase.Instance.Run(robot.CodeLines);
        }
        PythonBase.Instance.Scope.SetVariable("robot", Robot.Instance);
        foreach (MultiplayerRobot robot in running)
        {
            robot.Walk();
        }
    }

    /// <summary>
    /// Leaving the board leaves the lobby.
    /// </summary>
    private void OnDestroy()
    {
        if (missionId != 0)
        {
            LearningActivityWebSocketServiceHandler.Instance.WsService.Unsubscribe(lobbySubscription);
            LearningActivityWebSocketServiceHandler.Instance.WsService.SendRobotMissionLeaveLobbyMessage(missionId, LobbyId, UserRole);
        }
    }

    private void PlaceRobot(int x, int y)
    {
        fieldType[x, y] = FieldType.FieldTypes.Player;
        Robot.Instance.SetStartCell(x, y);
    }

    /// <summary>
    /// Moves the scene's disk to the cell; a further disk is a copy of it.
    /// </summary>
    private GameObject PlaceDisk(int x, int y)
    {
        if (diskPlaced)
        {
            return Place(disk, FieldType.FieldTypes.Disk, x, y);
        }
        diskPlaced = true;
        fieldType[x, y] = FieldType.FieldTypes.Disk;
        disk.transform.position = CellPosition(x, y, disk.transform.position.y);
        disk.SetActive(true);
        return disk;
    }

    /// <summary>
    /// Marks the cell and puts a copy of the prefab on it, at the prefab's own height.
    /// </summary>
    private GameObject Place(GameObject prefab, FieldType.FieldTypes type, int x, int y)
    {
        fieldType[x, y] = type;
        GameObject clone = Instantiate(prefab);
        clone.transform.position = CellPosition(x, y, prefab.transform.position.y);
        clone.SetActive(true);
        return clone;
    }

    private void PlaceRandom(GameObject prefab, FieldType.FieldTypes type, int count)
    {
        for (int i = 0; i < count; i++)
        {
            int x, y;
            if (!RandomFreeCell(out x, out y))
            {
                return;
            }
            Place(prefab, type, x, y);
        }
    }

    private bool RandomFreeCell(out int x, out int y)
    {
        List<int> free = new List<int>();
        for (int i = 0; i < 15 * 15; i++)
        {
            if (fieldType[i % 15, i / 15] == FieldType.FieldTypes.EmptyField)
            {
                free.Add(i);
            }
        }
        x = y = -1;
        if (free.Count == 0)
        {
            return false;
        }
        int cell = free[UnityEngine.Random.Range(0, free.Count)];
        x = cell % 15;
        y = cell / 15;
        return true;
    }

    /// <summary>
    /// Whether the robot can walk from one cell to another around the boxes.
    /// </summary>
    private bool Reachable(int fromX, int fromY, int toX, int toY)
    {
        bool[,] seen = new bool[15, 15];
        Queue<int> queue = new Queue<int>();
        seen[fromX, fromY] = true;
        queue.Enqueue(fromY * 15 + fromX);
        while (queue.Count > 0)
        {
            int cell = queue.Dequeue();
            int x = cell % 15, y = cell / 15;
            if (x == toX && y == toY)
            {
                return true;
            }
            int[] nextX = { x + 1, x - 1, x, x };
            int[] nextY = { y, y, y + 1, y - 1 };
            for (int i = 0; i < 4; i++)
            {
                if (nextX[i] < 0 || nextY[i] < 0 || nextX[i] >= 15 || nextY[i] >= 15 || seen[nextX[i], nextY[i]] || fieldType[nextX[i], nextY[i]] == FieldType.FieldTypes.Box)
                {
                    continue;
                }
                seen[nextX[i], nextY[i]] = true;
                queue.Enqueue(nextY[i] * 15 + nextX[i]);
            }
        }
        return false;
    }

    /// <summary>
    /// Picks a row from the task difficulty: below 50 gives 10 to 13, 50 to 79 gives 5 to 9, 80 and
    /// up gives 0 to 4.
    /// </summary>
    private int AdjustY(int difficulty)
    {
        if (difficulty < 50)
        {
            return UnityEngine.Random.Range(10, 14);
        }
        if (difficulty < 80)
        {
            return UnityEngine.Random.Range(5, 10);
        }
        return UnityEngine.Random.Range(0, 5);
    }

    /// <summary>
    /// Called when the robot stops: on the disk it passes unless the task has a Solution the
    /// output does not match; otherwise it fails once the attempts are used up.
    /// </summary>
    public void CheckStatus()
    {
        // A multiplayer board judges once every robot has stopped, and a spectator sends no result.
        if (isMultiplayer() && Robot.AnyWalking)
        {
            return;
        }
        PracticeTask task = isMultiplayer() && UserRole == RobotMissionClientType.Spectator ? null : CurrentTask();
        if (finishReached)
        {
            if (task != null && !string.IsNullOrEmpty(task.Solution) && !CompareStrings(task.Solution, PracticeManager.Instance.outputText.text))
            {
                GameController.Instance.InstantiatePopUp("OutputMismatch");
                return;
            }
            // The test screen has no task, so there is nothing to send.
            if (task != null)
            {
                PracticeManager.Instance.PrepareResponse(1, performedAttempts);
            }
            GameController.Instance.InstantiatePopUp("Passed");
            return;
        }
        if (attempts <= 0)
        {
            GameController.Instance.InstantiatePopUp("Failed");
            if (task != null)
            {
                PracticeManager.Instance.PrepareResponse(0, performedAttempts);
            }
        }
    }

    /// <summary>
    /// Ignores line breaks, spaces and letter case, so "Hello World" matches "helloworld".
    /// </summary>
    bool CompareStrings(string solutionText, string outputText)
    {
        solutionText = solutionText.Replace(Environment.NewLine, "").Replace(" ", "");
        outputText = outputText.Replace(Environment.NewLine, "").Replace(" ", "");

        return solutionText.ToLower() == outputText.ToLower();
    }

    public void FinishReached(bool status)
    {
        finishReached = status;
    }

    /// <summary>
    /// Called once per run: restores the board (coins back, doors closed), counts the attempt and
    /// shows the attempts left.
    /// </summary>
    public void Attempt()
    {
        coinsCollected = 0;
        ReactiveCoins();
        finishReached = false;
        foreach (DoorTrigger trigger in doorTriggers)
        {
            trigger.Deactivate();
        }

        foreach (MultiplayerDisk multiplayerDisk in multiplayerDisks)
        {
            multiplayerDisk.collected = false;
            multiplayerDisk.gameObject.SetActive(true);
        }

        performedAttempts += 1;
        // Attempts stay at zero instead of going negative, while performedAttempts keeps counting
        // every run.
        if (attempts > 0)
        {
            attempts -= 1;
        }
        PracticeManager.Instance.attemptsText.text = attempts.ToString();
    }

    public void InactiveCoin(GameObject coin)
    {
        disabledCoins.Add(coin);
        coin.SetActive(false);
    }

    public void ReactiveCoins()
    {
        foreach (GameObject c in disabledCoins)
        {
            c.SetActive(true);
        }
        disabledCoins.Clear();
    }

    /// <summary>
    /// Whether the task has a multiplayer custom map.
    /// </summary>
    public bool isMultiplayer()
    {
        PracticeTask task = CurrentTask();
        if (task == null || !task.CustomMap || string.IsNullOrEmpty(task.CustomMapJSON))
        {
            return false;
        }
        return JsonConvert.DeserializeObject<CustomMapData>(task.CustomMapJSON).isMultiplayer;
    }

    /// <summary>
    /// Keeps the code that compiled, as this player's robot's code for the lobby.
    /// </summary>
    public void SetOwnCodeForMultiplayer(string code)
    {
        ownCode = code;
    }

    /// <summary>
    /// Sends this player's code for its robot to the lobby; the server starts the robots once all
    /// players have sent theirs.
    /// </summary>
    public void SendMyCodeUpdate()
    {
        LearningActivityWebSocketServiceHandler.Instance.WsService.SendRobotMissionCodeUpdateMessage(missionId, LobbyId, ownRobotIndex, ownCode);
    }

    /// <summary>
    /// A multiplayer robot picked a disk up: it leaves the board, and the finish counts as reached
    /// once all disks are collected.
    /// </summary>
    public void MultiplayerDiskCollected(MultiplayerDisk multiplayerDisk)
    {
        multiplayerDisk.collected = true;
        multiplayerDisk.gameObject.SetActive(false);
        FinishReached(multiplayerDisks.TrueForAll(disk => disk.collected));
    }
}
