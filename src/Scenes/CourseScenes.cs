// Stand-in for the Unity project's Options, Courses, Skills and Skill scenes and the Register,
// JoinCourse and Highscores pop-ups: the objects and references their scripts use, built in code.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Each public method builds one scene or pop-up under its own Canvas root and writes the buttons,
/// labels, fields and templates it creates into the public fields of the script that drives it;
/// pop-up builders return their root, and scene builders return nothing.
/// </summary>
public static class CourseScenes
{
    static Transform Root(string name) => Obj(name, null, typeof(RectTransform), typeof(Canvas)).transform;

    /// <summary>
    /// The button is created with no action, then a BackButton is added to that same object and its
    /// GoBack is bound as the click; pop-ups pass "Close" as the name.
    /// </summary>
    static void Back(Transform parent, string name = "Back")
    {
        Button button = Btn(parent, name, null);
        button.onClick.AddListener(button.gameObject.AddComponent<BackButton>().GoBack);
    }

    // An inactive template button with script T, its label the first Text below it.
    static T Template<T>(Transform parent, string name, Func<T, UnityAction> click) where T : MonoBehaviour
    {
        // The click handler is made from the new component itself, so c => c.Click calls the Click
        // of this very template; the button is deactivated only after this wiring, which keeps the
        // template hidden.
        Button button = Btn(parent, name, null);
        T item = button.gameObject.AddComponent<T>();
        button.onClick.AddListener(click(item));
        button.gameObject.SetActive(false);
        return item;
    }

    public static GameObject RegisterPopUp()
    {
        Transform root = Root("Register");
        Register register = root.gameObject.AddComponent<Register>();
        register.nameInputField = Field(root, "Name");
        register.emailInputField = Field(root, "Email");
        // Submit is wired to TryToRegister here, and the same button is also handed to the script
        // as submitButton.
        register.submitButton = Btn(root, "Submit", register.TryToRegister);
        register.errors = Label(root, "Errors");
        return root.gameObject;
    }

    public static void Options()
    {
        Transform canvas = Root("Canvas");
        Dropdown mode = Obj("ExplorationMode", canvas, typeof(Image)).AddComponent<Dropdown>();
        // captionText is the label the Dropdown fills with the text of the chosen option.
        mode.captionText = Label(mode.transform, "Label");
        // The options are the enum's names in declaration order, so a dropdown index is an enum
        // position, and casting CurrentMode to int picks its entry when the enum values count up
        // from zero.
        mode.AddOptions(Enum.GetNames(typeof(ExplorationMode)).ToList());
        // SetValueWithoutNotify shows the current mode without firing onValueChanged, so building
        // the scene does not call SetMode; only a change by the player does.
        // ExplorationModeManager.Instance must already exist, and the DontDestroy scene creates
        // it.
        mode.SetValueWithoutNotify((int)ExplorationModeManager.Instance.CurrentMode);
        mode.onValueChanged.AddListener(value => ExplorationModeManager.Instance.SetMode(value));

        GameObject panel = Obj("Consent", canvas);
        ConsentMessage consent = panel.AddComponent<ConsentMessage>();
        Label(panel.transform, "Message", "May your answers be used, anonymously, for research?");
        consent.grantButton = Btn(panel.transform, "YES", () => consent.GiveConsent(true));
        consent.denyButton = Btn(panel.transform, "NO", () => consent.GiveConsent(false));
        // The consent panel starts hidden and only the Privacy button shows it; YES and NO pass
        // true and false to GiveConsent.
        panel.SetActive(false);
        Btn(canvas, "Privacy", () => panel.SetActive(true));
        Back(canvas);
    }

    public static void Courses()
    {
        Transform canvas = Root("Canvas");
        CourseManager manager = Obj("Courses", canvas).AddComponent<CourseManager>();
        CourseBtn course = Template<CourseBtn>(manager.transform, "CourseBtn", c => c.Click);
        // The true argument is needed because Template has already deactivated the button, and
        // without it the lookup skips inactive objects and finds no Text.
        course.text = course.GetComponentInChildren<Text>(true);
        manager.courseBtn = course.gameObject;
        Btn(canvas, "JoinCourse", manager.JoinNewCourse);
        Back(canvas);
    }

