// Stand-in for the Unity player: runs the game headless and takes typed commands from standard input.
using System.Globalization;
using System.Text;
using Assets.WebServices;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const string Usage =
        "commands: show | click PATH | type PATH TEXT | select PATH OPTION | drag PATH TARGET | key KEY |\n" +
        "          axis NAME VALUE | button NAME 0|1 | wait SECONDS | quit\n" +
        "PATH is what GameObject.Find takes; NAME#N picks the N-th active object (N from 1) of that name or path.";

    static InputField focused;

    static int Main(string[] args)
    {
        string server = null, data = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
            else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else { Console.WriteLine("usage: Player [--server URL] [--data DIR]\n" + Usage); return 2; }
        }
        if (server != null) Connect(server);
        data = Path.GetFullPath(data ?? "PlayerData");
        Directory.CreateDirectory(data);

        Headless.Log = line => Console.WriteLine("log: " + line);
        BuildSettings.Register();
        Headless.Start(data);
        Headless.Wait(0.1f);

        string input;
        while (!Headless.QuitRequested && (input = Console.ReadLine()) != null)
        {
            input = input.Trim();
            if (input.Length == 0 || input.StartsWith("#")) continue;
            try
            {
                if (!Run(input)) break;
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
        }
        // The end of the input closes the game as a closed window does.
        if (!Headless.QuitRequested) Application.Quit();
        return 0;
    }

    // Points the game's REST client and WebSocket at the server.
    public static void Connect(string server)
    {
        server = server.TrimEnd('/');
        var uri = new Uri(server);
        MobileServices.appUrl = server + "/admin";
        WebSocketService<string>.webSocketUrl = "ws://" + uri.Host + ":" + uri.Port + "/ws";
    }

    // Runs one command; false ends the session.
    public static bool Run(string line)
    {
        var parts = line.Split(' ', 2);
        var cmd = parts[0];
        var rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (cmd)
        {
            case "show": Show(); return true;
            case "quit": Application.Quit(); return false;
            case "click": Click(rest); break;
            case "type": { var a = rest.Split(' ', 2); TypeText(a[0], a.Length > 1 ? a[1].Trim() : ""); break; } // no TEXT clears the field
            case "select": { var a = SplitPath(rest); SelectOption(a[0], a[1]); break; }
            case "drag": { var a = SplitPath(rest); Drag(a[0], a[1]); return true; }
            case "key":
            {
                var key = Enum.Parse<KeyCode>(rest, true);
                // As Unity's single-line InputField, Enter ends the edit before the game sees the key.
                if ((key == KeyCode.Return || key == KeyCode.KeypadEnter) && focused != null)
                {
                    focused.DeactivateInputField();
                    focused = null;
                }
                Headless.PressKey(key);
                break;
            }
            case "axis": { var a = SplitPath(rest); Headless.SetAxis(a[0], float.Parse(a[1], CultureInfo.InvariantCulture)); break; }
            case "button": { var a = SplitPath(rest); Headless.SetButton(a[0], a[1] == "1"); break; }
            case "wait": Headless.Wait(float.Parse(rest, CultureInfo.InvariantCulture)); return true;
            default: Console.WriteLine("unknown command: " + cmd + "\n" + Usage); return true;
        }
        Headless.Frame();
        return true;
    }

    // "PATH REST": the path is the first word.
    static string[] SplitPath(string s)
    {
        var a = s.Split(' ', 2);
        if (a.Length < 2 || a[1].Trim().Length == 0) throw new ArgumentException("missing argument after " + a[0]);
        return new[] { a[0], a[1].Trim() };
    }

    static GameObject Resolve(string path)
    {
        var go = TryResolve(path);
        if (go == null) throw new ArgumentException("no such object: " + path);
        return go;
    }

    static GameObject TryResolve(string path)
    {
        int hash = path.LastIndexOf('#');
        int n;
        if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out n)) return GameObject.Find(path);
        var name = path.Substring(0, hash);
        var all = ActiveObjects().ToList();
        var matches = all.Where(g => PathOf(g) == name).ToList();
        if (matches.Count == 0) matches = all.Where(g => PathOf(g).EndsWith("/" + name)).ToList();
        return n >= 1 && n <= matches.Count ? matches[n - 1] : null;
    }

    // Active objects of the loaded scenes and DontDestroyOnLoad, in hierarchy order.
    static IEnumerable<GameObject> ActiveObjects()
    {
        foreach (var root in Headless.RootObjects().ToList())
            foreach (var go in Walk(root.transform))
                yield return go;
    }

    static IEnumerable<GameObject> Walk(Transform t)
    {
        if (t == null || !t.gameObject.activeInHierarchy) yield break;
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            foreach (var go in Walk(t.GetChild(i)))
                yield return go;
    }

    static string PathOf(GameObject go)
    {
        var path = go.name;
        for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    static PointerEventData Pointer(GameObject go)
    {
        var pos = (Vector2)go.transform.position;
        return new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Left,
            position = pos,
            pressPosition = pos,
            clickCount = 1,
            pointerEnter = go,
            rawPointerPress = go,
            pointerCurrentRaycast = new RaycastResult { gameObject = go, screenPosition = pos },
        };
    }

    // A tap ends the edit of a focused InputField elsewhere, as Unity's selection change does.
    static void Unfocus(GameObject except)
    {
        if (focused == null) return;
        if (except != null && focused.gameObject == except) return;
        focused.DeactivateInputField();
        focused = null;
    }

    static void Click(string path)
    {
        var go = Resolve(path);
        Unfocus(go);
        var button = go.GetComponent<Button>();
        // A Button gets its onClick invoked directly, without the pointer down, up and click
        // events that Unity's EventSystem sends to it and to any other handlers on the object. A
        // Button that is inactive or not interactable prints a message here, where Unity would
        // ignore the tap without a word.
        if (button != null)
        {
            if (button.isActiveAndEnabled && button.IsInteractable()) button.onClick.Invoke();
            else Console.WriteLine("not interactable: " + path);
            return;
        }
        // Unlike Unity's input module, no pointer enter is sent to the object before the press.
        var data = Pointer(go);
        var down = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        var press = down ?? clickTarget;
        if (press == null) { Console.WriteLine("nothing to click: " + path); return; }
        data.pointerPress = press;
        data.eligibleForClick = true;
        ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
        if (clickTarget == press) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
        var field = press.GetComponent<InputField>();
        if (field != null && field.isFocused) focused = field;
    }

    static void TypeText(string path, string text)
    {
        var go = Resolve(path);
        var field = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>();
        if (field == null) { Console.WriteLine("no InputField: " + path); return; }
        if (!field.isActiveAndEnabled || !field.IsInteractable()) { Console.WriteLine("not interactable: " + path); return; }
        Unfocus(field.gameObject);
        field.Select();
        field.ActivateInputField();
        focused = field;
        field.text = text;
    }

    static void SelectOption(string path, string option)
    {
        var go = Resolve(path);
        var dropdown = go.GetComponent<Dropdown>() ?? go.GetComponentInChildren<Dropdown>();
        if (dropdown == null) { Console.WriteLine("no Dropdown: " + path); return; }
        if (!dropdown.isActiveAndEnabled || !dropdown.IsInteractable()) { Console.WriteLine("not interactable: " + path); return; }
        Unfocus(dropdown.gameObject);
        int index = dropdown.options.FindIndex(o => o.text == option);
        if (index < 0) index = dropdown.options.FindIndex(o => string.Equals(o.text, option, StringComparison.OrdinalIgnoreCase));
        if (index < 0 && !int.TryParse(option, out index)) index = -1;
        if (index < 0 || index >= dropdown.options.Count) { Console.WriteLine("no such option: " + option); return; }
        // The value is set directly and the dropdown's list is never opened, so no list item is
        // created or clicked, as it would be for a user's choice in Unity. Setting the value still
        // runs onValueChanged when the index differs from the current one.
        dropdown.value = index;
    }

    // begin drag, drag, pointer enter on the target (and its parents), drag over it, drop on it, end drag.
    static void Drag(string path, string targetPath)
    {
        var go = Resolve(path);
        Unfocus(null);
        var dragged = ExecuteEvents.GetEventHandler<IBeginDragHandler>(go) ?? ExecuteEvents.GetEventHandler<IDragHandler>(go);
        if (dragged == null) { Console.WriteLine("cannot drag: " + path); return; }
        var data = Pointer(go);
        var from = data.position;
        data.pointerDrag = dragged;
        data.pointerPress = dragged;
        // On a press, Unity sends pointer down and initializePotentialDrag, and it begins the drag
        // only once the pointer passes the drag threshold. Here the drag begins at once, and
        // neither of those events is sent.
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
        // The target is looked up once the drag has begun, as the user sees it (a bin the drag shows).
        var target = TryResolve(targetPath);
        if (target == null) { ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler); Headless.Frame(); throw new ArgumentException("no such object: " + targetPath); }
        var to = (Vector2)target.transform.position;
        data.dragging = true;
        data.position = to;
        data.delta = to - from;
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
        Headless.Frame();

        // Enter goes to the target and each parent that is not also a parent of the dragged object.
        data.Reset();
        data.delta = Vector2.zero;
        data.pointerEnter = target;
        data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = to };
        for (var t = target.transform; t != null; t = t.parent)
        {
            if (go.transform.IsChildOf(t)) break;
            ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        }
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
        Headless.Frame();

        data.Reset();
        // On release, Unity sends pointer up to the pressed object before the drop, and it sends
        // pointer exit as the pointer leaves objects. Here neither is sent, so handlers that wait
        // for them do not run during a drag.
        var dropped = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.dropHandler);
        if (dropped == null) Console.WriteLine("no drop handler: " + targetPath);
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
        data.dragging = false;
        Headless.Frame();
    }

    static void Show()
    {
        var scenes = new List<string>();
        for (int i = 0; i < SceneManager.sceneCount; i++) scenes.Add(SceneManager.GetSceneAt(i).name);
        Console.WriteLine("scenes: " + string.Join(", ", scenes));
        if (GameController.PopUps != null)
            Console.WriteLine("popups: " + (GameController.PopUps.Count == 0 ? "(none)" : string.Join(", ", GameController.PopUps.Where(p => p != null).Select(p => p.name))));
        var objects = ActiveObjects().ToList();
        var paths = objects.Select(PathOf).ToList();
        for (int i = 0; i < objects.Count; i++)
        {
            var what = Describe(objects[i]);
            if (what.Length == 0) continue;
            var path = paths[i];
            int same = 0, nth = 0;
            for (int j = 0; j < paths.Count; j++)
                if (paths[j] == path) { same++; if (j <= i) nth++; }
            Console.WriteLine((same > 1 ? path + "#" + nth : path) + ": " + what);
        }
    }

    static string Describe(GameObject go)
    {
        var parts = new List<string>();
        foreach (var c in go.GetComponents<Component>())
        {
            if (c is Behaviour b && !b.enabled) continue;
            switch (c)
            {
                case Text t: parts.Add("Text " + Quote(t.text)); break;
                case TMP_Text t: parts.Add("TMP " + Quote(t.text)); break;
                case TextMesh t: parts.Add("TextMesh " + Quote(t.text)); break;
                case InputField f: parts.Add("InputField " + Quote(f.text) + State(f) + (f.isFocused ? " focused" : "")); break;
                case Dropdown d:
                    parts.Add("Dropdown " + d.value + " " + Quote(d.captionText != null ? d.captionText.text : "") + State(d)
                        + " [" + string.Join("|", d.options.Select(o => o.text)) + "]");
                    break;
                case Slider s: parts.Add("Slider " + Num(s.value)); break;
                case Toggle t: parts.Add("Toggle " + (t.isOn ? "on" : "off") + State(t)); break;
                case Button bt: parts.Add("Button" + (bt.IsInteractable() ? " interactable" : " not interactable")); break;
            }
        }
        if (go.GetComponent<Renderer>() != null || go.GetComponent<Collider>() != null || go.GetComponent<Collider2D>() != null
            || go.GetComponent<Rigidbody>() != null || go.GetComponent<Rigidbody2D>() != null)
        {
            var p = go.transform.position;
            parts.Add("at (" + Num(p.x) + ", " + Num(p.y) + ", " + Num(p.z) + ")");
        }
        return string.Join("; ", parts);
    }

    static string State(Selectable s) { return s.IsInteractable() ? "" : " not interactable"; }

    static string Num(float f) { return Math.Round(f, 2).ToString(CultureInfo.InvariantCulture); }

    static string Quote(string s)
    {
        var sb = new StringBuilder("\"");
        foreach (var ch in s ?? "")
            sb.Append(ch == '\n' ? "\\n" : ch == '\r' ? "" : ch == '"' ? "\\\"" : ch.ToString());
        return sb.Append('"').ToString();
    }
}
