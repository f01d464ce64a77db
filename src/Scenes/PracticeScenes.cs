// Stand-in for the Unity project's PracticeMap and TestPracticeMap scenes (robot missions) and the
// OutputMismatch and Confirm pop-ups: the objects and references their scripts use, built in code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Builds the practice mission scene and its two pop-ups from code. PracticeMap creates, in this
/// order, a Managers root, a Board root, a separate tutorial canvas and the main canvas that holds
/// the code editor. The editor has an inactive Templates group (placeholder, code line, if block,
/// for block) and a palette of ten clonable command blocks. Each palette block is given the same
/// four templates, and so is each template itself. The MainContent drop zone collects the lines,
/// Tabs switches between the description, code and output panels, and an on-screen keyboard edits
/// the text. OutputMismatchPopUp and ConfirmPopUp each return a single canvas root built around a
/// BackButton.
/// </summary>
public static class PracticeScenes
{
    // The board (camera, robot, disk and field prefabs) is one root, the mission managers another,
    // the editor a third; MultiplayerScenes adds the multiplayer robot and disk to the board.
    public static void PracticeMap()
    {
        // Managers first, so PracticeManager.Start adds the empty line before the tabs hide the palette.
        Transform managers = Obj("Managers").transform;
        // The practice and playground components are kept in locals because the board cells, the
        // palette and the labels below are assigned to them.
        PracticeManager practice = Obj("PracticeManager", managers).AddComponent<PracticeManager>();
        Obj("PythonBase", managers).AddComponent<PythonBase>();
        PlaygroundManager playground = Obj("PlaygroundManager", managers).AddComponent<PlaygroundManager>();
        Obj("SpecialEffects", managers).AddComponent<SpecialEffects>();
        Obj("SoundEffects", managers, typeof(AudioSource)).AddComponent<SoundEffects>();

        Transform board = Obj("Board").transform;
        GameObject camera = Obj("Main Camera", board, typeof(Camera));
        camera.tag = "MainCamera";
        camera.AddComponent<ShakeScreen>();
        GameObject robot = Obj("Robot", board, typeof(BoxCollider));
        robot.AddComponent<Rigidbody>().isKinematic = true;
        robot.AddComponent<Robot>();
        // Cell returns hidden objects with box colliders. Every cell is a trigger except the box,
        // which is solid and tagged "Box".
        playground.disk = Cell(board, "Disk", typeof(FinishPoint));
        playground.box = Cell(board, "Box", typeof(Obstacle), false);
        playground.box.tag = "Box";
        playground.coin = Cell(board, "Coin", typeof(Coin));
        playground.hiddenField = Cell(board, "HiddenField", typeof(HiddenField));
        playground.portal = Cell(board, "Portal", typeof(Portal));
        playground.doorTrigger = Cell(board, "DoorTrigger", typeof(DoorTrigger));
        // The door trigger gets a renderer on top of the collider that Cell gave it. The door
        // receives its own collider, animator and four renderer children.
        playground.doorTrigger.AddComponent<MeshRenderer>();
        playground.door = Cell(board, "Door", typeof(Door));
        Door door = playground.door.GetComponent<Door>();
        // The Collider reference is the BoxCollider that Cell added, fetched through its base
        // type.
        door.collider = playground.door.GetComponent<Collider>();
        door.Animator = playground.door.AddComponent<Animator>();
        door.FrameA = Obj("FrameA", door.transform, typeof(MeshRenderer));
        door.FrameB = Obj("FrameB", door.transform, typeof(MeshRenderer));
        door.SideA = Obj("SideA", door.transform, typeof(MeshRenderer));
        door.SideB = Obj("SideB", door.transform, typeof(MeshRenderer));

        // This runs after PlaygroundManager exists, because Board writes the multiplayer robot and
        // disk into it and parents them under the board.
        MultiplayerScenes.Board(playground, board);
        // The tutorial gets a canvas root of its own, separate from the main canvas built next.
        TutorialManagerObject();

        Transform canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
        practice.attemptsText = Label(canvas, "Attempts");
        Label(canvas, "PlayerName");
        // The button is created without a listener. The BackButton component is then added to the
        // button's own object, so its ConfirmBackButton can be hooked up.
        Button back = Btn(canvas, "Back", null);
        back.onClick.AddListener(back.gameObject.AddComponent<BackButton>().ConfirmBackButton);
        GameObject wrapper = Obj("Wrapper", canvas, typeof(RectTransform));

        // Prefabs of the code lines: a line, if and for blocks whose Content takes nested lines,
        // and the drop placeholder.
        GameObject templates = Obj("Templates", wrapper.transform);
        // The group is hidden before its children are made, so every template stays inactive in
        // the hierarchy but remains available to clone.
        templates.SetActive(false);
        // The placeholder also carries a Draggable, so the loop below can call
        // GetComponent<Draggable>() on all four templates and never get null.
        GameObject placeholder = Obj("BlockPlaceholder", templates.transform, typeof(Image), typeof(CanvasGroup), typeof(Draggable));
        GameObject codeLine = CodeLine(templates.transform, "CodeLine", "");
        GameObject ifBlock = NestingBlock(templates.transform, "IfBlock", "if myVar > 5:", placeholder);
        GameObject forBlock = NestingBlock(templates.transform, "ForBlock", "for i in range(3):", placeholder);
        // Each template, the placeholder included, is given references to all four templates,
        // itself among them.
        foreach (GameObject line in new[] { placeholder, codeLine, ifBlock, forBlock })
            Templates(line.GetComponent<Draggable>(), placeholder, codeLine, ifBlock, forBlock);

        // The palette comes before the code, so FindObjectOfType<Draggable> meets a palette block first.
        GameObject code = Obj("CodePanel", wrapper.transform, typeof(RectTransform));
        Transform hand = Obj("HandHolder", code.transform, typeof(RectTransform)).transform;
        // All ten palette blocks share these two sprites, one for the normal state and one for the
        // selected state.
        Sprite holder = new Sprite(), holderSelected = new Sprite();
        var blocks = new Dictionary<string, GameObject>();
        // Each block is stored under its command name. The lookups below read by those exact keys,
        // so renaming a command here without changing them throws KeyNotFoundException.
        foreach (string command in new[] { "Print", "Var", "IF", "For", "Up", "Down", "Left", "Right", "Wait", "Signal" })
        {
            GameObject block = Obj(command, hand, typeof(Image), typeof(CanvasGroup));
            Obj("Holder", block.transform, typeof(Image));
            Label(block.transform, "Label", command);
            Draggable draggable = block.AddComponent<Draggable>();
            // Only palette blocks are marked clonable. The templates built above keep the default.
            draggable.isClonable = true;
            draggable.holder = holder;
            draggable.holderSelected = holderSelected;
            Templates(draggable, placeholder, codeLine, ifBlock, forBlock);
            blocks[command] = block;
        }
        practice.printObj = blocks["Print"]; practice.varObj = blocks["Var"]; practice.ifObj = blocks["IF"]; practice.forObj = blocks["For"];
        practice.upObj = blocks["Up"]; practice.downObj = blocks["Down"]; practice.leftObj = blocks["Left"]; practice.rightObj = blocks["Right"];
        practice.waitObj = blocks["Wait"]; practice.signalObj = blocks["Signal"];
        // The Button is added after the object already has its Image, and its click runs
        // addCodeText.
        GameObject add = Obj("AddBtn", code.transform, typeof(Image));
        AddBtn addBtn = add.AddComponent<AddBtn>();
        addBtn.addButton = add.AddComponent<Button>();
        addBtn.addButton.onClick.AddListener(addBtn.addCodeText);

        // The editor: code lines under MainContent, their numbers under CodeLineNumber.
        GameObject mainObject = Obj("MainContent", wrapper.transform, typeof(RectTransform));
        // Lines dropped into the editor use the same placeholder as the nested Content zones
        // inside the if and for blocks.
        mainObject.AddComponent<DropZone>().cardHolder = placeholder;
        MainContent main = mainObject.AddComponent<MainContent>();
        main.wrapper = wrapper;
        main.codeLineNumbersHolder = Obj("CodeLineNumber", wrapper.transform, typeof(RectTransform));
        // The line-number label is made under the hidden Templates group, so it serves as a
        // template for the numbers shown under CodeLineNumber.
        main.codeLineTxt = Label(templates.transform, "LineNumber").gameObject;
        main.introMessage = Label(wrapper.transform, "IntroMessage", "Add a block or tap the line to write code.").gameObject;
        Btn(code.transform, "Compile", main.ContentForCompiler);
        // The Cover is not given to the editor. It is handed to Tabs further down.
        GameObject cover = Obj("Cover", wrapper.transform, typeof(Image));
        Btn(canvas, "ToggleMenu", main.ToggleMenu);

        GameObject description = Obj("DescriptionPanel", wrapper.transform, typeof(RectTransform));
        practice.objectiveText = Label(description.transform, "Objective");
        // The hint button is created without a listener, and only its GameObject is kept.
        practice.hintBtn = Btn(description.transform, "Hint", null).gameObject;

        GameObject output = Obj("OutputPanel", wrapper.transform, typeof(RectTransform));
        // A chained assignment gives PracticeManager and MainContent the same Text for output.
        practice.outputText = main.outputTxt = Label(output.transform, "Output");
        main.errorTxt = Label(output.transform, "Error");
        main.playBtn = Btn(output.transform, "Play", main.RunOnRobot).gameObject;
        // The Play button starts hidden.
        main.playBtn.SetActive(false);

        Tabs tabs = Obj("Tabs", wrapper.transform, typeof(RectTransform)).AddComponent<Tabs>();
        tabs.cover = cover;
        // The list order sets the tab indices: 0 is description, 1 is code and 2 is output,
        // matching the SetTab arguments on the buttons below.
        tabs.Panels = new List<GameObject> { description, code, output };
        Btn(tabs.transform, "Description", () => tabs.SetTab(0));
        Btn(tabs.transform, "Code", () => tabs.SetTab(1));
        Btn(tabs.transform, "Output", () => tabs.SetTab(2));

        KeyboardObject(wrapper.transform);
        // The Bin is an Image target that carries the DeleteElement component.
        Obj("Bin", wrapper.transform, typeof(Image)).AddComponent<DeleteElement>();
    }

