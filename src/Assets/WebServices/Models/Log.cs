/*
 * Interaction log models. A Log owns a list of per-screen LogItems. Each item records the screen
 * resolution when it is created, plus lists of timestamped taps and option choices. Timestamps are
 * UTC times turned to text with the default DateTime.ToString format of the current culture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class Log
    {
        public List<LogItem> Logs;
        public Student Student;

        /// <summary>
        /// Only Logs is created; Student stays null until assigned.
        /// </summary>
        public Log()
        {
            this.Logs = new List<LogItem>();
        }
    }

    [Serializable]
    public class LogItem
    {
        public string Resolution;
        public string ScreenName;
        public List<TapPosition> TapPositions;
        public List<ScreenOption> ScreenOptions;

        public LogItem(string screenName)
        {
            // Read from Unity's Screen when the item is built, giving text such as "1920x1080"; it
            // does not follow later resizes.
            Resolution = Screen.width + "x" + Screen.height;
            ScreenName = screenName;
            TapPositions = new List<TapPosition>();
            ScreenOptions = new List<ScreenOption>();
        }
    }

    [Serializable]
    public class TapPosition
    {
        public string Time;
        public string Position;

        public TapPosition(string pos)
        {
            // The format depends on the device culture, so entries from different devices may be
            // written differently.
            Time = DateTime.UtcNow.ToString();
            Position = pos;
        }
    }

    [Serializable]
    public class ScreenOption
    {
        public string Time;
        public string Name;

        public ScreenOption(string name)
        {
            Time = DateTime.UtcNow.ToString();
            Name = name;
        }
    }
}
