/*
 * Runs a robot practice task scene. Start seeds the code area with an empty line and picks an
 * attempt budget. It then gets a task from the server in adaptive mode, or the player's current
 * practice task on the practice map; anywhere else it loads none and shows only a generic
 * objective. SetData turns the task's flags into visible code blocks, and PrepareResponse later
 * packs the run into an answer sent to the server. The static isAdaptive and isActive flags carry
 * state between scenes and are cleared again in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PracticeManager : MonoBehaviour
{
    public Text objectiveText;
    public Text attemptsText;
    public Text outputText;
    public GameObject printObj;
    public GameObject varObj;
    public GameObject ifObj;
    public GameObject forObj;
    public GameObject upObj;
    public GameObject rightObj;
    public GameObject downObj;
    public GameObject leftObj;
    public GameObject emptyLine;
    public GameObject hintBtn;
    public GameObject waitObj;
    public GameObject signalObj;

    /// <summary>
    /// Set to the last instance that woke; other scripts reach this scene's manager through it.
    /// </summary>
    public static PracticeManager Instance;
    public static bool isAdaptive;
    public static bool isActive;

    public string selectedButton;

    /// <summary>
    /// Null until a task is loaded; SetData does nothing while it is null.
    /// </summary>
    [NonSerialized]
    public Assets.WebServices.Models.PracticeTask practiceTask;
    [HideInInspector]
    public Assets.WebServices.Models.Request.AnswerPracticeTask practiceResponse;
    private void Awake()
    {
        Instance = this;
        isActive = true;
    }

    private void Start()
    {
        addEmptyCodeBlock();
        practiceResponse = new Assets.WebServices.Models.Request.AnswerPracticeTask();

        // Unity's integer Random.Range excludes its upper bound, so the budget is 6 to 9 attempts.
        PlaygroundManager.Instance.attempts = UnityEngine.Random.Range(6, 10);
        attemptsText.text = PlaygroundManager.Instance.attempts.ToString();

        if (isAdaptive)
        {
            GameController.Instance.InstantiatePopUp(PopUpType.ConnectingToServer.ToString());
            // practiceTask is still null here, so the SetData call at the end of Start returns
            // early and OnRequestCompleted fills the UI once the reply arrives.
            StartCoroutine(GetPracticeTask());
        }
        else
        {
            if(GameController.currentScreen != Screens.PracticeMap)
                objectiveText.text = "Reach the finish line in " + PlaygroundManager.Instance.attempts.ToString() + " attempts.";
            else
            {
                practiceTask = PlayerData.Instance.GetCurrentPracticeTask();
            }
        }
        GameObject.Find("PlayerName").GetComponent<Text>();
        SetData();
    }

    IEnumerator GetPracticeTask()
    {
        // The request runs in its own coroutine and reports to OnRequestCompleted; this coroutine
        // only waits two seconds and ends.
        StartCoroutine(PlayerData.Instance.MobileServices.GetPracticeTask(PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].SkillId, OnRequestCompleted));

        yield return new WaitForSeconds(2f);
    }

    private void OnRequestCompleted(Assets.WebServices.Response response)
    {
        practiceTask = response.TryParseJson<Assets.WebServices.Models.PracticeTask>();
        Debug.Log(JsonUtility.ToJson(practiceTask));

        // On an error a new request starts at once and the connecting pop-up stays open, repeating
        // until one succeeds.
        if (!response.IsError)
        {
            ConnectingToServer.Close();

            SetData();
        }
        else
            StartCoroutine(GetPracticeTask());
    }
    public void SetData()
    {
        if (practiceTask == null)
            return;

        objectiveText.text = practiceTask.Description;
        // Each palette block is shown only if the task enables it, so a task offers just the
        // statements it lists.
        printObj.SetActive(practiceTask.PrintEnabled);
        varObj.SetActive(practiceTask.VarEnabled);
        ifObj.SetActive(practiceTask.IfEnabled);
        forObj.SetActive(practiceTask.ForEnabled);
        upObj.SetActive(practiceTask.UpEnabled);
        rightObj.SetActive(practiceTask.RightEnabled);
        downObj.SetActive(practiceTask.DownEnabled);
        leftObj.SetActive(practiceTask.LeftEnabled);
        waitObj.SetActive(practiceTask.WaitEnabled);
        signalObj.SetActive(practiceTask.SignalEnabled);
        // The hint button appears only when the task has a non-empty hint text.
        hintBtn.SetActive(practiceTask.Hints != null && practiceTask.Hints != "");
    }

    public void PrepareResponse(int result, int attempts)
    {
        // Reward scales with task difficulty, e.g. difficulty 3 gives 6 coins, plus 30 per coin
        // picked up on the map.
        int coins = practiceTask.Difficulty * 2;
        // The coins go straight onto the locally stored student; the server gets only the
        // difficulty part in Coins and the picked-up count in CollectedCoins.
        GameController.storage.student.Coins += coins + (30 * PlaygroundManager.Instance.coinsCollected);

        practiceResponse.Result = result.ToString();
        practiceResponse.Points = "0";
        // Whole seconds since the scene loaded, truncated.
        practiceResponse.SessionDuration = ((int)Time.timeSinceLevelLoad).ToString();
        // An empty output is sent as a dash, so the field is never blank.
        practiceResponse.Answer = string.IsNullOrEmpty(outputText.text) ? "-" : outputText.text;
        practiceResponse.Code = MainContent.Instance.typedCode;
        practiceResponse.Attempts = attempts.ToString();
        practiceResponse.PracticeTaskId = practiceTask.PracticeTaskId;
        practiceResponse.LearningId = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].LearningId;
        practiceResponse.StudentId = GameController.storage.student.StudentId;
        practiceResponse.Coins = coins.ToString();
        practiceResponse.CollectedCoins = PlaygroundManager.Instance.coinsCollected;
        practiceResponse.Log = GameController.storage.Log;
        practiceResponse.Log.Student = GameController.storage.student;
        practiceResponse.DiskPosition = Robot.Instance.transform.position.ToString();

        // Any non-zero result counts as passed; the OR means a pass unlocks the task and a later
        // fail never locks it again.
        int passed = result == 0 ? 0 : 1;
        PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].PracticalTasks[SkillsManager.practicalTaskIndex].Unlocked |= Convert.ToBoolean(passed);
        practiceResponse.TasksSolved = practiceResponse.GetPracticalTasksSolved();

        // The JSON is built before the stored log is cleared below, so the submitted text still
        // carries this session's entries.
        string json = JsonUtility.ToJson(practiceResponse);

        GameController.storage.Log.Logs.Clear();
        // The log restarts with a single entry naming the current screen.
        GameController.storage.Log.Logs.Add(new Assets.WebServices.Models.LogItem(GameController.currentScreen.ToString()));

        StartCoroutine(PlayerData.Instance.MobileServices.AnswerPracticeTask(json, OnSubmitCompleted));
        PlayerData.SkillTree.UpdateRequired = true;
    }

    private void OnSubmitCompleted(Assets.WebServices.Response response)
    {
        // isActive is cleared whether or not the submission succeeded.
        isActive = false;
    }

    private void OnDisable()
    {
        // Static flags outlive the scene, so the next scene is non-adaptive unless something sets
        // isAdaptive again.
        isAdaptive = false;
        isActive = false;
    }

    public void addEmptyCodeBlock()
    {
        GameObject mainContent; 
        mainContent = GameObject.Find("MainContent");
        Draggable draggableComponent;
        // Whichever Draggable is found first is used only to create the block, after its return
        // parent is pointed at MainContent.
        draggableComponent = (Draggable)FindObjectOfType(typeof(Draggable));
        if (draggableComponent)
        {
            draggableComponent.parentToReturnTo = mainContent.transform;
            draggableComponent.createCodeText("emptyLine");
        }
        else
        {
            Debug.Log("Could not add empty codeblock");
        }
        // Runs even when no block was added, so emptyLine still ends up last.
        setCodeOrder();
    }

    public void setCodeOrder()
    {
        // Keeps emptyLine at the bottom of its parent's children, below any code lines created
        // earlier.
        emptyLine.transform.SetAsLastSibling();
    }
}
