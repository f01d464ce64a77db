/*
 * Practice task record as received from the server. It holds descriptive text and a Fields block
 * of box, coin and hidden counts. It also has an on/off flag for each command, an optional custom
 * map as a JSON string, and nullable minimum and maximum counts per command.
 */
using System;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class Fields
    {
        public int NumberOfBoxes;
        public int NumberOfCoins;
        public int NumberOfHidden;
    }

    [Serializable]
    public class PracticeTask
    {
        public string PracticeTaskId;
        public string Title;
        public string ShortDescription;
        public string Description;
        public string Solution;
        public int Difficulty;
        /// <summary>
        /// This is the flag that GetPracticalTasksSolved counts.
        /// </summary>
        public bool Unlocked;
        public string RobotStorage;
        public Fields Fields;
        public bool PrintEnabled;
        public bool IfEnabled;
        public bool VarEnabled;
        public bool ForEnabled;
        public bool LeftEnabled;
        public bool RightEnabled;
        public bool UpEnabled;
        public bool DownEnabled;
        public bool SignalEnabled;
        public bool WaitEnabled;
        public bool CustomMap;
        public string CustomMapJSON;
        public string Hints;
        /// <summary>
        /// Nullable, so a missing limit (null) is kept apart from a limit of 0.
        /// </summary>
        public int? IfMin;
        public int? IfMax;
        public int? VarMin;
        public int? VarMax;
        public int? ForMin;
        public int? ForMax;
        public int? LeftMin;
        public int? LeftMax;
        public int? RightMin;
        public int? RightMax;
        public int? UpMin;
        public int? UpMax;
        public int? DownMin;
        public int? DownMax;
    }
}
