/*
 * Runs a chat window that persists across scene loads and shows course chat, lobby chat and lobby
 * join and leave events from the learning-activity socket. A filter passed to Subscribe admits
 * those four message types, and OnWebSocketMessage picks a handler by type. Each handler builds a
 * bracketed breadcrumb prefix, swaps in the error list when errors arrived, and hands one line to
 * AddLine. AddLine scrolls to the bottom, or counts the line on a badge while the user is scrolled
 * away. Outgoing text goes to the course or lobby chosen in the dropdown, and the window drags
 * within Screen.safeArea.
 */
using System.Collections;
using Assets.WebServices;
using Assets.WebServices.Models.WebSocket;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UIChatController : MonoBehaviour, IDragHandler
{
    public static UIChatController Instance;

    public TextMeshProUGUI MessagesContent;
    public Scrollbar Scrollbar;
    public Canvas canvas;
    public InputField TextInput;
    public GameObject Header;
    public GameObject Footer;
    public GameObject Body;
    public GameObject Background;

    public GameObject NotificationBadge;
    public Text NotificationBadgeText;


    //Chat Level display options
    public Text ToggleChatLevelText;
    public Dropdown ChatSelectDropDown;

    /// <summary>
    /// Frames since TextInput was last focused; Update uses it to accept Return just after focus is
    /// lost.
    /// </summary>
    private int focusHelper;

    private int newMessagesCounter;
    /// <summary>
    /// True while new lines should pull the view to the bottom. It becomes false once the user
    /// scrolls away or collapses the window.
    /// </summary>
    private bool shouldAutoScroll = true;
    private float priorScrollValue;
    private bool isMinimized;
    private bool displayLastLevelOfChatMessageBreadcrumbsOnly = true;

    private void Awake()
    {
        // A second controller, such as one in a scene loaded later, destroys itself so the
        // persistent first one stays the only Instance.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        Scrollbar.onValueChanged.AddListener(currentScrollValue =>
        {
            // A rising scrollbar value means the user moved away from where ApplyScrollPosition
            // puts the view, so auto-scroll stops.
            if (priorScrollValue < currentScrollValue)
            {
                shouldAutoScroll = false;
            }

            // A value of about 0 is the position new lines are scrolled to. Reaching it resumes
            // auto-scroll and clears the unread count and the badge.
            if (currentScrollValue < 0.000001)
            {
                shouldAutoScroll = true;
                newMessagesCounter = 0;
                try
                {
                    NotificationBadge.SetActive(false);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }

            priorScrollValue = currentScrollValue;
        });

        // Canvas and controller both survive scene loads, keeping the subscription and the chat
        // text.
        DontDestroyOnLoad(canvas);
        DontDestroyOnLoad(gameObject);

        // The field starts true, so this call sets it to false and the label to "Breadcrumbs:
        // Full".
        ToggleChatBreadcrumbs();
        // Deactivating here also delays Start, and with it the subscription, until ShowChat first
        // activates the object. Messages published before that are not shown.
        HideChat();
        NotificationBadge.SetActive(false);
    }

    private void Start()
    {
        MessagesContent.text = "";
        LearningActivityWebSocketServiceHandler.Instance.WsService
            .Subscribe(ValidateWebSocketMessage, OnWebSocketMessage);
    }

    private void Update()
    {
        // Counts up each frame and resets to 0 while the field is focused. Return is therefore
        // accepted while typing or on the first frame after focus is lost (count 1), but not later
        // (count 2 or more).
        focusHelper++;

        if (TextInput.isFocused)
        {
            focusHelper = 0;
        }

        if (Input.GetKeyDown(KeyCode.Return) && focusHelper <= 1)
        {
            SendChatMessage();
            // Refocuses the field so several messages can be typed in a row.
            TextInput.ActivateInputField();
        }
    }

    IEnumerator ApplyScrollPosition(float newPos, ScrollRect sr)
    {
        // Waiting for the end of the frame lets the layout take in the newly added text before the
        // position is set. A normalized vertical position of 0 is the bottom of the scroll area.
        yield return new WaitForEndOfFrame();
        sr.verticalNormalizedPosition = newPos;
        LayoutRebuilder.ForceRebuildLayoutImmediate(sr.transform as RectTransform);
    }

    public void HideChat()
    {
        gameObject.SetActive(false);
    }

    public void ShowChat()
    {
        gameObject.SetActive(true);
        // Lines added while the window was hidden could not scroll it down; this does.
        if (shouldAutoScroll)
        {
            StartCoroutine(ApplyScrollPosition(0.0f, Body.GetComponent<ScrollRect>()));
        }
    }

    public void ClearChat()
    {
        NotificationBadge.SetActive(false);
        MessagesContent.text = "";
    }

    public void ToggleChatBreadcrumbs()
    {
        displayLastLevelOfChatMessageBreadcrumbsOnly = !displayLastLevelOfChatMessageBreadcrumbsOnly;
        ToggleChatLevelText.text = "Breadcrumbs: " + (displayLastLevelOfChatMessageBreadcrumbsOnly ? "Last" : "Full");
    }

    public void CollapseChatWindow()
    {
        isMinimized = true;
        // Auto-scroll stays off after RaiseChatWindow until the scrollbar returns to the bottom.
        // Until then, lines arriving while collapsed raise the badge count.
        shouldAutoScroll = false;
        Background.SetActive(false);
        Body.SetActive(false);
        Footer.SetActive(false);
    }

    public void RaiseChatWindow()
    {
        Background.SetActive(true);
        Body.SetActive(true);
        Footer.SetActive(true);
        isMinimized = false;
    }

    public void SendChatMessage()
    {
        var text = TextInput.text;
        // Blank or whitespace-only text sends nothing and stays in the field.
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        // The target is chosen by the caption string. Captions without a case here, such as Skill
        // or Task, send nothing but still clear the field.
        switch (ChatSelectDropDown.captionText.text)
        {
            case DropDownOptions.Course: //send course msg
                LearningActivityWebSocketServiceHandler.Instance.WsService.SendLearningActivityChatMessage(text);
                break;
            case DropDownOptions.Lobby: //send lobby msg
                // The current practice task id is parsed as the mission id. int.Parse throws if it
                // is not a whole number, and then the field is not cleared.
                LearningActivityWebSocketServiceHandler.Instance.WsService.SendRobotMissionLobbyChatMessage(int.Parse(PlayerData.Instance.GetCurrentPracticeTask().PracticeTaskId), PlaygroundManager.LobbyId, text);
                break;
        }

        TextInput.text = "";
    }

    /// <summary>
    /// This is the filter given to Subscribe, and it receives the raw text of every published
    /// message. It admits only the four types OnWebSocketMessage dispatches, so that method's
    /// default branch is not reached.
    /// </summary>
    private bool ValidateWebSocketMessage(string messageText)
    {
        var deserializedObject =
            JsonConvert.DeserializeObject<LearningActivityWebSocketMessage>(messageText);
        return deserializedObject.type == "LearningActivityChatMessage" || 
               deserializedObject.type == "RobotMissionLobbyChatMessage" || 
               deserializedObject.type == "RobotMissionJoinLobby" || 
               deserializedObject.type == "RobotMissionLeaveLobby";
    }

    private void OnWebSocketMessage(string messageText)
    {
        /*
         * JsonConvert.DeserializeObject<TOBJECT> can not deserialize interfaces/abstract classes.
         * Only interfaces or abstract classes not both.
         * @https://stackoverflow.com/questions/53438848/serializing-interfaces-abstract-classes-with-their-concrete-types
         * */
        var deserializedObject =
            JsonConvert.DeserializeObject<LearningActivityWebSocketMessage>(messageText);
        // The base type is read only for its type name. Each handler parses the text again as its
        // concrete message type to reach its own fields.
        switch (deserializedObject.type)
        {
            case "LearningActivityChatMessage":
                OnLearningActivityChatMessage(messageText);
                break;
            case "RobotMissionLobbyChatMessage":
                OnRobotMissionLobbyChatMessage(messageText);
                break;
            case "RobotMissionJoinLobby":
                OnJoinLobbyMessage(messageText);
                break;
            case "RobotMissionLeaveLobby":
                OnLeaveLobbyMessage(messageText);
                break;
            default:
                Debug.LogError("Evaluated to true but not implemented here?");
                break;
        }
    }

    private void OnRobotMissionLobbyChatMessage(string messageText)
    {
        var deserializedObject = JsonConvert.DeserializeObject<RobotMissionLobbyChatMessage>(messageText);

        // Example with lobby 5: last-level breadcrumbs give "[Lobby '5']", and full ones give
        // "[[Course 'A'] [Skill 'B'] [Task 'C'] [Lobby '5']]".
        string msgPrefix = "[" + CreateLobbyChatMessagePrefix(deserializedObject) + "]";

        if (!displayLastLevelOfChatMessageBreadcrumbsOnly)
        {
            msgPrefix = "[" + "[" + CreateCourseChatMessagePrefix() + "]" + " " + "[" +
                        CreateSkillChatMessagePrefix() + "]" + " " + "[" + CreateTaskChatMessagePrefix() + "]" + " " +
                        msgPrefix + "]";
        }

        // When the server reports errors, their formatted list replaces the user name and text,
        // but the prefix is kept.
        var errorArrived = deserializedObject.errors.Count > 0;
        var msgContent = errorArrived
            ? ConstructErrorMessageFromWebSocketsMessage(deserializedObject.errors)
            : "[" + deserializedObject.userName + "]: " + deserializedObject.text;

        var logMessage = msgPrefix + " " + msgContent;
        AddLine(logMessage);
    }

    private void OnLearningActivityChatMessage(string messageText)
    {
        var deserializedObject = JsonConvert.DeserializeObject<LearningActivityChatMessage>(messageText);
        var msgPrefix = "[" + CreateCourseChatMessagePrefix() + "]";

        var errorArrived = deserializedObject.errors.Count > 0;
        var msgContent = errorArrived
            ? ConstructErrorMessageFromWebSocketsMessage(deserializedObject.errors)
            : "[" + deserializedObject.userName + "]: " + deserializedObject.text;

        var logMessage = msgPrefix + " " + msgContent;
        AddLine(logMessage);
    }

    private void OnLeaveLobbyMessage(string messageText)
    {
        var deserializedObject = JsonConvert.DeserializeObject<RobotMissionLeaveLobbyMessage>(messageText);

        var lobbyChatMsg = "[" + CreateLobbyChatMessagePrefix(deserializedObject) + "]";

        var newMsgPrefix = lobbyChatMsg;

        if (!displayLastLevelOfChatMessageBreadcrumbsOnly)
        {
            newMsgPrefix = "[" + "[" + CreateCourseChatMessagePrefix() + "]" + " " + "[" + CreateSkillChatMessagePrefix() + "]" + " " + "[" + CreateTaskChatMessagePrefix() + "]" + " " + lobbyChatMsg + "]";
        }

        var errorArrived = deserializedObject.errors.Count > 0;
        var baseMsgContent = "" + deserializedObject.userName + " left as " + deserializedObject.role;
        var msgContent = errorArrived
            ? ConstructErrorMessageFromWebSocketsMessage(deserializedObject.errors)
            : baseMsgContent;

        var logMessage = newMsgPrefix + " " + msgContent;
        AddLine(logMessage);
        // Only the local student's own leave removes the Lobby target from the dropdown; other
        // users leaving only add a line.
        if (deserializedObject.userName.Equals(GameController.storage.student.Name))
        {
            var lobbyIndex = ChatSelectDropDown.options.FindIndex(x => x.text == DropDownOptions.Lobby);
            if (lobbyIndex != -1) // if found 
            {
                ChatSelectDropDown.options.RemoveAt(lobbyIndex);
                ChatSelectDropDown.RefreshShownValue();
            }
        }
    }

    private void OnJoinLobbyMessage(string messageText)
    {
        var deserializedObject = JsonConvert.DeserializeObject<RobotMissionJoinLobbyMessage>(messageText);

        var lobbyChatMsg = "[" + CreateLobbyChatMessagePrefix(deserializedObject) + "]";

        var newMsgPrefix = lobbyChatMsg;

        if (!displayLastLevelOfChatMessageBreadcrumbsOnly)
        {
            newMsgPrefix = "[" + "[" + CreateCourseChatMessagePrefix() + "]" + " " + "[" + CreateSkillChatMessagePrefix() + "]" + " " + "[" + CreateTaskChatMessagePrefix() + "]" + " " + lobbyChatMsg + "]";
        }

        var errorArrived = deserializedObject.errors.Count > 0;
        var baseMsgContent = "" + deserializedObject.userName + " joined as " + deserializedObject.role;
        var msgContent = errorArrived
            ? ConstructErrorMessageFromWebSocketsMessage(deserializedObject.errors)
            : baseMsgContent;

        var logMessage = newMsgPrefix + " " + msgContent;
        AddLine(logMessage);

        // Adding happens on an own join while Lobby is not a target yet, so it is there only once.
        if (deserializedObject.userName.Equals(GameController.storage.student.Name) && ChatSelectDropDown.options.FindIndex(x => x.text == DropDownOptions.Lobby) == -1)
        {
            ChatSelectDropDown.options.Add(new Dropdown.OptionData(DropDownOptions.Lobby));
            ChatSelectDropDown.RefreshShownValue();
        }
    }

    private void AddLine(string message)
    {
        MessagesContent.text = MessagesContent.text + message + "\n";
        if (shouldAutoScroll)
        {
            // A hidden window runs no coroutine; ShowChat scrolls it down when it opens.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ApplyScrollPosition(0.0f, Body.GetComponent<ScrollRect>()));
            }
        }
        else
        {
            // Lines that do not scroll into view raise the unread count shown on the badge.
            newMessagesCounter++;
            NotificationBadge.SetActive(true);
            SetNotificationBadgeText();
        }
    }

    private void SetNotificationBadgeText()
    {
        NotificationBadgeText.text = newMessagesCounter.ToString();
    }
 
    private string CreateCourseChatMessagePrefix()
    {
        var completeCourseObject = PlayerData.Instance.GetCurrentCourse();
        var courseName = completeCourseObject.Title;
        return $"Course '{courseName}'";
    }

    private string CreateSkillChatMessagePrefix()
    {
        var completeSkillObject = PlayerData.Instance.GetCurrentSkill();
        var skillName = completeSkillObject.Title;
        return $"Skill '{skillName}'";
    }

    private string CreateTaskChatMessagePrefix()
    {
        // If the practice task lookup throws, the current theory task's title is used instead.
        var taskName = "";
        try
        {
            var completePracticeTaskObject = PlayerData.Instance.GetCurrentPracticeTask();
            taskName = completePracticeTaskObject.Title;
        }
        catch (System.Exception)
        {
            var completeTheoryTaskObject = PlayerData.Instance.GetCurrentTheoryTask();
            taskName = completeTheoryTaskObject.Title;
        }

        return $"Task '{taskName}'";
    }

    private string CreateLobbyChatMessagePrefix(RobotMissionBaseMessage robotMissionBaseMessage)
    {
        // Only the lobby id is shown, so the lobby label is its number.
        var lobbyName = robotMissionBaseMessage.lobbyId.ToString();
        return $"Lobby '{lobbyName}'";
    }

    /// <summary>
    /// Example: errors {"a": {"b": "c"}} give "Received the following errors:", then "  a" and "
    /// b: c" on lines of their own. Each outer key is indented 2 spaces and its entries 4, and the
    /// indent returns to 2 for the next key.
    /// </summary>
    private string ConstructErrorMessageFromWebSocketsMessage(
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>
            messageErrors)
    {
        var result = "Received the following errors:\n";
        var leftIndentation = 2;
        foreach (var messageKeysKey in messageErrors.Keys)
        {
            result += new string(' ', leftIndentation) + messageKeysKey + "\n";
            leftIndentation += 2;
            var messageErrorsEntry = messageErrors[messageKeysKey];
            foreach (var messageErrorsEntryKey in messageErrorsEntry.Keys)
            {
                result += new string(' ', leftIndentation) + messageErrorsEntryKey + ": " +
                          messageErrorsEntry[messageErrorsEntryKey] + "\n";
            }

            leftIndentation -= 2;
        }

        return result;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The header's corners are its rect min and max, scaled by lossyScale and added to its
        // world position. They are compared with Screen.safeArea, so the positions are taken as
        // screen pixels.
        RectTransform rt = Header.GetComponent<RectTransform>();
        Rect headerRect = rt.rect;
        Vector2 headerPosition = rt.position;
        Vector2 topLeftCorner = headerPosition + new Vector2(headerRect.xMin, headerRect.yMin) * rt.lossyScale;
        Vector2 bottomRightCorner = headerPosition + new Vector2(headerRect.xMax, headerRect.yMax) * rt.lossyScale;
        Vector2 deltaAsUnityStandard = eventData.delta;
        Vector3 transformPosition = transform.position;
        // Each axis is tested on its own: a drag that would push the header out sideways still
        // moves it vertically, and the reverse.
        if (Screen.safeArea.xMin <= topLeftCorner.x + deltaAsUnityStandard.x &&
            Screen.safeArea.xMax >= bottomRightCorner.x + deltaAsUnityStandard.x)
        {
            transformPosition.x += deltaAsUnityStandard.x;
        }

        if (Screen.safeArea.yMin <= topLeftCorner.y + deltaAsUnityStandard.y &&
            Screen.safeArea.yMax >= bottomRightCorner.y + deltaAsUnityStandard.y)
        {
            transformPosition.y += deltaAsUnityStandard.y;
        }

        transform.position = transformPosition;
    }

    /// <summary>
    /// Caption texts compared in SendChatMessage and in the join and leave handlers; the Lobby
    /// option is added and removed at run time.
    /// </summary>
    public class DropDownOptions
    {
        public const string Course = "Course";
        public const string Skill = "Skill";
        public const string Task = "Task";
        public const string Lobby = "Lobby";
    }
}
