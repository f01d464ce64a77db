// Stand-in for the Unity project's boot, DontDestroy and MainMenu scenes and the GameController
// prefab: the objects and references their scripts use, built in code.
using Assets.WebServices;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneKit;

public static class CoreScenes
{
    // The splash scene: CallGameController brings in the GameController prefab and the DontDestroy
    // scene, and the splash goes on to the main menu at once.
    public static void Boot()
    {
        Obj("CallGameController").AddComponent<CallGameController>();
        SceneManager.LoadScene("MainMenu");
    }

    public static GameObject GameControllerPrefab()
    {
        GameObject root = Obj("GameController");
        root.AddComponent<GameController>();
        root.AddComponent<PlayerData>();
        return root;
    }

    // One canvas kept across scenes: UIChatController keeps its canvas with DontDestroyOnLoad, and
    // the fade, sounds, websocket handler and managers live under it.
    public static void DontDestroy()
    {
        GameObject root = Obj("DontDestroy", null, typeof(RectTransform));
        Canvas canvas = root.AddComponent<Canvas>();

        Obj("Fade", root.transform, typeof(Animator)).AddComponent<FadeScript>();
        Obj("SoundEffects", root.transform, typeof(AudioSource)).AddComponent<SoundEffects>();
        Obj("WebSocket", root.transform).AddComponent<LearningActivityWebSocketServiceHandler>();
        Obj("ExplorationModeManager", root.transform).AddComponent<ExplorationModeManager>();
        Obj("QuestionnaireManager", root.transform).AddComponent<QuestionnaireManager>();

        GameObject chatObject = Obj("Chat", root.transform, typeof(RectTransform));
        UIChatController chat = chatObject.AddComponent<UIChatController>();
        chat.canvas = canvas;
        // The header above the body and the footer below it, so that dragging the scrollbar to
        // either scrolls up or down.
        chat.Header = Obj("Header", chatObject.transform, typeof(RectTransform));
        chat.Header.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 100);
        chat.ToggleChatLevelText = Btn(chat.Header.transform, "Breadcrumbs", chat.ToggleChatBreadcrumbs).GetComponentInChildren<Text>();
        Btn(chat.Header.transform, "Collapse", chat.CollapseChatWindow);
        Btn(chat.Header.transform, "Raise", chat.RaiseChatWindow);
        Btn(chat.Header.transform, "Clear", chat.ClearChat);
        chat.Background = Obj("Background", chatObject.transform, typeof(Image));
        chat.Body = Obj("Body", chatObject.transform, typeof(RectTransform));
        ScrollRect scroll = chat.Body.AddComponent<ScrollRect>();
        scroll.content = Obj("Content", chat.Body.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        chat.MessagesContent = Obj("Messages", scroll.content).AddComponent<TextMeshProUGUI>();
        chat.Scrollbar = Obj("Scrollbar", chat.Body.transform, typeof(Image)).AddComponent<Scrollbar>();
        scroll.verticalScrollbar = chat.Scrollbar;
        chat.NotificationBadge = Obj("NotificationBadge", chatObject.transform, typeof(Image));
        chat.NotificationBadgeText = Label(chat.NotificationBadge.transform, "Count");
        chat.Footer = Obj("Footer", chatObject.transform, typeof(RectTransform));
        chat.Footer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -100);
        chat.TextInput = Field(chat.Footer.transform, "ChatInput");
        chat.ChatSelectDropDown = Obj("ChatTarget", chat.Footer.transform, typeof(Image)).AddComponent<Dropdown>();
        chat.ChatSelectDropDown.captionText = Label(chat.ChatSelectDropDown.transform, "Label");
        chat.ChatSelectDropDown.options.Add(new Dropdown.OptionData(UIChatController.DropDownOptions.Course));
        chat.ChatSelectDropDown.RefreshShownValue();
        Btn(chat.Footer.transform, "Send", chat.SendChatMessage);
    }

    public static GameObject ConnectingToServerPopUp()
    {
        GameObject root = Obj("ConnectingToServer", null, typeof(RectTransform), typeof(Canvas));
        root.AddComponent<ConnectingToServer>();
        Label(root.transform, "Message", "Connecting to server...");
        return root;
    }

    public static void MainMenu()
    {
        Transform canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
        foreach (Screens screen in new[] { Screens.Courses, Screens.PlayerCustomization, Screens.Options, Screens.Levels, Screens.TestTheoryMap, Screens.TestPracticeMap })
            Btn(canvas, screen.ToString(), () => FadeScript.Instance.LevelLoader(screen));
        canvas.gameObject.AddComponent<MainMenu>();
    }
}
