using Assets.WebServices;
using Assets.WebServices.Models;
using UnityEngine;

public class QuestionnaireMenu : MonoBehaviour
{

    /// <summary>
    /// initialization
    /// </summary>
    /// void, none
    void Awake()
    {

    }

    /// <summary>
    /// no functionality used at the start
    /// </summary>
    /// void, none
    void Start()
    {

    }

     /// <summary>
     /// checks the end of the course to show the dialog in the different situations that are given
     /// </summary>
     /// void
     public void PreShowSkippedQuestions()
    {
        // if the list of questions skipped is empty prints a pop up
        if (GameController.storage.student.SkippedQuestionIDs.Count == 0)
        {
            // With no skipped questions, this shows the placeholder pop-up instead of starting
            // skipped mode.
            GameController.Instance.InstantiatePopUp("NoQuestionnaire");
        }
        // in other case calls ShowSkippedQuestions
        else
        {
            // The index is reset so the walk always starts from the first skipped ID.
            QuestionnaireManager.Instance.skippedQuestionIndex = 0;
            QuestionnaireManager.Instance.ShowSkippedQuestions();
        }
    }

    /// <summary>
    /// checks wether any questionnaire for the end-of-course has to be displayed
    /// </summary>
    /// void
    public void ShowEndQuestionnaire()
    {
        // This repeats ShowQuestionnaire's filter for TimeDisplayed 1, to decide between the
        // placeholder pop-up and a real question.
        bool found = false;
        
        for (int i = 0; i < QuestionnaireManager.Instance.questionnaires.Count; i++)
            {
                    Questionnaire qu = QuestionnaireManager.Instance.questionnaires[i];

                    if (qu.TimeDisplayed == 1)
                    {
                        foreach (Question q in qu.Questions)
                        {
                            if (q.TimeDisplayed == 0 || q.TimeDisplayed + 1 == qu.TimeDisplayed )
                            {
                                if (!GameController.storage.student.AnsweredQuestionIDs.Contains(q.QuestionID) && !GameController.storage.student.SkippedQuestionIDs.Contains(q.QuestionID) )
                                {
                                    found = true;
                                    // The break only leaves the inner loop. The outer loop keeps
                                    // scanning, but found stays true.
                                    break;
                                }
                            }
                        }
                    }
            }

            if (found == false)
            {
                GameController.Instance.InstantiatePopUp("NoQuestionnaire");
            }
            else{
                // Delegates to the manager, which picks the first TimeDisplayed 1 questionnaire.
                // That may not be the one that set found.
                QuestionnaireManager.Instance.CheckQuestionnaireDisplayTime(1);
            }
        }
}
