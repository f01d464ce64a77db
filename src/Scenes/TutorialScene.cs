// Stand-in for the Unity project's TutorialLevel scene (the guided first robot mission) and the
// PassedTutorial pop-up: the objects and references the Tut scripts use, built in code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Each builder makes its objects with the SceneKit helpers and sets script fields right after
/// AddComponent. On an object that is active in the hierarchy, Unity runs Awake inside
/// AddComponent, so such a script sees these fields from Start on but not in its Awake.
/// </summary>
public static class TutorialScene
{
    // Managers, the board (robot, disk and field prefabs), and one canvas with the editor under
    // Wrapper, the map toggle beside it and the tutorial box on top.
    public static void TutorialLevel()
    {
        Transform managers = Obj("Managers").transform;
        Obj("PythonBase", managers).AddComponent<PythonBase>();
        // Both managers are filled in step by step below, and some fields share one object. The
        // objective label goes to both, and the output label goes to practice and to main.
        TutPracticeManager practice = Obj("PracticeManager", managers).AddComponent<TutPracticeManager>();
        TutPlaygroundManager playground = Obj("PlaygroundManager", managers).AddComponent<TutPlaygroundManager>();

        // The robot starts on cell [7, 13], the disk (the finish) is placed on [7, 7] and the box on [7, 10].
        Transform board = Obj("Board").transform;
        GameObject robot = Obj("Robot", board, typeof(BoxCollider));
        robot.transform.localPosition = new Vector3(0, 0, -12);
        // A kinematic Rigidbody gives the robot's BoxCollider trigger and collision events with
        // the cells, while physics forces do not move it.
        robot.AddComponent<Rigidbody>().isKinematic = true;
        robot.AddComponent<TutRobot>();
        // Disk and Coin get trigger colliders that the robot can pass into. Box gets a solid
        // collider, because its trigger flag is false.
        playground.disk = Cell(board, "Disk", typeof(TutFinishPoint), true);
        playground.box = Cell(board, "Box", typeof(TutObstacle), false);
        playground.coin = Cell(board, "Coin", typeof(TutCoin), true);
        playground.hiddenField = Obj("HiddenField", board, typeof(BoxCollider));
        // Box, coin and hidden field start inactive, so at load the robot and the disk are the
        // only live objects on the board.
        foreach (GameObject prefab in new[] { playground.box, playground.coin, playground.hiddenField })
            prefab.SetActive(false);

        Transform canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
        playground.constraintsAttempts = Obj("Attempts", canvas, typeof(RectTransform));
        Label(playground.constraintsAttempts.transform, "Label", "Attempts");
        // Attempts holds two labels. The fixed "Attempts" caption is Label, and Count is the Text
        // that the practice manager writes into.
        practice.attemptsText = Label(playground.constraintsAttempts.transform, "Count");
        playground.constraintsTime = Obj("Time", canvas, typeof(RectTransform));
        GameObject wrapper = Obj("Wrapper", canvas, typeof(RectTransform));

        // Prefabs: the drop placeholder (a draggable, so the bin finds it), a code line, if and for blocks.
        Transform templates = Obj("Templates", wrapper.transform).transform;
        // Templates is deactivated before its children are made. Every prefab under it is then
        // inactive in the hierarchy, so it does not show and its scripts do not Awake or Start.
        templates.gameObject.SetActive(false);
        GameObject placeholder = Obj("BlockPlaceholder", templates, typeof(Image), typeof(CanvasGroup), typeof(TutDraggable));
        GameObject codeLine = CodeLine(templates, "CodeLine");
        GameObject ifBlock = CodeLine(templates, "IfBlock");
        GameObject forBlock = CodeLine(templates, "ForBlock");
        // The if and for blocks each get a Content child with their own drop zone. It uses the
        // same placeholder as MainContent, so lines can be dropped inside those blocks too.
        foreach (GameObject block in new[] { ifBlock, forBlock })
            Obj("Content", block.transform, typeof(RectTransform)).AddComponent<TutDropZone>().cardHolder = placeholder;

        TutTabs tabs = Obj("Tabs", wrapper.transform, typeof(RectTransform)).AddComponent<TutTabs>();
        // The indexes 0, 1 and 2 passed to SetTab pick from Panels, which is filled later in the
        // same order: description, code, output.
        Btn(tabs.transform, "DescBtn", () => tabs.SetTab(0), "Mission");
        Btn(tabs.transform, "CodeBtn", () => tabs.SetTab(1), "Code");
        Btn(tabs.transform, "OutputBtn", () => tabs.SetTab(2), "Output");
        tabs.cover = Obj("Cover", wrapper.transform, typeof(Image));

        GameObject description = Obj("DescContent", wrapper.transform, typeof(Image));
        practice.objectiveText = Label(description.transform, "Objective");
        // The playground manager gets the same Objective label as practice, but it holds the
        // GameObject instead of the Text.
        playground.objectiveText = practice.objectiveText.gameObject;

        // The palette comes before the code, so FindObjectOfType<TutDraggable> meets a palette block first.
        GameObject code = Obj("CodeContent", wrapper.transform, typeof(RectTransform));
        Transform hand = Obj("HandHolder", code.transform, typeof(RectTransform)).transform;
        // One pair of sprites is shared by all eight palette blocks, for the normal and the
        // selected holder look.
        Sprite holder = new Sprite(), holderSelected = new Sprite();
        var blocks = new Dictionary<string, GameObject>();
        // Each command string is the block's name, its label text and its key in blocks. The
        // practice fields below read those keys, so a command removed from this list raises
        // KeyNotFoundException there.
        foreach (string command in new[] { "Print", "Var", "If", "For", "Up", "Right", "Down", "Left" })
        {
            GameObject block = Obj(command, hand, typeof(Image), typeof(CanvasGroup));
            Obj("Holder", block.transform, typeof(Image));
            Label(block.transform, "Label", command);
            TutDraggable draggable = block.AddComponent<TutDraggable>();
            // Only the palette blocks are clonable. The template draggables keep the default
            // value.
            draggable.isClonable = true;
            draggable.holder = holder;
            draggable.holderSelected = holderSelected;
            blocks[command] = block;
        }
        practice.printObj = blocks["Print"]; practice.varObj = blocks["Var"]; practice.ifObj = blocks["If"]; practice.forObj = blocks["For"];
        practice.upObj = blocks["Up"]; practice.rightObj = blocks["Right"]; practice.downObj = blocks["Down"]; practice.leftObj = blocks["Left"];
        GameObject add = Obj("AddBtn", code.transform, typeof(Image));
        TutAddBtn addBtn = add.AddComponent<TutAddBtn>();
        addBtn.addButton = add.AddComponent<Button>();
        addBtn.addButton.onClick.AddListener(addBtn.addCodeText);
        // Passing true includes inactive objects. Without it, the search under the inactive
        // Templates would find none of the four template draggables.
        foreach (TutDraggable draggable in templates.GetComponentsInChildren<TutDraggable>(true))
            Prefabs(draggable, placeholder, codeLine, ifBlock, forBlock);
        // The palette blocks get the same four references as the templates. Prefabs must run after
        // CodeLine has built ifBlock and forBlock, or those fields would be null.
        foreach (TutDraggable draggable in hand.GetComponentsInChildren<TutDraggable>(true))
            Prefabs(draggable, placeholder, codeLine, ifBlock, forBlock);

        GameObject mainObject = Obj("MainContent", code.transform, typeof(RectTransform));
        // MainContent holds both the drop zone that accepts blocks and TutMainContent, which reads
        // the code from it.
        mainObject.AddComponent<TutDropZone>().cardHolder = placeholder;
        TutMainContent main = mainObject.AddComponent<TutMainContent>();
        main.wrapper = wrapper;
        main.codeLineNumbersHolder = Obj("CodeLineNumber", code.transform, typeof(RectTransform));
        // The line-number label is made under the inactive Templates, so the label itself never
        // shows.
        main.codeLineTxt = Label(templates, "LineNumber").gameObject;
        main.introMessage = Label(code.transform, "IntroMessage", "Add a block or tap the line to write code.").gameObject;

        GameObject output = Obj("OutputContent", wrapper.transform, typeof(RectTransform));
        // The chained assignment gives practice and main the same Output label.
        practice.outputText = main.outputTxt = Label(output.transform, "Output");
        main.errorTxt = Label(output.transform, "Error");
        // This order has to match the SetTab indexes of the three tab buttons. Changing either one
        // changes which panel a button opens.
        tabs.Panels = new List<GameObject> { description, code, output };

        // "Play" (RUN) checks the code; "Compile" (PLAY), shown once the code is fine, runs it on the robot.
        Btn(wrapper.transform, "Play", main.ContentForCompiler, "RUN");
        main.playBtn = Btn(wrapper.transform, "Compile", main.RunOnRobot, "PLAY").gameObject;
        // Compile starts hidden, so the code has to pass RUN first.
        main.playBtn.SetActive(false);
        Obj("DeleteHolder", wrapper.transform, typeof(Image)).AddComponent<TutDeleteElement>();
        Keyboard keyboard = Obj("Keyboard", wrapper.transform, typeof(RectTransform)).AddComponent<Keyboard>();
        keyboard.letterLayout = Obj("Letters", keyboard.transform, typeof(RectTransform));
        keyboard.signLayout = Obj("Signs", keyboard.transform, typeof(RectTransform));
        keyboard.beforeLastRowSignLayout = Obj("Rows", keyboard.signLayout.transform, typeof(RectTransform));
        keyboard.lastRowSignLayout = Obj("LastRow", keyboard.signLayout.transform, typeof(RectTransform));
        // This button sits on the canvas rather than in Wrapper, so it stays visible when Wrapper
        // is deactivated.
        Btn(canvas, "OpenCloseBtn", main.ToggleMenu);

        // The tutorial: dim background, the box (animator, text, close), the OK button and the arrow.
        Obj("TutorialBackground", canvas, typeof(Image));
        GameObject box = Obj("TutorialBox", canvas, typeof(Image));
        TutTutorialManager tutorial = Obj("TutorialManager", canvas, typeof(RectTransform)).AddComponent<TutTutorialManager>();
        tutorial.animator = box.AddComponent<Animator>();
        // The box's own Image is given as color, so the manager tints the tutorial box itself.
        tutorial.color = box.GetComponent<Image>();
        tutorial.tutorialText = Label(box.transform, "Text");
        tutorial.tutClosBtn = Btn(box.transform, "CloseBtn", tutorial.CloseEvent, "Close").gameObject;
        // The OK button is placed on the mission panel, not in the tutorial box. Pressing it moves
        // the tutorial to its next event.
        tutorial.tutorialOKBtn = Btn(description.transform, "OKBtn", tutorial.TriggerNextEvent, "OK").gameObject;
        tutorial.tutorialArrow = Obj("Arrow", canvas, typeof(Image));
        tutorial.tabs = tabs;
    }

