/*
 * Locally kept app state: the current student, the interaction Log, tutorial-shown flags and list,
 * and the sound setting. The constructor starts with a default Student, an empty Log and an empty
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.WebServices.Models
{[Serializable]
   public class Storage
   {
        public Student student;
        public Log Log;
        public bool isPracticalTutorialShown;
        public bool isTheoreticalTutorialShown;
        public List<string> practicalTutorialsShown;
        public bool soundsOff;

        public Storage()
        {
            this.Log = new Log();
            student = new Student();
            practicalTutorialsShown = new List<string>();
        }

        
    }
}
