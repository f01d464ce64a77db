using Assets.WebServices.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script of the "TheoryQuestion" pop-up opened when a theory map is passed: shows the task's
/// question and its three answers in random order; a wrong answer shows the hint, the right one
/// sends the result and opens the "Passed" pop-up.
/// </summary>
public class TheoryQuestion : MonoBehaviour
{
    /// <summary>
    /// The task of the current theory map; its Difficulty also sizes the map.
    /// </summary>
    public static TheoryTask theoryTask;

    /// <summary>
    /// True from the question's opening until LevelManager's submit completes.
    /// </summary>
    public static bool isActive;

    public Text title;
    public Text description;
    public Text hint;
    /// <summary>
    /// Labels of the three answer buttons, wired to ChooseFirst, ChooseSecond and ChooseThird.
    /// </summary>
    public Text[] answerTexts;

    private string[] answers;
    private int attempts;
    private bool answered;

    private void Awake()
    {
        isActive = true;
    }

    private void Start()
    {
        title.text = theoryTask.Title;
        description.text = theoryTask.Description;
        hint.text = "";

        answers = new string[] { theoryTask.Solution, theoryTask.Answer1, theoryTask.Answer2 };
        // Fisher-Yates shuffle, so the solution can stand on any button.
        for (int i = answers.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            string temp = answers[i];
            answers[i] = answers[j];
            answers[j] = temp;
        }
        for (int i = 0; i < answerTexts.Length && i < answers.Length; i++)
        {
            answerTexts[i].text = answers[i];
        }
    }

    public void ChooseFirst()
    {
        Choose(0);
    }

    public void ChooseSecond()
    {
        Choose(1);
    }

    public void ChooseThird()
    {
        Choose(2);
    }

    /// <summary>
    /// Attempts counts the wrong answers given before the right one.
    /// </summary>
    public void Choose(int index)
    {
        if (answered)
        {
            return;
        }
        string answer = answers[index];
        if (answer != theoryTask.Solution)
        {
            attempts++;
            hint.text = theoryTask.Hint;
            return;
        }
        answered = true;
        LevelManager.Instance.SendResult(1, PlayerStats.Instance.coins, answer, attempts);
        GameController.Instance.InstantiatePopUp("Passed");
    }

    /// <summary>
    /// Leaving the map before the submit completes must not leave the next map thinking a
    /// question is open.
    /// </summary>
    private void OnDestroy()
    {
        isActive = false;
    }
}