    /// <summary>
    /// Builds one board cell: a BoxCollider plus the given script type, with isTrigger set by the
    /// caller.
    /// </summary>
    static GameObject Cell(Transform board, string name, System.Type script, bool trigger)
    {
        GameObject cell = Obj(name, board, typeof(BoxCollider), script);
        cell.GetComponent<BoxCollider>().isTrigger = trigger;
        return cell;
    }

    /// <summary>
    /// Gives a draggable the placeholder and the three block prefabs. The template draggables get
    /// these too, so each template points at itself as well.
    /// </summary>
    static void Prefabs(TutDraggable draggable, GameObject placeholder, GameObject codeLine, GameObject ifBlock, GameObject forBlock)
    {
        draggable.cardHolder = placeholder;
        draggable.codeTextPrefab = codeLine;
        draggable.ifPrefab = ifBlock;
        draggable.forPrefab = forBlock;
    }

    // A code line: a draggable whose InputField, when an edit ends, lets the line check itself.
    static GameObject CodeLine(Transform parent, string name)
    {
        GameObject line = Obj(name, parent, typeof(Image), typeof(CanvasGroup));
        TutDraggable draggable = line.AddComponent<TutDraggable>();
        // The InputField sits on its own Input child, so the line's Image and the field's Image
        // are separate.
        InputField field = Obj("Input", line.transform, typeof(Image)).AddComponent<InputField>();
        field.textComponent = Label(field.transform, "Text");
        field.placeholder = Label(field.transform, "Placeholder");
        // The edited text is ignored. The lambda captures this line's own draggable, so each line
        // checks only itself.
        field.onEndEdit.AddListener(text => draggable.checkEmptyLine());
        return line;
    }

    /// <summary>
    /// Returns the root, so the caller owns the pop-up.
    /// </summary>
    public static GameObject PassedTutorialPopUp()
    {
        // A null parent puts the pop-up at the scene's top level, with its own Canvas.
        GameObject root = Obj("PassedTutorial", null, typeof(RectTransform), typeof(Canvas));
        Label(root.transform, "Message", "Tutorial passed! You are ready for the missions.");
        // The BackButton is added to the same root, and its CloseAndGoBack becomes the Continue
        // button's action.
        Btn(root.transform, "Continue", root.AddComponent<BackButton>().CloseAndGoBack);
        return root;
    }
}
