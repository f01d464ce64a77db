/*
 * Questionnaire record with its course, optional task ids, display time and Questions. Questions
 * has no initializer here.
 */
using System;
using System.Collections.Generic;

namespace Assets.WebServices.Models {

    [Serializable]
    public class Questionnaire
    {
        public int QuestionnaireID;
        public bool IsPublic;
        public int CourseID;
        public int TimeDisplayed;
        public int? TheoryTaskID;
        public int? PracticeTaskID;
        public bool IsCopied;
        public string Title;
        public int CopiedFrom;

        public List<Question> Questions;
    }
}
