/*
 * Skill record with theory and practice measures, each in a plain and an adaptive form, an
 * unlocked flag and a learning id. The constructor sets the two task arrays to empty arrays rather
 * than null, so loops over them work before any data arrives.
 */
using System;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class Skill
    {
        public string SkillId;
        public string Title;
        public string Description;
        public double TheoryMeasure;
        public double PracticeMeasure;
        public double TheoryMeasureAdaptive;
        public double PracticeMeasureAdaptive;
        public bool SkillUnlocked;
        public string LearningId;
        /// <summary>
        /// The tasks-solved helpers count the Unlocked entries of these arrays.
        /// </summary>
        public TheoryTask[] TheoryTasks;
        public PracticeTask[] PracticalTasks;

        public Skill()
        {
            this.TheoryTasks = new TheoryTask[0];
            this.PracticalTasks = new PracticeTask[0];
        }

    }
}
