/*
 * Course record read from server JSON. The constructor starts Skills as an empty array rather than
 * null.
 */
using System;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class Course
    {
        public string CourseId;
        public string Title;
        public string Description;
        public string Knowledge;
        public Skill[] Skills;

        public Course()
        {
            this.Skills = new Skill[0];
        }
    }
}
