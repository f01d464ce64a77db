/*
 * Marks a result screen as shown while it is active. Unless it failed, it waits half a second,
 * asks the questionnaire manager about a questionnaire for the current course task, then enables
 * the Close and NextLevel buttons.
 */
using System.Collections;
using UnityEngine;

public class Result : MonoBehaviour
{
    public static bool isShown;
    public bool failed;
    private void Start() {
        isShown = true;
        // A failed result never enables the buttons here.
        if (!failed) {
            StartCoroutine(CheckForQuestionnaires());
        }       
    }

    public IEnumerator CheckForQuestionnaires() {
        yield return new WaitForSeconds(0.5f);

        // Only a course's tasks have questionnaires: the levels and the sample maps have no course.
        if (GameController.currentScreen == Screens.TheoryMap || GameController.currentScreen == Screens.PracticeMap)
        {
            int? skillId = null;
            int? practiceTaskId = null;
            int questionnaireContext;
            // Theory tasks use context 2 with a skill id; practice tasks use context 3 with a
            // practice task id.
            if (QuestionnaireManager.Instance.playingTheoreticalTask)
            {
                questionnaireContext = 2;
                skillId = int.Parse(PlayerData.Instance.GetCurrentTheoryTask().SkillId);
            }
            else
            {
                questionnaireContext = 3;
                practiceTaskId = int.Parse(PlayerData.Instance.GetCurrentPracticeTask().PracticeTaskId);
            }

            QuestionnaireManager.Instance.CheckQuestionnaireDisplayTime(questionnaireContext, skillId, practiceTaskId);
        }
        
        GameObject close = GameObject.Find("Close");
        GameObject nextLevel = GameObject.Find("NextLevel");
        // A missing object is only logged, and Close may already be enabled if NextLevel is
        // missing.
        try
        {
            close.GetComponent<UnityEngine.UI.Button>().interactable = true;
            nextLevel.GetComponent<UnityEngine.UI.Button>().interactable = true;
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    private void OnDisable()
    {
        isShown = false;
    }
}