    // A board cell object: a box collider (a trigger unless solid), inactive until the board places it.
    static GameObject Cell(Transform board, string name, System.Type script, bool trigger = true)
    {
        GameObject cell = Obj(name, board, typeof(BoxCollider), script);
        // Cells are triggers by default. Passing false, as the box does, gives a solid collider.
        cell.GetComponent<BoxCollider>().isTrigger = trigger;
        cell.SetActive(false);
        return cell;
    }

    static void Templates(Draggable draggable, GameObject placeholder, GameObject codeLine, GameObject ifBlock, GameObject forBlock)
    {
        // All four references are overwritten on each call, so palette blocks and templates end up
        // pointing at the same shared templates.
        draggable.cardHolder = placeholder;
        draggable.codeTextPrefab = codeLine;
        draggable.ifPrefab = ifBlock;
        draggable.forPrefab = forBlock;
    }

    // A code line: a draggable holding one InputField, the first Text of which is what the keyboard edits.
    static GameObject CodeLine(Transform parent, string name, string text)
    {
        GameObject line = Obj(name, parent, typeof(Image), typeof(CanvasGroup));
        // The Text label is created before the Placeholder label, so the first Text under the
        // field is the one that is edited.
        InputField field = Obj("Input", line.transform, typeof(Image)).AddComponent<InputField>();
        field.textComponent = Label(field.transform, "Text");
        field.placeholder = Label(field.transform, "Placeholder");
        // A plain line starts with the empty string, while an if or for block starts with its
        // header, for example "for i in range(3):".
        field.text = text;
        line.AddComponent<Draggable>();
        return line;
    }

