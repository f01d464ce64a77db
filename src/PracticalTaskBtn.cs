/*
 * Shows one practical task of the current skill. A single-player task loads the practice map
 * directly on click. A multiplayer task instead toggles a lobby list, subscribes to web-socket
 * lobby-info messages and asks the server for this task's lobbies, asking again two seconds after
 * each answer while polling is on. Each answer replaces the listed lobbies with fresh copies of
 * the LobbyBtn template.
 */
using System.Collections.Generic;
using Assets.WebServices;
using Assets.WebServices.Models;
using Assets.WebServices.Models.WebSocket;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Assets.WebServices.LearningActivityWebSocketServiceHandler;
using static Assets.WebServices.Models.WebSocket.LearningActivityWebSocketMessageType;

public class PracticalTaskBtn : MonoBehaviour
{
    [HideInInspector]
    public int practicalTaskIndex;

    public Text text;

    /// <summary>
    /// Flipped on each multiplayer click; while true, each lobby answer schedules another request.
    /// </summary>
    private bool updateLobbies = false;
    /// <summary>
    /// Set when a request is sent; cleared when an answer for this task arrives or on unsubscribe.
    /// </summary>
    private bool currentlyFetchingLobbies = false;

    [HideInInspector]
    public PracticeTask practiceTask;

    /// <summary>
    /// The handle returned by Subscribe, which is later given to Unsubscribe; it is replaced on
    /// each click that opens the list.
    /// </summary>
    private (System.Func<string, bool> validatorFunction, System.Action<string> callbackFunction) _subscriberTuple;

    public GameObject Lobbies;

    public GameObject ScrollView;
    public LobbyBtn Lobby;
    private bool _isMultiplayer = false;

    // Start is called before the first frame update
    void Start()
    {
        this.practiceTask = PlayerData.Instance.GetCurrentSkill().PracticalTasks[this.practicalTaskIndex];
        this.text.text = this.practiceTask.Title;

        if (this.practiceTask.CustomMap)
        {
            // The anonymous object only gives DeserializeAnonymousType the shape to read; just
            // isMultiplayer and the number of multiplayerPlayers entries are used.
            var anon = new { isMultiplayer = false, multiplayerPlayers = new List<object>() };
            var mapDetails =
                JsonConvert.DeserializeAnonymousType(this.practiceTask.CustomMapJSON, anon);
            this._isMultiplayer = mapDetails.isMultiplayer;

            if (this._isMultiplayer)
            {
                // The template lobby shows this count as its capacity; the copies take maxPlayers
                // from the server instead.
                this.Lobby.maxPlayers = mapDetails.multiplayerPlayers.Count;
            }
        }

        if (this.practiceTask.Unlocked)
        {
            var btn = this.gameObject.GetComponent<Button>();
            var btnColors = btn.colors;

            // Unlocked tasks get a gray look: 165/255 when normal, 128/255 when pressed or
            // highlighted.
            btnColors.normalColor = new Color(165.0f / 255, 165.0f / 255, 165.0f / 255);
            var gray = new Color(128.0f / 255, 128.0f / 255, 128.0f / 255);
            btnColors.pressedColor = gray;
            btnColors.highlightedColor = gray;
            
            btn.colors = btnColors;
        }
    }

    // starts the practical task for the player
    public void Click()
    {
        // Drops the subscription from an earlier click and clears the fetching flag, so the
        // request below is not skipped.
        this.UnsubscribeFromWebSocketServiceHandler();
        QuestionnaireManager.Instance.playingTheoreticalTask = false;

        if (GameController.storage.isPracticalTutorialShown)
        {
            if (this._isMultiplayer)
            {
                updateLobbies = !updateLobbies;
                ScrollView.SetActive(!ScrollView.activeSelf);
                
                // Closing the list stops here and leaves the button unsubscribed.
                if (!ScrollView.activeSelf)
                    return;
                                      
                _subscriberTuple =
                    Instance.WsService.Subscribe(ValidatorFunction, UpdateLobbies);

                FetchLobbies();
            }
            else
            {
                FadeScript.Instance.LevelLoader(Screens.PracticeMap);
                SkillsManager.practicalTaskIndex = this.practicalTaskIndex;
                PlayerData.Instance.LogOption("Task - " + this.practiceTask.PracticeTaskId);
            }
        }
        else
        {
            // Until the practical tutorial has been shown, every task opens the tutorial level
            // instead.
            FadeScript.Instance.LevelLoader(Screens.TutorialLevel);
        }
    }

    private bool ValidatorFunction(string msgString)
    {
        var msg = JsonConvert.DeserializeObject<LearningActivityWebSocketMessage>(msgString);
        // Lets only lobby-info messages reach UpdateLobbies, which then filters them by mission.
        return msg.type == RobotMissionLobbiesInfo;
    }

    private void FetchLobbies()
    {
        if (currentlyFetchingLobbies)
        {
            return;
        }

        var msg = new RobotMissionLobbiesInfoMessage();
        msg.missionId = int.Parse(practiceTask.PracticeTaskId);
        Instance.WsService.SendMessage(msg);
        currentlyFetchingLobbies = true;
    }

    private void UpdateLobbies(string msgString)
    {
        var data = JsonConvert.DeserializeObject<RobotMissionLobbiesInfoMessage>(msgString);
        // Lobby info for another task's mission is ignored and leaves the fetching flag set.
        if (data.missionId != int.Parse(practiceTask.PracticeTaskId))
        {
            return;
        }

        //Destroy existing Lobbies
        foreach (Transform child in Lobbies.transform)
        {
            // The template stays so it can be cloned again; every earlier clone is removed.
            if (child.gameObject != Lobby.gameObject)
                Destroy(child.gameObject);
        }

        //Add Lobbies to list
        foreach (var serverLobby in data.lobbies.Values)
        {
            var newLobby = Instantiate(Lobby, Lobbies.transform);
            newLobby.lobbyId = serverLobby.id;
            newLobby.numSpectators = serverLobby.numSpectators;
            newLobby.numPlayers = serverLobby.numPlayers;
            newLobby.maxPlayers = serverLobby.maxPlayers;
            // This back-reference lets the lobby's join buttons read this task's index and ID.
            newLobby.practicalTaskBtn = this;


            newLobby.gameObject.SetActive(true);
        }

        currentlyFetchingLobbies = false;
        if (updateLobbies)
        {
            // Invoke calls FetchLobbies again after two seconds, which is how polling repeats.
            Invoke(nameof(FetchLobbies), 2f);
        }
    }

    private void UnsubscribeFromWebSocketServiceHandler()
    {
        Instance.WsService.Unsubscribe(this._subscriberTuple);
        currentlyFetchingLobbies = false;
    }

    private void OnDestroy()
    {
        this.UnsubscribeFromWebSocketServiceHandler();
    }
}
