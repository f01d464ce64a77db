using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An answer of a Likert or choice question, the template that QuestionManager.PopulateChoiceQuestion
/// clones: a tap puts the answer's index in the given answers, a second tap takes it out. A Likert
/// scale (QuestionType 1) takes one point, so a tap on another point replaces the chosen one.
/// </summary>
public class AnswerOption : MonoBehaviour
{
    public QuestionManager questionManager;

    public void Toggle()
    {
        List<int> answers = questionManager.givenAnswers.answers;
        int index = transform.GetSiblingIndex();
        if (answers.Remove(index))
            return;
        if (QuestionnaireManager.Instance.currentQuestion.QuestionType == 1)
            answers.Clear();
        answers.Add(index);
    }
}
