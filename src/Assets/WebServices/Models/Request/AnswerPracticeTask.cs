/*
 * Request payload for a practice-task answer. AnswerPracticeTask gathers the result, timing, code
 * and attempts, mostly as text, along with event lists: drags, runs, tabs, deleted code,
 * obstacles, robot collisions, keystrokes and interface buttons. It also carries the Log. The
 * small classes below are the entry shapes of those lists.
 */
using System;
using System.Collections.Generic;

namespace Assets.WebServices.Models.Request {
    [Serializable]
    public class AnswerPracticeTask
    {
        public string Result;
        public string Points;
        public string SessionDuration;
        public string Answer;
        public string Code;
        public string Attempts;
        public string TaskType;
        public string PracticeTaskId;
        public string StudentId;
        public string LearningId;
        public int TasksSolved;
        public string Coins;
        public int CollectedCoins;
        public List<DraggedOption> DraggedOptions;
        public List<Run> Runs;
        public List<Tab> Tabs;
        public List<DeletedCode> DeletedCodes;
        public List<Obstacle> Obstacles;
        public List<RobotCollision> RobotCollisions;
        public string DiskPosition;
        public List<Keyboard> Keyboard;
        public List<string> InterfaceButton;
        public Log Log;

        /// <summary>
        /// TaskType is fixed to "practice", and every list starts empty so events can be added at
        /// once. Log is not created here and stays null until assigned.
        /// </summary>
        public AnswerPracticeTask()
        {
            this.TaskType = "practice";
            this.DraggedOptions = new List<DraggedOption>();
            this.Runs = new List<Run>();
            this.Tabs = new List<Tab>();
            this.DeletedCodes = new List<DeletedCode>();
            this.Obstacles = new List<Obstacle>();
            this.RobotCollisions = new List<RobotCollision>();
            this.Keyboard = new List<Keyboard>();
            this.InterfaceButton = new List<string>();
        }

        /// <summary>
        /// Counts the unlocked practice tasks of the skill picked by SkillsManager's static
        /// courseIndex and skillIndex in PlayerData.SkillTree. Example: tasks unlocked, locked,
        /// unlocked give 2. An index past the end of Courses or Skills throws
        /// IndexOutOfRangeException. TasksSolved is not set by this method.
        /// </summary>
        public int GetPracticalTasksSolved()
        {
            var practicalTasksSolved = 0;
            foreach (var task in PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].PracticalTasks)
            {
                if (task.Unlocked == true)
                {
                    practicalTasksSolved++;
                }
            }
            return practicalTasksSolved;
        }

    }

    /// <summary>
    /// Has no constructor, so the caller fills Time as well as Command.
    /// </summary>
    [Serializable]
    public class DraggedOption
    {
        public string Time;
        public string Command;
    }

    [Serializable]
    public class Keyboard
    {
        public string Time;
        public string Command;

        /// <summary>
        /// The time is taken at construction as UTC text in the current culture's default format.
        /// </summary>
        public Keyboard(string command)
        {
            Time = DateTime.UtcNow.ToString();
            Command = command;
        }
    }

    /// <summary>
    /// Each run
    /// </summary>
    [Serializable]
    public class Run
    {
        public string Code;
        public bool Error;
        public string Output;
        public string Time;
        /// <summary>
        /// Kept as text, like the code and output of the run.
        /// </summary>
        public string RobotSequences;
    }

    [Serializable]
    public class Tab
    {
        public string Name;
        public string Time;
    }

    [Serializable]
    public class DeletedCode
    {
        public string Code;
        public string Time;
    }

    [Serializable]
    public class Obstacle
    {
        public string Type;
        public string Position;
    }

    [Serializable]
    public class RobotCollision
    {
        public string Time;
        public string Position;
        public string Obstacle;
    }
}
