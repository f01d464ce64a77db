/*
 * Builds a small tutorial grid level and decides what happens when the robot finishes a run. Awake
 * publishes the static Instance and allocates a 15 by 15 grid of field types. Start hands the
 * robot to the Python scope and locks the code, output, open/close and play buttons. After short
 * delays it fires the first tutorial event and marks the player, disk and box cells. The robot
 * calls CheckStatus when its path runs out: a reached finish advances the tutorial, and otherwise
 * a used-up constraint shows a failure pop-up.
 */
using Assets.WebServices.Models.Request;
using IronPython.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutPlaygroundManager : MonoBehaviour
{
    /// <summary>
    /// Selects which limits CheckStatus enforces; TmeAttempts fails as soon as either attempts or
    /// time reaches zero.
    /// </summary>
    public Constraints constraint;
    public enum Constraints
    {
        None,
        Attempts,
        Time,
        TmeAttempts,
    }
    /// <summary>
    /// Remaining attempts, set at start by TutPracticeManager; Attempt decrements it but never
    /// takes it below zero.
    /// </summary>
    public int attempts;
    public float time;
    public GameObject constraintsAttempts;
    public GameObject constraintsTime;
    public GameObject objectiveText;
    public GameObject disk,
        box,
        coin,
        hiddenField;
    public int numberOfBoxes;
    public int numberOfCoins;
    public int numberOfHidden;
    public int coinsCollected;
    /// <summary>
    /// Text components under constraintsAttempts in hierarchy order; Attempt writes the remaining
    /// count into the second one, so at least two must exist.
    /// </summary>
    private Text[] constraintsAttemptsTxt;
    private Text[] constraintsTimeTxt;
    /// <summary>
    /// When true, CheckStatus advances the tutorial instead of checking constraints.
    /// </summary>
    private bool finishReached = false;

    public static TutPlaygroundManager Instance;
    public List<GameObject> disabledCoins;
    /// <summary>
    /// Counts every run, even once attempts reach zero, and is passed to PrepareResponse on
    /// failure.
    /// </summary>
    private int performedAttempts;
    private  bool[,] field ;
    /// <summary>
    /// Indexed [column, row] to match the robot's coordinate table, where index 7 is world position
    /// 0 on both axes.
    /// </summary>
    public FieldType.FieldTypes[,] fieldType;

    public bool testing;
    private void Awake()
    {
        Instance = this;
        // Allocated in Awake so it exists before any Start method, including the robot's FieldType
        // queries, reads or writes it.
        fieldType = new FieldType.FieldTypes[15,15];
    }
    void Start()
    {
        // Overrides any Inspector value, so the branch below always starts the tutorial.
        testing = false;


        //tutorial manager
        var tutManager = GameObject.Find("TutorialManager");

        // Exposes the robot singleton, already set in its own Awake, to the Python scope under the
        // name robot.
        PythonBase.Instance.Scope.SetVariable("robot", TutRobot.Instance);

        constraintsAttemptsTxt = constraintsAttempts.GetComponentsInChildren<Text>();
        StartCoroutine(CallPositioning());

        if (!testing)
        {
            StartCoroutine(StartTutorial());

        }

    }
    /// <summary>
    /// Each named object must exist and carry a Button, or the lookups throw; the tutorial's first
    /// event fires 0.2 s after the buttons are locked.
    /// </summary>
    IEnumerator StartTutorial()
    {

        var button = GameObject.Find("CodeBtn").GetComponent<Button>();
        button.interactable = false;
        var outBtn = GameObject.Find("OutputBtn").GetComponent<Button>();
        outBtn.interactable = false;
        var closeBtn = GameObject.Find("OpenCloseBtn").GetComponent<Button>();
        closeBtn.interactable = false;
        var playBtn = GameObject.Find("Play").GetComponent<Button>();
        playBtn.interactable = false;
        yield return new WaitForSeconds(0.2f);
        TutTutorialManager.instance.TriggerNextEvent();
    }
    /// <summary>
    /// A reached finish takes priority over every constraint. Under Attempts, Time or TmeAttempts,
    /// a count at or below zero shows the Failed pop-up and reports result 0 with the attempts
    /// performed; with None, or while limits remain, nothing happens.
    /// </summary>
    public void CheckStatus()
    {
        if (finishReached)
        {
            TutTutorialManager.instance.TriggerNextEvent();
            return;
        }

        if (constraint == Constraints.Attempts && attempts <= 0)
        {
            GameController.Instance.InstantiatePopUp("Failed");
            TutPracticeManager.Instance.PrepareResponse(0, performedAttempts);
            return;
        }
        if (constraint == Constraints.Time && time <= 0)
        {
            GameController.Instance.InstantiatePopUp("Failed");
            TutPracticeManager.Instance.PrepareResponse(0, performedAttempts);
            return;
        }
        if (constraint == Constraints.TmeAttempts)
        {
            if (attempts <= 0 || time <= 0)
            {
                GameController.Instance.InstantiatePopUp("Failed");
                TutPracticeManager.Instance.PrepareResponse(0, performedAttempts);
                return;
            }
        }
    }

    /// <summary>
    /// Ignores spaces, newlines and case, so "Hello World" and "helloworld" compare equal.
    /// </summary>
    bool CompareStrings(string solutionText, string outputText)
    {
        solutionText = solutionText.Replace(Environment.NewLine, "").Replace(" ", "");
        outputText = outputText.Replace(Environment.NewLine, "").Replace(" ", "");

        return solutionText.ToLower() == outputText.ToLower();
    }

    public void FinishReached(bool status)
    {
        finishReached = status;
    }

    /// <summary>
    /// Waits 0.1 s, then marks the player's start cell [7,13] (world z -12) before placing the disk
    /// and box.
    /// </summary>
    IEnumerator CallPositioning()
    {




        yield return new WaitForSeconds(0.1f);
        fieldType[7, 13] = FieldType.FieldTypes.Player;
        PositionDisk();
        PopulateFields();
    }


    /// <summary>
    /// Cell [7,10] maps through the coordinate table to x 0 and z -6 (index 10 gives 6, negated),
    /// so the box copy is placed there, keeping the template's height.
    /// </summary>
    public void PopulateFields()
    {
        
        int column = 7;

        fieldType[column, 10] = FieldType.FieldTypes.Box;
        GameObject boxClone = Instantiate(box);
        Vector3 pos = boxClone.transform.position;
        pos.x = 0;
        pos.z = -6;
        boxClone.transform.position = pos;
        boxClone.SetActive(true);
       
    }

    /// <summary>
    /// Begins a run: restores coins hidden last run and resets the count, counts the run, and
    /// spends one attempt if any remain. Example: attempts 1 becomes 0, and a further call leaves 0
    /// but still raises performedAttempts.
    /// </summary>
    public void Attempt()
    {
        Instance.coinsCollected = 0;
        Instance.ReactiveCoins();

        performedAttempts += 1;
        if (attempts > 0)
        {
            attempts -= 1;
        }
        constraintsAttemptsTxt[1].text = attempts.ToString();
    }

    /// <summary>
    /// Cell [7,7] is world x 0, z 0, the grid centre; the disk keeps its height.
    /// </summary>
    private void PositionDisk()
    {
        fieldType[7, 7] = FieldType.FieldTypes.Disk;
       
        Vector3 pos = disk.transform.position;
        pos.x = 0;
        pos.z = 0; 
        disk.transform.position = pos;
    }

    /// <summary>
    /// Remembers the hidden coin so ReactiveCoins can show it again on the next attempt.
    /// </summary>
    public void InactiveCoin(GameObject coin)
    {
        disabledCoins.Add(coin);
        coin.SetActive(false);
    }
    public void ReactiveCoins()
    {
        foreach (GameObject c in disabledCoins)
        {
            c.SetActive(true);
        }
        disabledCoins.Clear();
    }

    /// <summary>
    /// Picks a row by difficulty: below 50 gives 10 to 13, 50 to 79 gives 5 to 9, 80 and above
    /// gives 0 to 4, since the integer Random.Range excludes its maximum.
    /// </summary>
    private int AdjustY()
    {
        int row;
        if (TutPracticeManager.Instance.practiceTask.Difficulty < 50)
        {
            row = UnityEngine.Random.Range(10, 14);
        }
        else if (TutPracticeManager.Instance.practiceTask.Difficulty >= 50 && TutPracticeManager.Instance.practiceTask.Difficulty < 80)
        {
            row = UnityEngine.Random.Range(5, 10);
        }
        else
        {
            row = UnityEngine.Random.Range(0, 5);
        }
        return row;
    }

}