    public static void Skills()
    {
        Transform canvas = Root("Canvas");
        SkillsManager manager = Obj("Skills", canvas).AddComponent<SkillsManager>();
        manager.Title = Label(canvas, "Title");
        SkillsBtn skill = Template<SkillsBtn>(manager.transform, "SkillsBtn", s => s.Click);
        skill.title = skill.GetComponentInChildren<Text>(true);
        skill.icon = Obj("Icon", skill.transform).AddComponent<Image>();
        skill.checkSprite = new Sprite();
        skill.progressBar = Obj("ProgressBar", skill.transform).AddComponent<Image>();
        skill.percentageText = Label(skill.transform, "Percentage");
        skill.percentageText.gameObject.SetActive(false);
        manager.skillBtn = skill.gameObject;
        Btn(canvas, "Highscores", manager.Highscores);
        Btn(canvas, "Questionnaires", manager.ShowQuestionnaireMenu);
        Back(canvas);
    }

    public static void Skill()
    {
        Transform canvas = Root("Canvas");
        SkillManager manager = Obj("Skill", canvas).AddComponent<SkillManager>();
        manager.title = Label(canvas, "Title");
        manager.theoryBar = Obj("TheoryBar", canvas).AddComponent<Image>();
        manager.theoryPercentage = Label(canvas, "TheoryPercentage");
        manager.practiceBar = Obj("PracticeBar", canvas).AddComponent<Image>();
        manager.practicePercentage = Label(canvas, "PracticePercentage");
        manager.done = Label(canvas, "Done");
        manager.theoreticalBtn = Btn(canvas, "Theory", manager.TheoryClick).gameObject;
        manager.theoreticalBtn.AddComponent<Outline>();
        manager.practicalBtn = Btn(canvas, "Practice", manager.PracticeClick).gameObject;
        manager.practicalBtn.AddComponent<Outline>();

        manager.theoreticalTasks = Obj("TheoreticalTasks", canvas);
        TheoreticalTaskBtn theory = Template<TheoreticalTaskBtn>(manager.theoreticalTasks.transform, "TheoreticalTaskBtn", t => t.Click);
        theory.text = theory.GetComponentInChildren<Text>(true);
        manager.theoreticalTaskBtn = theory.gameObject;

        manager.practicalTasks = Obj("PracticalTasks", canvas);
        PracticalTaskBtn practice = Template<PracticalTaskBtn>(manager.practicalTasks.transform, "PracticalTaskBtn", p => p.Click);
        practice.text = practice.GetComponentInChildren<Text>(true);
        manager.practicalTaskBtn = practice.gameObject;
        // The task's lobby list, opened by a multiplayer task's button: the LobbyBtn template stays as the
        // "New Lobby" entry (lobbyId -1), the server's lobbies are its clones.
        practice.ScrollView = Obj("ScrollView", practice.transform);
        practice.Lobbies = Obj("Lobbies", practice.ScrollView.transform);
        practice.Lobby = Obj("Lobby", practice.Lobbies.transform).AddComponent<LobbyBtn>();
        practice.Lobby.lobbyTitle = Label(practice.Lobby.transform, "Title");
        practice.Lobby.playerNumbers = Label(practice.Lobby.transform, "Players");
        practice.Lobby.spectatorNumbers = Label(practice.Lobby.transform, "Spectators");
        practice.Lobby.playerButton = Btn(practice.Lobby.transform, "JoinAsPlayer", practice.Lobby.JoinAsPlayer);
        practice.Lobby.spectatorButton = Btn(practice.Lobby.transform, "JoinAsSpectator", practice.Lobby.JoinAsSpectator);
        // The lobby entry points back to the task button that owns it, and the whole lobby list
        // starts hidden.
        practice.Lobby.practicalTaskBtn = practice;
        practice.ScrollView.SetActive(false);
        Back(canvas);
    }

    public static GameObject HighscoresPopUp()
    {
        Transform root = Root("Highscores");
        HighscoresManager manager = root.gameObject.AddComponent<HighscoresManager>();
        // The highscore row is an inactive template under a List object, holding a Name label and
        // a Points label.
        manager.highscoreRow = Obj("Row", Obj("List", root).transform);
        Label(manager.highscoreRow.transform, "Name");
        Label(manager.highscoreRow.transform, "Points");
        manager.highscoreRow.SetActive(false);
        Back(root, "Close");
        return root.gameObject;
    }

    public static GameObject JoinCoursePopUp()
    {
        Transform root = Root("JoinCourse");
        JoinCourse join = root.gameObject.AddComponent<JoinCourse>();
        join.tokenInputField = Field(root, "Token");
        join.emailInputField = Field(root, "Email");
        join.submitButton = Btn(root, "Submit", join.TryToJoin);
        join.errors = Label(root, "Errors");
        Back(root, "Close");
        return root.gameObject;
    }
}