    // An if or for block: its header line and a Content drop zone for the nested lines.
    static GameObject NestingBlock(Transform parent, string name, string header, GameObject placeholder)
    {
        // Because the block reuses CodeLine, its header sits in the same kind of input field as a
        // plain line. Content is added after Input, so it becomes the second child.
        GameObject block = CodeLine(parent, name, header);
        Obj("Content", block.transform, typeof(RectTransform)).AddComponent<DropZone>().cardHolder = placeholder;
        return block;
    }

    static void TutorialManagerObject()
    {
        // The tutorial root is a canvas of its own, built outside the main canvas.
        GameObject root = Obj("TutorialManager", null, typeof(RectTransform), typeof(Canvas));
        TutorialManager tutorial = root.AddComponent<TutorialManager>();
        Obj("TutorialBackground", root.transform, typeof(Image));
        GameObject box = Obj("TutorialBox", root.transform, typeof(Image));
        // The animator, the tinted Image and the text all belong to TutorialBox, while the
        // background is a separate sibling.
        tutorial.animator = box.AddComponent<Animator>();
        tutorial.color = box.GetComponent<Image>();
        tutorial.tutorialText = Label(box.transform, "Text");
        Btn(box.transform, "TutorialClose", tutorial.CloseEvent);
    }

    // Letter and sign layouts; keys are named by their sign ("Slash" for /), shared keys below them.
    static void KeyboardObject(Transform parent)
    {
        GameObject root = Obj("Keyboard", parent, typeof(RectTransform));
        Keyboard keyboard = root.AddComponent<Keyboard>();
        keyboard.letterLayout = Obj("Letters", root.transform, typeof(RectTransform));
        keyboard.signLayout = Obj("Signs", root.transform, typeof(RectTransform));
        keyboard.beforeLastRowSignLayout = Obj("Rows", keyboard.signLayout.transform, typeof(RectTransform));
        keyboard.lastRowSignLayout = Obj("LastRow", keyboard.signLayout.transform, typeof(RectTransform));
        // The letters show first. Inside the sign layout, only the main rows are active until the
        // More button switches rows.
        keyboard.signLayout.SetActive(false);
        keyboard.lastRowSignLayout.SetActive(false);
        Keys(keyboard, keyboard.letterLayout.transform, "qwertyuiopasdfghjklzxcvbnm");
        // Each character becomes a key. The escaped \" in this string yields a double-quote key.
        Keys(keyboard, keyboard.beforeLastRowSignLayout.transform, "1234567890()\".,:=+-");
        Keys(keyboard, keyboard.lastRowSignLayout.transform, "[]!<>*/_'%");
        Btn(keyboard.letterLayout.transform, "Shift", keyboard.ChangeLetterCase);
        Btn(keyboard.letterLayout.transform, "123", keyboard.SwitchLayout);
        Btn(keyboard.signLayout.transform, "ABC", keyboard.SwitchLayout);
        Btn(keyboard.signLayout.transform, "More", keyboard.SwitchSignRows);
        // Space, Backspace, Enter and the two cursor keys sit directly under the root, so they
        // stay visible with either layout.
        Btn(root.transform, "Space", () => keyboard.OnKeyPress(" "));
        Btn(root.transform, "Backspace", keyboard.RemoveChar);
        Btn(root.transform, "Enter", keyboard.NewLine);
        Btn(root.transform, "Left", () => keyboard.MoveSeparator("left"));
        Btn(root.transform, "Right", () => keyboard.MoveSeparator("right"));
    }

