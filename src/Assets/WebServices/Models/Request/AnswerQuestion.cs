/*
 * Answer payload shapes. There is one AnswerQuestion per question, and AnswerList wraps several of
 * them under the lowercase key answers. GivenAnswers holds plain integers. Both wrappers start
 * with empty lists.
 */
using System;
using System.Collections.Generic;


namespace Assets.WebServices.Models.Request
{
    [Serializable]
    public class AnswerQuestion
    {
        public int QuestionID;
        public int StudentID;
        public string Answer;
        public int AnsweredFrom;
    }

    [Serializable]
    public class AnswerList
    {
        public List<AnswerQuestion> answers;

        public AnswerList()
        {
            this.answers = new List<AnswerQuestion>();
        }
    }

    [Serializable]
    public class GivenAnswers
    {
        public List<int> answers;
        public GivenAnswers() {
            this.answers = new List<int>();
        }
    }
}
