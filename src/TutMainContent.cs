using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TutMainContent : MonoBehaviour
{
    #region Public Fields

    public static TutMainContent Instance;
    
    public Text outputTxt;
    public Text errorTxt;

    public GameObject playBtn;
    public GameObject wrapper;
    public GameObject codeLineNumbersHolder;
    public GameObject codeLineTxt;
    public GameObject introMessage;
    public GameObject codeElementHolder;
    private GameObject codeElementHolderObj;
    
    [HideInInspector]
    public string typedCode = "";
    #endregion

    #region Awake
    /* Starts at the beginning and initializes global variables */
    void Awake()
    {
        Instance = this;
    }
    #endregion

    #region Code compile

    // Compiling the given code and giving feedback about its correctness 
    public void ContentForCompiler()
    {
        if (TutTutorialManager.instance.tutoralIndex == 8)
        {
            TutTutorialManager.instance.TriggerNextEvent();
        }
        TutRobot.Instance.ResetPath();
        typedCode = "";

        // reading all code lines from content holder and save it in one string
        foreach (InputField txt in this.GetComponentsInChildren<InputField>())
        {
            // get all InputField exept the one used as placeholder for "Type something"
            if (txt.name != "Placeholder" && txt.transform.parent.name != "CodeLineNumber")
            {
                // Each line is prefixed with spaces according to how deeply it is nested, because
                // Python reads structure from indentation.
                typedCode += GetIndent(txt.textComponent) + txt.text + "\n";
            }
        }

        // run the python script via the python environment
        string[] result = PythonBase.Instance.Run(typedCode);
        // Both panels are cleared first so no old output or error remains shown.
        outputTxt.text = errorTxt.text = "";
        if (result[0] == "true")
        {
            playBtn.SetActive(true);
            outputTxt.text = result[1];

            UnityEngine.Debug.Log("Jetzt sollts dann auf den play button zeigen gö");
            TutTutorialManager.instance.setArrow("Compile", "bottomLeft");
            TutTutorialManager.instance.tutorialArrow.SetActive(true);
            GameObject.Find("Compile").GetComponent<Button>().interactable = true;
        }
        else
        {
            playBtn.SetActive(false);
            errorTxt.text = result[1];
        }
    }
    #endregion

    #region Other Methods


    /// <summary>
    /// Run the assembled code in the script controled robot in the playground.
    /// </summary>
    public void RunOnRobot()
    {
        ToggleMenu();
        TutRobot.Instance.Run();
    }


    /// <summary>
    /// Looks up the text of the code block at the given index.
    /// </summary>
    /// <param name="currentObj">Current position in the code block tree.</param>
    /// <param name="newIndex">index in the code block list for the next element.</param>
    public void AddRedSeparator(Transform currentObj, int newIndex)
    {
        Text currentText = currentObj.parent.GetChild(newIndex).GetComponentInChildren<Text>();

    }



    /// <summary>
    /// Updates the code area and removes the old code line numbers.
    /// </summary>
    /// <param name="delete">Delete the rendered code numbers, when in play mode.</param>
    public void SetLineNumbers(bool delete)
    {
        // find all code line texts
        InputField[] inputFields = this.gameObject.GetComponentsInChildren<InputField>();

        List<InputField> codeLines = new List<InputField>();
        foreach (InputField txt in inputFields)
        {
            if (!delete)
            {
                codeLines.Add(txt);
            }

            // expand content field
            if (txt.transform.parent.parent.name == "Content")
            {
                TutDropZone[] dropList = txt.transform.parent.parent.GetComponentsInChildren<TutDropZone>();

                RectTransform currentRect = txt.transform.parent.parent.GetComponent<RectTransform>();
                int nestingWeight = dropList.GetLength(0) - 1;

                currentRect.sizeDelta = new Vector2(180 + (nestingWeight) * 50, currentRect.rect.height);
            }
        }

        // The intro message only shows when the code area has no lines.
        if (codeLines.Count > 0)
        {
            introMessage.SetActive(false);
        }
        else
        {
            introMessage.SetActive(true);
        }


        // delete all old line numbers
        foreach (Transform child in codeLineNumbersHolder.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Calculates the current indent for the current code looking at its "Content parent".
    /// </summary>
    /// <returns>Indent for the current code as string.</returns>
    public string GetIndent(Text t)
    {
        string indent = "";
        int indentCount = 0;
        // Adds three spaces for each ancestor named "Content". Example: a line two blocks deep
        // gets six spaces.
        for (Transform tr = t.transform; tr.parent != null; tr = tr.parent.transform)
        {
            if (tr.name == "Content") //indent only for those words:
            {
                indent += "   "; //replace with the characters and count you want;

                indentCount += 1;
            }
        }

        return indent;
    }

    /// <summary>
    /// Toggle the code check mode / play mode in tutorial.
    /// </summary>
    public void ToggleMenu()
    {
        // Steps 6, 7 and 10 hook tutorial progress into the toggle. Step 10 also locks every
        // button except CodeBtn, so the learner has to go back and fix the code.
        if (TutTutorialManager.instance.tutoralIndex == 6)
        {
            TutTutorialManager.instance.tutorialArrow.SetActive(true);
            TutTutorialManager.instance.TriggerNextEvent();
            // show code area - for code playground
            wrapper.SetActive(!wrapper.activeSelf);
        }
        else if (TutTutorialManager.instance.tutoralIndex == 7)
        {
            wrapper.SetActive(!wrapper.activeSelf);
            TutTutorialManager.instance.tutorialArrow.SetActive(true);
            TutTutorialManager.instance.TriggerNextEvent();
        }
        else if (TutTutorialManager.instance.tutoralIndex == 10)
        {
            wrapper.SetActive(!wrapper.activeSelf);
            GameObject.Find("CodeBtn").GetComponent<Button>().interactable = true;
            TutTutorialManager.instance.setArrow("CodeBtn", "bottomRight");
            TutTutorialManager.instance.tutorialArrow.SetActive(true);
            GameObject.Find("Play").GetComponent<Button>().interactable = false;
            GameObject.Find("Compile").GetComponent<Button>().interactable = false;
            GameObject.Find("OpenCloseBtn").GetComponent<Button>().interactable = false;
        }
        else
        {
            // show code area - for code playground
            wrapper.SetActive(!wrapper.activeSelf);
        }
    }
    #endregion
}