    static void Keys(Keyboard keyboard, Transform row, string signs)
    {
        foreach (char sign in signs)
        {
            // key is declared inside the loop, so each lambda captures its own string. For
            // example, "/" creates a button named "Slash" labelled "/" that sends "/".
            string key = sign.ToString();
            Btn(row, key == "/" ? "Slash" : key, () => keyboard.OnKeyPress(key), key);
        }
    }

    public static GameObject OutputMismatchPopUp()
    {
        // The pop-up has its own canvas root and two labels, one for the expected output and one
        // for the player's output.
        GameObject root = Obj("OutputMismatch", null, typeof(RectTransform), typeof(Canvas));
        OutputMismatch mismatch = root.AddComponent<OutputMismatch>();
        mismatch.expectingOutput = Label(root.transform, "ExpectedOutput");
        mismatch.yourOutput = Label(root.transform, "YourOutput");
        // The BackButton sits on the pop-up root, and the Close button calls its GoBack.
        Btn(root.transform, "Close", root.AddComponent<BackButton>().GoBack);
        return root;
    }

    public static GameObject ConfirmPopUp()
    {
        GameObject root = Obj("Confirm", null, typeof(RectTransform), typeof(Canvas));
        BackButton back = root.AddComponent<BackButton>();
        Label(root.transform, "Message", "Leave the mission?");
        // Yes calls CloseAndGoBack on the root's BackButton. No only destroys the pop-up through
        // GameController.
        Btn(root.transform, "Yes", back.CloseAndGoBack);
        Btn(root.transform, "No", () => GameController.Instance.DestroyPopUp());
        return root;
    }
}
