/*
 * Theory task record: text fields, two answer strings, a hint, difficulty as text, the owning
 * skill id, and the Unlocked flag that GetTheoreticalTasksSolved counts.
 */
using System;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class TheoryTask
    {
        public string TheoryTaskId;
        public string Title;
        public string ShortDescription;
        public string Description;
        public string Solution;
        public string Answer1;
        public string Answer2;
        public string Hint;
        public string Difficulty;
        public string SkillId;
        public bool Unlocked;

    }
}
