using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

using Assets.WebServices;
using Assets.WebServices.Models;
using System;

/// <summary>
/// Holds the loaded questionnaires for the selected course and decides which question pop-up to
/// show next. Other scripts reach it through the static Instance.
/// </summary>
public class QuestionnaireManager : MonoBehaviour
{
    public static QuestionnaireManager Instance;

    public List<Questionnaire> questionnaires;
    
    public Question currentQuestion;

    public Questionnaire currentQuestionnaire;

    public bool showingSkippedQuestions;

    public int skippedQuestionIndex;

    public bool playingTheoreticalTask;

    /*INITIALIZES QUESTIONNAIRE MANAGER INSTANCE*/
    private void Awake()
    {
        // Last Awake wins. Other scripts read QuestionnaireManager.Instance, so only one of these
        // should exist in a scene.
        Instance = this;
        showingSkippedQuestions = false;
    }

    /*NO FUNCTIONALITY USED AT THE START*/
    void Start()
    {

    }

    /// <summary>
    /// Gets the questionnaires.
    /// </summary>
    /// <returns>The questionnaires.</returns>
    /// IEnumerator
    public IEnumerator GetQuestionnaires()
    {
        // This waits one second before reading the course. SkillsManager.courseIndex must already
        // point at the chosen course.
        yield return new WaitForSeconds(1);

        var courseID = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].CourseId;

        // The request runs as its own coroutine. The wait below does not wait for the reply, which
        // arrives through OnQuestionnaireReceived.
        StartCoroutine(PlayerData.Instance.MobileServices.GetQuestionnaires(courseID, OnQuestionnaireReceived));

        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// Raises the questionnaire received event.
    /// </summary>
    /// <param name="response">Response.</param>
    /// void
    private void OnQuestionnaireReceived(Response response)
    {
        // The parsed result is not used. ParseQuestionnaire reads response.Content directly.
        var obj = response.TryParseJson<Questionnaire>();

        if (!response.IsError && (int)response.StatusCode == 200)
        {
            ConnectingToServer.Close();

            // The list is cleared first, so it holds the questionnaires of this course only.
            this.questionnaires.Clear();
            this.ParseQuestionnaire(response.Content);

            FadeScript.Instance.LevelLoader(Screens.Skills);
        }
        else
        {
            Debug.LogWarning("Get Error Status:" + response.IsError + " Url: " + response.StatusCode);
            Debug.LogWarning("Get Error Status:" + response.StatusCode + " Url: " + response.Url);

            // On any failure the whole request is retried after the one-second delay. There is no
            // retry limit, so a server that keeps failing loops indefinitely.
            StartCoroutine(GetQuestionnaires());
        }
    }

    // gets called every time a ConnectCanvasLevel gets opened
    // checks whether any questionnaire has to be displayed considering the current state of the course
    /// <summary>
    /// Checks whether any questionnaire has to be displayed at the end of a course, editing timeDisplayed,  
    /// the current state of the course and considering the identifier of the tasks asociated to the ccurrent questionnaire.
    /// </summary>
    /// <param name="TimeDisplayed">Indicasts the time when the questionnaire has to be set on display.</param>
    /// <param name="theoryTaskID">Identifier of the theory task asociated to the current questionaire.</param>
    /// <param name="practiceTaskID">Identifier of the practice task asociated to the current questionaire.</param>
    /// void
    public void CheckQuestionnaireDisplayTime(int TimeDisplayed, int? theoryTaskID = null, int? practiceTaskID = null)
    {
        // TimeDisplayed 0 and 1 match on the value alone. 2 matches on the theory task and 3 on
        // the practice task. Only the first match with a pending question is shown.
        bool questionnaireFound = false;
        for (int i = 0; i < questionnaires.Count; i++)
        {
            Questionnaire qu = questionnaires[i];

            if (qu.TimeDisplayed == TimeDisplayed)
            {
                if(TimeDisplayed == 0 || TimeDisplayed == 1)
                {
                    Instance.currentQuestionnaire = qu;

                    questionnaireFound = this.ShowQuestionnaire(qu);

                    if (questionnaireFound) break;
                }
                else if (TimeDisplayed == 2 && qu.TheoryTaskID == theoryTaskID)
                {
                    Instance.currentQuestionnaire = qu;

                    questionnaireFound = this.ShowQuestionnaire(qu);

                    if (questionnaireFound) break;
                }
                else if (TimeDisplayed == 3 && qu.PracticeTaskID == practiceTaskID)
                {
                    Instance.currentQuestionnaire = qu;

                    questionnaireFound = this.ShowQuestionnaire(qu);

                    if (questionnaireFound) break;
                }
            }
        }

        // no questionnaire found right after a theoretical or practical task:
        // check whether the course is now completed and then check for the end-of-course questionnaire
        if (TimeDisplayed == 2 || TimeDisplayed == 3)
        {
            if (!questionnaireFound)
            {
                if (FinishedCourse())
                {
                    CheckQuestionnaireDisplayTime(1, null, null);
                }
            }
        }
    }

