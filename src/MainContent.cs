using Assets.WebServices.Models.Request;
using Assets.WebServices.Models.WebSocket;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns the code editor panel: builds source text from the input fields, runs it, records each run
/// and keeps the line numbers, indentation and red cursor marker in step with the hierarchy.
/// </summary>
public class MainContent : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so other components must not read it before this object has woken.
    /// </summary>
    public static MainContent Instance;
    public Text outputTxt;
    public Text errorTxt;
    public GameObject playBtn;

    public GameObject wrapper;
    public GameObject codeLineNumbersHolder,codeLineTxt;
    public GameObject introMessage;
    // For adding/removing code blocks
    [HideInInspector]
    public String typedCode="";
    public GameObject codeElementHolder;
    private GameObject codeElementHolderObj;
    void Awake()
    {
        Instance = this;
    }

  
    /// <summary>
    /// Order matters: the robot path is cleared before running so the sequence recorded below
    /// belongs only to this run.
    /// </summary>
    public void ContentForCompiler()
    {
        // Reset the robot path
        Robot.Instance.ResetPath();
        typedCode = "";
        RemoveRedSeparator();

        // Children are read in hierarchy order, so sibling order of the code elements decides line
        // order in the program.
        foreach(var input in GetComponentsInChildren<InputField>())
        {
            // Line number fields live under CodeLineNumber and must be skipped, or the numbers
            // would be compiled as code.
            if (input.name!="Placeholder" && input.transform.parent.name != "CodeLineNumber")
            {
                typedCode += GetIndent(input.textComponent) + input.textComponent.text + "\n";
            }
        }

        var result = PythonBase.Instance.Run(typedCode);

        outputTxt.text = errorTxt.text = "";
        // Run returns a pair: index 0 is the string "true" on success, index 1 is the output or
        // the error text.
        if (result[0] == "true")
        {
            playBtn.SetActive(true);
            outputTxt.text = result[1];

            // In multiplayer only code that ran without error is shared with the lobby.
            if (PlaygroundManager.Instance.isMultiplayer()) {
                PlaygroundManager.Instance.SetOwnCodeForMultiplayer(typedCode);
            }
        }
        else
        {
            playBtn.SetActive(false);
            errorTxt.text = result[1];
        }

        // Save the code and the status so we can show it later to the developer
        Run newRun = new Run();
        newRun.Code = typedCode;
        // Any first value other than "true" counts as an error.
        newRun.Error = result[0] != "true";
        newRun.Output = result[1];
        newRun.Time = DateTime.UtcNow.ToString();
        // Save when the runner is runned and the robot how did the sequence
        foreach (var step in Robot.Instance.path)
        {
            // Each path step is followed by a space, so three steps give "a b c " with a trailing
            // space.
            newRun.RobotSequences += step.ToString() + " ";
        }

        // Add the code and the output to the practice response
        PracticeManager.Instance.practiceResponse.Runs.Add(newRun);

    }
    public void RunOnRobot()
    {
        // Logs a menu toggle as a side effect, so every robot run also adds an InterfaceButton
        // entry.
        ToggleMenu();
        playBtn.SetActive(false);


        // In multiplayer the robot is not run locally; the code update is sent and the method
        // returns.
        if (PlaygroundManager.Instance.isMultiplayer()) { 
            PlaygroundManager.Instance.SendMyCodeUpdate();
            return;
        }


      
        Robot.Instance.Run();
    }
   
    public void RemoveRedSeparator()
    {
        foreach (var text in GetComponentsInChildren<Text>())
        {
            if (text.text.Contains(Keyboard.Instance.redSeparator))
            {
                text.text = text.text.Replace(Keyboard.Instance.redSeparator, "");
            }
        }
    }
    /// <summary>
    /// Returns the Text holding the red marker, or null if none; with remove set, the marker is
    /// stripped from every Text before returning.
    /// </summary>
    public Transform FindRedSeparator(bool remove)
    {
        foreach (var text in GetComponentsInChildren<Text>())
        {
            if (text.text.Contains(Keyboard.Instance.redSeparator))
            {
                if(remove)
                    RemoveRedSeparator();
                return text.gameObject.transform;
            }
        }
        return null;
    }
    /// <summary>
    /// Moves the cursor marker into the sibling at newIndex, making it the field the keyboard types
    /// into.
    /// </summary>
    public void AddRedSeparator(Transform currentObj, int newIndex)
    {
        // Attach the redSeparator char to the new code element the user is in
        var newInput = currentObj.parent.GetChild(newIndex).GetComponentInChildren<Text>();
        Keyboard.Instance.inputField = newInput;
        Keyboard.Instance._text = newInput.text + Keyboard.Instance.redSeparator;
        Keyboard.Instance.inputField.text = Keyboard.Instance._text;
    }
    public void SetLineNumbers(bool delete)
    {
        var inputFields = gameObject.GetComponentsInChildren<InputField>();
        var codeLines = new List<InputField>();
        // Iterate through all the input fields and ignore the ones that has red char in it
        foreach (var input in inputFields)
        {
            // With delete false every field is counted; with delete true a field holding only the
            // red marker is left out of the numbering.
            if(!delete || (delete && input.text != Keyboard.Instance.redSeparator) || (!delete && input.text == Keyboard.Instance.redSeparator))
                codeLines.Add(input);
            // Widen the area if a statement is in another statement
            if (input.transform.parent.parent.name == "Content")
            {
                var dropZones = input.transform.parent.parent.GetComponentsInChildren<DropZone>();
                var rect = input.transform.parent.parent.GetComponent<RectTransform>();
                var nestingWeight = dropZones.GetLength(0) - 1;
                rect.sizeDelta = new Vector2(180 + (nestingWeight * 50), rect.rect.height);
            }
        }
        // Message that explains the user how to start to write code
        if (codeLines.Count > 0)
        {
            introMessage.SetActive(false);
        }
        else
        {
            introMessage.SetActive(true);
        }
        // Remove all the numbers to redraw them
        foreach (Transform child in codeLineNumbersHolder.transform)
        {
            Destroy(child.gameObject);
        }
        var counter = 0;
        foreach (var codeLine in codeLines)
        {

            var line=Instantiate(codeLineTxt, new Vector3(0, 0, 0), Quaternion.identity, codeLineNumbersHolder.transform).GetComponent<Text>();
            line.text = (counter + 1).ToString();
            counter++;
        }
    }

    /// <summary>
    /// Adds three spaces for every ancestor named Content up to the root, so a line two blocks deep
    /// gets six spaces.
    /// </summary>
    public string GetIndent(Text t)
    {
        string indent = "";
        // Orginal parent of the code line
        Transform parent = t.transform;
        int numberOfParentLoops = 0;
        while (parent.parent != null)
        {
            // If the parent has more then one relative we have to ident more based on that and also incemenet the number of parent loop so we can break the loop
            if (parent.name == "Content")
            {
                indent += "   ";
                numberOfParentLoops++;
            }
            parent = parent.parent.transform;
        }
        return indent;
    }

    public void ToggleMenu()
    {

        // Spectators in multiplayer always get the menu hidden instead of toggled.
        if (PlaygroundManager.Instance.isMultiplayer() && PlaygroundManager.UserRole == RobotMissionClientType.Spectator)
        {
            wrapper.SetActive(false);
        }
        else
        {
            wrapper.SetActive(!wrapper.activeSelf);
        }
        // Each toggle is logged with a UTC timestamp for the teacher report.
        PracticeManager.Instance.practiceResponse.InterfaceButton.Add(DateTime.UtcNow.ToString());

     
      
       
    }

    /// <summary>
    /// Deletes the element holding the cursor and moves the cursor to the previous sibling, or to
    /// the next one when the first element is removed.
    /// </summary>
    public void RemoveCodeBlock()
    {
        // Get the code element, that the user is rn in
        var currentObj = (FindRedSeparator(false) ?? Keyboard.Instance.inputField.transform).parent;
        // The new code element will be sicling index - 1, also check out the AddRedSeparator method for this solution
        int newIndex = currentObj.GetSiblingIndex() - 1;
        // That means that the user wants to delete the first element
        if (newIndex < 0)
        {
            // Need at least two code elements to make a remove that doesn't mess up the hierarchy and positioning
            if (currentObj.parent.childCount <= 1)
                return;
            // For positioning
            newIndex = currentObj.GetSiblingIndex() + 1;
            AddRedSeparator(currentObj, newIndex);
            Destroy(currentObj.gameObject);
            return;
        }
        AddRedSeparator(currentObj, newIndex);
        Destroy(currentObj.gameObject);
    }
    public void AddCodeBlock()
    {
        // The new element is created under this object's parent and then moved under the cursor
        // element's parent.
        codeElementHolderObj=Instantiate(codeElementHolder, new Vector3(0, 0, 0), Quaternion.identity, transform.parent);
        var currentObj = (FindRedSeparator(true) ?? Keyboard.Instance.inputField.transform).parent;
        // Remove the red char from the orginal element
        var currentIndex = currentObj.GetSiblingIndex();
        codeElementHolderObj.transform.parent = currentObj.parent;
        // Placed right after the element holding the cursor, so the new line appears below it.
        codeElementHolderObj.transform.SetSiblingIndex(currentIndex+1);
        // Put the red char to the new element
        var internalCode = codeElementHolderObj.GetComponentsInChildren<Text>();
        // Clears prefab text so only the marker ends up in the new line.
        internalCode[0].text = ""; //Excess space removal 
        Keyboard.Instance.inputField = internalCode[0];
        Keyboard.Instance._text = internalCode[0].text + Keyboard.Instance.redSeparator;
        Keyboard.Instance.inputField.text = Keyboard.Instance._text;
    }

}
