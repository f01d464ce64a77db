/*
 * Builds and runs a single question screen: shortly after Start it reads the current question from
 * QuestionnaireManager, shows its name and reward, creates one answer row per option, and then
 * removes the loading background. Submitting credits the reward and records the answered ID on the
 * stored student before the web request starts. OnSubmitCompleted then either undoes both and
 * re-enables the button, or destroys the question objects and asks for the next question. Skipping
 * adds the question to the skipped list and moves on the same way.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.WebServices;
using System;
using Assets.WebServices.Models;
using Assets.WebServices.Models.Request;
using SimpleJSON;
public class QuestionManager : MonoBehaviour
{
    /// <summary>
    /// Replaced with a fresh instance by each initQuestion. For every question type except 0,
    /// SubmitAnswer sends it as the answer after serializing it with JsonUtility.
    /// </summary>
    public GivenAnswers givenAnswers;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(initQuestion());
    }

    IEnumerator initQuestion()
    {
        // The rest of the setup waits 0.05 seconds after Start, so it reads currentQuestion and
        // finds the scene objects as they are at that point.
        yield return new WaitForSeconds(0.05f);
        givenAnswers = new GivenAnswers();
        Question question = QuestionnaireManager.Instance.currentQuestion;
        SetQuestionName(question.QuestionName);
        SetQuestionReward(question.Reward);
        // Types 1, 2 and 3 all build their rows the same way, and type 0 builds none. An unknown
        // type is only logged, and the name, the reward and the removal of the loading background
        // still happen.
        switch (question.QuestionType)
        {
            case 1:
                PopulateLikertScaleQuestion(question);
                break;
            case 2:
                PopulateChoiceQuestion(question);
                break;
            case 3:
                PopulateChoiceQuestion(question);
                break;
            case 0:
                // Do nothing
                break;
            default:
                Debug.Log("No suitable type of question found");
                break;
        }
        UnsetLoadingBackground();
    }

    public void ShowInformation()
    {
        // Types 2 and 3 share the same description pop-up.
        switch (QuestionnaireManager.Instance.currentQuestion.QuestionType)
        {
            case 0:
                GameController.Instance.InstantiatePopUp("OpenQuestionDescription");
                break;
            case 1:
                GameController.Instance.InstantiatePopUp("LikertScaleDescription");
                break;
            case 2:
                GameController.Instance.InstantiatePopUp("ChoiceQuestionDescription");
                break;
            case 3:
                GameController.Instance.InstantiatePopUp("ChoiceQuestionDescription");
                break;
            default:
                Debug.Log("No suitable type of question found");
                break;
        }
    }


    public void ConfirmSkipQuestion()
    {
        // Moving ConfirmSkip to the last sibling draws it above the rest of its parent's UI.
        // CancelSkipQuestion sets it back to index 0, which hides it behind them again.
        GameObject.Find("ConfirmSkip").transform.SetAsLastSibling();
    }

    public void SkipQuestion() {
        Question question = QuestionnaireManager.Instance.currentQuestion;
        // The Contains check stops the same ID from being added twice when a question is skipped
        // again.
        if (!GameController.storage.student.SkippedQuestionIDs.Contains(question.QuestionID))
        {
            GameController.storage.student.SkippedQuestionIDs.Add(question.QuestionID);
        }
        foreach (GameObject questionGameObject in GameObject.FindGameObjectsWithTag("Question"))
        {
            Destroy(questionGameObject);
        }
        
        QuestionnaireManager.Instance.showNextQuestion();
    }

    public void CancelSkipQuestion() {
        GameObject.Find("ConfirmSkip").transform.SetSiblingIndex(0);
    }

    public void SubmitAnswer() {
        // The button is re-enabled only when the answer fails; a repeated click cannot send a second
        // answer before the question objects are destroyed.
        GameObject.Find("Submit").GetComponent<Button>().interactable = false;
        AnswerQuestion answer = new AnswerQuestion();
        answer.QuestionID = QuestionnaireManager.Instance.currentQuestion.QuestionID;
        // int.Parse requires StudentId to be numeric text.
        answer.StudentID = int.Parse(GameController.storage.student.StudentId);
        answer.AnsweredFrom = 0;
        if (QuestionnaireManager.Instance.currentQuestion.QuestionType == 0)
        {
            // An open question's answer is the second Text component found under the first object
            // tagged AnswersWrapper.
            Text component = GameObject.FindGameObjectsWithTag ("AnswersWrapper") [0].
            GetComponentsInChildren<Text> ()[1];
            answer.Answer = component.text;
        }
        else
        {
            answer.Answer = JsonUtility.ToJson(givenAnswers);
        }
        AnswerList answerList = new AnswerList();
        answerList.answers.Add(answer);
        // The reward and the answered ID are recorded before the request is sent, and taken back
        // if it fails.
        GameController.storage.student.Crystalls += QuestionnaireManager.Instance.currentQuestion.Reward;
        GameController.storage.student.AnsweredQuestionIDs.Add(answer.QuestionID);
        // A question that is answered no longer counts as skipped. If the request then fails, the
        // error path does not add it back to the skipped list.
        if (GameController.storage.student.SkippedQuestionIDs.Contains(QuestionnaireManager.Instance.currentQuestion.QuestionID))
        {
            GameController.storage.student.SkippedQuestionIDs.Remove(QuestionnaireManager.Instance.currentQuestion.QuestionID);
        }
        string json = JsonUtility.ToJson(answerList);
        // The course ID comes from the course at SkillsManager.courseIndex and is turned into a
        // string by concatenation.
        string courseID = "" + PlayerData.SkillTree.Courses[SkillsManager.courseIndex].CourseId;
        StartCoroutine(PlayerData.Instance.MobileServices.AnswerQuestion(
            courseID, 
            "" + QuestionnaireManager.Instance.currentQuestion.QuestionnaireID, 
            json, 
            OnSubmitCompleted));
    }

    /// <summary>
    /// Receives the response of the request started in SubmitAnswer.
    /// </summary>
    private void OnSubmitCompleted(Response response)
    {
        Debug.Log(response.Content);
        if (response.IsError)
        {
            // The question stays open, so the student can send the answer again.
            GameController.storage.student.Crystalls -= QuestionnaireManager.Instance.currentQuestion.Reward;
            GameController.storage.student.AnsweredQuestionIDs.Remove(QuestionnaireManager.Instance.currentQuestion.QuestionID);
            GameObject.Find("Submit").GetComponent<Button>().interactable = true;
            return;
        }
        // This second Remove does nothing if SubmitAnswer already removed the ID, because
        // List.Remove just returns false.
        GameController.storage.student.SkippedQuestionIDs.Remove(QuestionnaireManager.Instance.currentQuestion.QuestionID);
        foreach (GameObject questionGameObject in GameObject.FindGameObjectsWithTag("Question"))
        {
            Destroy(questionGameObject);
        }
        
        QuestionnaireManager.Instance.showNextQuestion();
    }

    public void PopulateLikertScaleQuestion(Question question)
    {
        PopulateChoiceQuestion(question);
    }

    public void PopulateChoiceQuestion(Question question)
    {
        // The first child of the wrapper serves as the template. It is cloned once for each
        // element of the JSON array; for example, ["Yes","No"] gives two rows, and the template is
        // then destroyed. An empty array leaves no rows at all. Unity's Destroy runs at the end of
        // the frame, so the template can still be cloned inside the loop.
        GameObject answerWrapper = GameObject.FindGameObjectsWithTag("AnswersWrapper")[0];
        GameObject templateAnswer = answerWrapper.transform.GetChild(0).gameObject;
        JSONNode answers = JSON.Parse(question.Answers);
        for (int i = 0; i < answers.Count; i++)
        {
            GameObject newAnswerGameObject = Instantiate(templateAnswer);
            newAnswerGameObject.GetComponentInChildren<Text>().text = answers[i];
            // SetParent keeps the world transform by default, so the scale is set back to 1
            // afterwards to match the template's layout.
            newAnswerGameObject.transform.SetParent(answerWrapper.transform);
            newAnswerGameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        Destroy(templateAnswer);
    }
    public void SetQuestionName(string questionName)
    {
        GameObject.Find("QuestionName").GetComponent<Text>().text = questionName;
    }

    public void SetQuestionReward(int reward)
    {
        // For example, a reward of 5 is shown as "x5".
        GameObject.Find("Reward").GetComponent<Text>().text = "x" + reward;
    }
    public void UnsetLoadingBackground()
    {
        // This runs at the end of initQuestion whatever the question type, and reveals the
        // filled-in screen.
        Destroy(GameObject.Find("LoadingBackground"));
    }


}