    /// <summary>
    /// Gets the questions from a questionnaire and shows it.
    /// </summary>
    /// <param name="qu"> Questionnaire we want to display </param>
    /// bool: whether it had a pending question to show
    public bool ShowQuestionnaire(Questionnaire qu)
    {
        for (int i = 0; i < qu.Questions.Count; i++)
        {
            Question q = qu.Questions[i];

            // Question TimeDisplayed 0 means it is shown in any questionnaire. Otherwise it is
            // offset by one from the questionnaire's value. For example, question 2 belongs to
            // questionnaire 3.
            if (q.TimeDisplayed == 0 || q.TimeDisplayed + 1 == qu.TimeDisplayed )
            {
                if (!GameController.storage.student.AnsweredQuestionIDs.Contains(q.QuestionID) && !GameController.storage.student.SkippedQuestionIDs.Contains(q.QuestionID) )
                {
                    // Only the first pending question, in QuestionOrder order, is shown.
                    // showNextQuestion comes back here for the next one.
                    ShowQuestion(q);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the questions from the questionnaire from the list skippedQuestionIDs.
    /// </summary>
    /// void
    public void ShowSkippedQuestions()
    {

        showingSkippedQuestions = true;
        // When skippedQuestionIndex runs past the end, the list indexer throws. The catch then
        // ends skipped mode, so running out of questions is handled through this exception.
        try
        {
        // An ID that no loaded questionnaire holds (another course's) is passed over.
        Question q;
        while ((q = GetQuestionByID(GameController.storage.student.SkippedQuestionIDs[skippedQuestionIndex])) == null)
            skippedQuestionIndex += 1;
        ShowQuestion(q);
        }
        catch (Exception e)
        {
            Debug.Log("error: " + e);
            showingSkippedQuestions = false;
            return;
        }
    }

    /// <summary>
    /// Gets the question whose id matches to the one given in the parameter.
    /// </summary>
    /// <param name="id"></param>
    /// <returns>Question</returns>
    public Question GetQuestionByID(int id)
    {
        foreach (Questionnaire questionnaire in questionnaires)
        {
            foreach (Question question in questionnaire.Questions)
            {
                if (question.QuestionID == id)
                {
                    return question;
                }
            }
        }
        // Returns null when no loaded questionnaire contains the ID.
        return null;
    }

    /// <summary>
    /// Instantiates the question type respective popup depending on its type.
    /// </summary>
    /// <param name="question"></param>
    /// void
    public void ShowQuestion(Question question)
    {
        // The pop-up reads currentQuestion, so it must be set before the pop-up is created.
        Instance.currentQuestion = question;

        if (question.QuestionType == 0)
        {
            GameController.Instance.InstantiatePopUp("OpenQuestion");
        }
        else if (question.QuestionType == 1)
        {
            GameController.Instance.InstantiatePopUp("LikertScale");
        }

        else if (question.QuestionType == 2)
        {
            GameController.Instance.InstantiatePopUp("ChoiceQuestion");
        }

        else if (question.QuestionType == 3)
        {
            // Types 2 and 3 share the same pop-up prefab.
            GameController.Instance.InstantiatePopUp("ChoiceQuestion");
        }

        else
        {
            Debug.Log("No suitable type of question found");
        }
    }

    /// <summary>
    /// Shows the next question. It determines wether ir shows more skipped questions or prints the ones
    /// that where still to be answered in the current questionnaire.
    /// </summary>
    /// void
    public void showNextQuestion()
    {
        if (showingSkippedQuestions)
        {
            // An answered question leaves the list, so the index moves on only past one skipped again.
            if (GameController.storage.student.SkippedQuestionIDs.Contains(currentQuestion.QuestionID))
                skippedQuestionIndex += 1;
            ShowSkippedQuestions();
        }
        else{
            // Re-runs the same lookup. Answered and skipped IDs are filtered out, so each call
            // moves on to the next pending question.
            CheckQuestionnaireDisplayTime(currentQuestionnaire.TimeDisplayed, currentQuestionnaire.TheoryTaskID, currentQuestionnaire.PracticeTaskID);
        }
    }

    /* Deserializes (from JSON to object) the array of questionnaires in the response */
    private void ParseQuestionnaire(string response)
    {
        var questionnaireNodes = JSON.Parse(response)["Questionnaires"];

        // store all questionnaire information using SimpleJSON library.
        for (var i = 0; i < questionnaireNodes.Count; i++)
        {
            var q = new Questionnaire();

            q.QuestionnaireID = int.Parse(questionnaireNodes[i]["QuestionnaireID"]);
            q.IsPublic = bool.Parse(questionnaireNodes[i]["IsPublic"]);
            q.CourseID = int.Parse(questionnaireNodes[i]["CourseID"]);
            q.TimeDisplayed = int.Parse(questionnaireNodes[i]["TimeDisplayed"]);

            int theoryTaskInt;
            // When the task ID is absent or not a number it becomes -1, not null. A lookup passing
            // null therefore never matches these questionnaires.
            q.TheoryTaskID = int.TryParse(questionnaireNodes[i]["TheoryTaskID"], out theoryTaskInt) ? (int?)theoryTaskInt : -1;
            
            int practiceTaskInt;
            q.PracticeTaskID = int.TryParse(questionnaireNodes[i]["PracticeTaskID"], out practiceTaskInt) ? (int?)practiceTaskInt : -1;

            q.IsCopied = bool.Parse(questionnaireNodes[i]["IsCopied"]);
            q.Title = questionnaireNodes[i]["Title"];
            // int.Parse and bool.Parse throw on missing or malformed fields. One bad entry aborts
            // the rest of the parse, and questionnaires added before it stay in the list.
            q.CopiedFrom = int.Parse(questionnaireNodes[i]["CopiedFrom"]);

            q.Questions = new List<Question>();

            var questions = questionnaireNodes[i]["Questions"];
            for (var j = 0; j < questions.Count; j++)
            {
                var question = new Question();

                question.QuestionID = int.Parse(questions[j]["QuestionID"]);
                question.QuestionnaireID = int.Parse(questions[j]["QuestionnaireID"]);
                question.QuestionType = int.Parse(questions[j]["QuestionType"]);
                question.QuestionName = questions[j]["QuestionName"];
                question.Answers = questions[j]["Answers"];
                question.Reward = int.Parse(questions[j]["Reward"]);
                question.SpecialReward = int.Parse(questions[j]["SpecialReward"]);
                question.TimeDisplayed = int.Parse(questions[j]["TimeDisplayed"]);

                int theoryQuestionInt;
                question.TheoryTaskID = int.TryParse(questions[j]["TheoryTaskID"], out theoryQuestionInt) ? (int?)theoryQuestionInt : -1;
                
                int practicalQuestionInt;
                question.PracticeTaskID = int.TryParse(questions[j]["PracticeTaskID"], out practicalQuestionInt) ? (int?)practicalQuestionInt : -1;
                
                question.QuestionOrder = int.Parse(questions[j]["QuestionOrder"]);

                q.Questions.Add(question);
            }

            // sort list of questions in the questionnaire by question order given by the server
            q.Questions.Sort(SortByQuestionOrder);

            this.questionnaires.Add(q);
        }
    }

    //compares questions based on question order
    private static int SortByQuestionOrder(Question q1, Question q2)
    {
        return q1.QuestionOrder.CompareTo(q2.QuestionOrder);
    }

    /* Check whether user has finished course */
    public bool FinishedCourse(){
        // An empty skill list counts as finished.
        bool courseFinished = true;

        Skill[] skills = PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills;
        
        foreach (Skill skill in skills)
        {
            double theory = skill.TheoryMeasure;
            double practice = skill.PracticeMeasure;
            // Both measures must equal exactly 1. A value just under 1 counts as not finished.
            if (theory != 1 || practice != 1){
                courseFinished = false;
                break;
            } 
        }
        return courseFinished;
    }
}
