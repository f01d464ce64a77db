/*
 * Cached tree of courses with a check for when to reload it.
 */
using System;
using UnityEngine;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class SkillTree
    {
        public Course[] Courses;
        [NonSerialized]
        public DateTime LastTimeUpdated = new DateTime(0);
        [NonSerialized]
        public bool UpdateRequired = false;

        /// <summary>
        /// Static, so it is shared by every SkillTree and counts how many have been constructed.
        /// </summary>
        [NonSerialized]
        public static int UpdatesCounter = 0;

        public SkillTree()
        {
            UpdatesCounter++;
            // Uses local time, the same clock IsUpdateRequired compares against.
            this.LastTimeUpdated = DateTime.Now;
            Courses = new Course[0];
        }

        public bool IsUpdateRequired()
        {
            // A reload is due when more than 20 seconds have passed since construction, when
            // UpdateRequired is set, or while only one tree has ever been built. Example: a tree
            // checked 21 seconds after it was built returns true, and one checked after 5 seconds
            // returns true only through the flag or the counter.
            if ((DateTime.Now - LastTimeUpdated).TotalSeconds > 20 || this.UpdateRequired || UpdatesCounter == 1)
            {
                return true;
            }
            return false;
        }
    }
}
