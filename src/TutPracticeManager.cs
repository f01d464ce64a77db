/*
 * Holds the tutorial's task and answer state and configures which code blocks are offered. Awake
 * publishes the static Instance and marks it active. Start creates an empty answer, gives
 * TutPlaygroundManager a random attempt budget and shows it, then SetData writes a fixed objective
 * and leaves only the up block enabled. Network callbacks retry a failed task request and return
 * to the previous screen after a submit. addEmptyCodeBlock and setCodeOrder add a blank line to
 * the script area, keep emptyLine last and advance the tutorial at step 3.
 */
using Assets.WebServices;
using Assets.WebServices.Models;
using Assets.WebServices.Models.Request;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutPracticeManager : MonoBehaviour
{

    [HideInInspector]
    public PracticeTask practiceTask;
    public Text objectiveText, attemptsText, outputText;
    public GameObject printObj, varObj, ifObj, forObj, upObj, rightObj, downObj, leftObj, emptyLine;
    public static TutPracticeManager Instance;
    /// <summary>
    /// Static flags that outlive the component; OnDisable clears both, and OnSubmitCompleted also
    /// clears isActive.
    /// </summary>
    public static bool isAdaptive;
    public static bool isActive;

    /// <summary>
    /// Created in Start; TutTabs appends a Tab entry to its Tabs list on every tab switch.
    /// </summary>
    [HideInInspector]
    public AnswerPracticeTask practiceResponse;

    public string selectedButton;

    private void Awake()
    {
        Instance = this;
        isActive = true;
    }

    void Start()
    {

        practiceResponse = new AnswerPracticeTask();
        // The integer Random.Range excludes its upper bound, so the budget is 6 to 9.
        TutPlaygroundManager.Instance.attempts = UnityEngine.Random.Range(6, 10);
        attemptsText.text = TutPlaygroundManager.Instance.attempts.ToString();

        //tutorial manager
        TutTutorialManager tutorialManager = (TutTutorialManager)GameObject.Find("TutorialManager").GetComponent(typeof(TutTutorialManager));


        SetData();


    }


    /// <summary>
    /// The request is started before the 2 s wait, so the wait only delays the end of this
    /// coroutine, not the request.
    /// </summary>
    IEnumerator GetPracticeTask()
    {
        StartCoroutine(PlayerData.Instance.MobileServices.GetPracticeTask(PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].SkillId, OnRequestCompleted));
        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// The response is parsed before the error check; each error starts a fresh request through
    /// GetPracticeTask.
    /// </summary>
    private void OnRequestCompleted(Response response)
    {
        practiceTask = response.TryParseJson<PracticeTask>();

        if (!response.IsError)
        {
            ConnectingToServer.Close();
            SetData();
        }
        else
        {
            StartCoroutine(GetPracticeTask());
        }
    }

    /// <summary>
    /// Up is the only block left enabled; all seven others are hidden.
    /// </summary>
    public void SetData()
    {
       
        objectiveText.text = "Play throught the tutorial level!";

        printObj.SetActive(false);
        varObj.SetActive(false);
        ifObj.SetActive(false);
        forObj.SetActive(false);
        upObj.SetActive(true);
        rightObj.SetActive(false);
        downObj.SetActive(false);
        leftObj.SetActive(false);


    }

    public void PrepareResponse(int result, int attempts)
    {
        

    }



    /// <summary>
    /// Marks the manager inactive whatever the outcome, and goes back through GameController only
    /// while the connection overlay is active.
    /// </summary>
    private void OnSubmitCompleted(Response response)
    {
        if (!response.IsError)
        {
            Debug.Log("OnSubmitCompleted:true");
        }
        else
        {
            Debug.Log("OnSubmitCompleted:false");
        }
        isActive = false;
        if (ConnectingToServer.isActive)
        {
            GameController.Instance.BackButton();
        }
    }

    void OnDisable()
    {
        isAdaptive = false;
        isActive = false;
    }

    /// <summary>
    /// Uses whichever TutDraggable FindObjectOfType returns to create an "emptyLine" block under
    /// MainContent; if none exists it only logs, and setCodeOrder runs either way.
    /// </summary>
    public void addEmptyCodeBlock()
    {
        var mainContent = GameObject.Find("MainContent");

        var tutDraggable = (TutDraggable)FindObjectOfType(typeof(TutDraggable));
        
        if (tutDraggable)
        {
            tutDraggable.parentToReturnTo = mainContent.transform;
            tutDraggable.createCodeText("emptyLine");
        }
        else Debug.Log("Could not add empty codeblock");

        setCodeOrder();
    }

    /// <summary>
    /// Moves emptyLine after all its siblings, then advances the tutorial only while it is at step
    /// 3.
    /// </summary>
    public void setCodeOrder()
    {
        if (emptyLine)
        {
            emptyLine.transform.SetAsLastSibling();
            
        }
        if(TutTutorialManager.instance.tutoralIndex == 3)
        {
            TutTutorialManager.instance.TriggerNextEvent();
        }
    }

}
