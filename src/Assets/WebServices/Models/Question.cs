/*
 * Question in a questionnaire. Answers is a single string rather than a list, and both task ids
 * are nullable, so a question may carry neither.
 */
using System;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class Question
    {
        public int QuestionID;

        public int QuestionnaireID;

        public int QuestionType;

        public string QuestionName;

        public string Answers;

        public int Reward;

        public int SpecialReward;

        public int TimeDisplayed;

        public int? TheoryTaskID;

        public int? PracticeTaskID;

        public bool Required;

        public int QuestionOrder;
    }
}
