/*
 * One theory task button: it shows the task title and greys unlocked tasks. A click stores the
 * task index and opens the theory map in the layout of the current exploration mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class TheoreticalTaskBtn : MonoBehaviour
{
    [HideInInspector]
    public int theoryTaskIndex;

    private Assets.WebServices.Models.TheoryTask theoryTask;

    public Text text;

    void Start()
    {
        theoryTask = PlayerData.Instance.GetCurrentSkill().TheoryTasks[theoryTaskIndex];
        text.text = theoryTask.Title;

        if (theoryTask.Unlocked)
        {
            Button btn = this.gameObject.GetComponent<Button>();

            ColorBlock cb = btn.colors;
            // Unlocked tasks are tinted grey: 165 for normal, a darker 128 when pressed or
            // highlighted.
            cb.normalColor = new Color(165f / 255f, 165f / 255f, 165f / 255f);
            Color color = new Color(128f / 255f, 128f / 255f, 128f / 255f);
            cb.pressedColor = color;
            cb.highlightedColor = color;
            btn.colors = cb;
        }
    }

    public void Click()
    {
        SkillsManager.theoreticalTaskIndex = theoryTaskIndex;
        // Set before loading, so the questionnaire manager knows a theory task is being played.
        QuestionnaireManager.Instance.playingTheoreticalTask = true;

        PlayerData.Instance.LogOption("Task - " + theoryTask.TheoryTaskId);

        // Modes other than the two listed load nothing.
        switch (ExplorationModeManager.Instance.CurrentMode)
        {
            case ExplorationMode.TopDown:
                FadeScript.Instance.LevelLoader(Screens.TheoryMap);
                break;
            case ExplorationMode.Platformer:
                FadeScript.Instance.LevelLoader(Screens.TheoryMap, "Platformer");
                break;
        }
    }
}
