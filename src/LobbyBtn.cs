/*
 * Shows one multiplayer lobby with its player and spectator counts. A join button loads the
 * practice map with the chosen task, role and lobby. PracticalTaskBtn fills in the counts and the
 * owning task button before activating the copy, so Start sees them.
 */
using Assets.WebServices;
using Assets.WebServices.Models;
using Assets.WebServices.Models.WebSocket;
using UnityEngine;
using UnityEngine.UI;
using static Assets.WebServices.Models.WebSocket.RobotMissionClientType;

public class LobbyBtn : MonoBehaviour
{
    /// <summary>
    /// -1 marks the template entry, which is titled "New Lobby" and passes -1 as the lobby to join.
    /// </summary>
    [HideInInspector]
    public int lobbyId = -1;

    [HideInInspector]
    public int maxPlayers;
    [HideInInspector]
    public int numPlayers;

    [HideInInspector]
    public int numSpectators;

    public Text playerNumbers;

    public Text spectatorNumbers;

    public Text lobbyTitle;

    public Button playerButton;
    public Button spectatorButton;

    public PracticalTaskBtn practicalTaskBtn;

    // Start is called before the first frame update
    void Start()
    {
        lobbyTitle.text = lobbyId == -1 ? "New Lobby" : $"Lobby {lobbyId}";

        playerNumbers.text = $"{numPlayers}/{maxPlayers}";
        spectatorNumbers.text = $"{numSpectators}";

        // The player button is disabled once the lobby is full, e.g. at 4/4, while spectators can
        // always join.
        playerButton.interactable = numPlayers < maxPlayers;
        spectatorButton.interactable = true;
    }

    // Update is called once per frame
    void Update()
    {
    }


    public void JoinAsPlayer()
    {
        JoinAs(RobotMissionClientType.Player);
    }

    public void JoinAsSpectator()
    {
        JoinAs(Spectator);
    }

    private void JoinAs(string role)
    {
        FadeScript.Instance.LevelLoader(Screens.PracticeMap);
        SkillsManager.practicalTaskIndex = practicalTaskBtn.practicalTaskIndex;
        PlayerData.Instance.LogOption("Task - " + practicalTaskBtn.practiceTask.PracticeTaskId);
        PlaygroundManager.UserRole = role;
        PlaygroundManager.LobbyId = lobbyId;
    }
}
