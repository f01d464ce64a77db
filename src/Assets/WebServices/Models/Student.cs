/*
 * Player profile holding identity, consent, level and experience, currencies, inventory,
 * appearance stored as enum names, an API token and answered and skipped question ids.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class Student
    {
        public string StudentId;
        public string Name;
        public string Email;
        public bool IsConsentGiven;
        public int Level;
        public int Coins;
        public int Crystalls;
        public float Experience;
        public float ExperienceLimit;
        public Inventory Inventory;
        public string SkinColor;
        public string FaceType;
        /// <summary>
        /// When it is not blank, Request sends it as a Bearer Authorization header on each request
        /// it builds.
        /// </summary>
        public string api_token;
        public List<int> AnsweredQuestionIDs;
        public List<int> SkippedQuestionIDs;
        public enum Skin : int { Yellow, Black, Orange, Brown, White }
        public enum Face : int { Smile, Surprised, Laugh }
        /// <summary>
        /// A new Student starts at level 1 with consent true, an experience limit of 50, the
        /// starter Inventory, Yellow skin, Smile face and empty question lists.
        /// </summary>
        public Student()
        {
            this.Level = 1;
            IsConsentGiven = true;
            this.ExperienceLimit = 50;
            Inventory = new Inventory();
            SkinColor = Student.Skin.Yellow.ToString();
            FaceType = Student.Face.Smile.ToString();
            this.AnsweredQuestionIDs = new List<int>();
            this.SkippedQuestionIDs = new List<int>();
        }

        /// <summary>
        /// Level rises by at most one per call, and leftover experience is dropped. Example: with a
        /// limit of 50, adding 60 gives level 2, a limit of 65 and experience 0. Reaching exactly
        /// the limit does not level up.
        /// </summary>
        public void AddExperience(float value)
        {
            this.Experience += value;
            if(this.Experience > ExperienceLimit)
            {
                Level += 1;
                ExperienceLimit += ExperienceLimit * 0.3f;
                Experience = 0;
            }
        }
    }
}
