/*
 * Request payload for a theory-task answer. It carries results and timing as text, the Map used,
 * event lists for enemies, player shots and their outcomes, enemy shots and items, and the Log.
 */
using System;
using System.Collections.Generic;

namespace Assets.WebServices.Models.Request
{
    [Serializable]
    public class Enemy
    {
        public string Type;
        public string Position;
        public string Damage;
        public string Health;
    }

    [Serializable]
    public class PlayerShoot
    {
        public string Time;
        public string Position;
    }

    [Serializable]
    public class PlayerShootEnd
    {
        public string Time;
        public string Position;
        public bool Status;
        public string EnemyType;
        public string Damage;
    }

    [Serializable]
    public class EnemysShootEnd
    {
        public string Time;
        public string Position;
        public bool Status;
        public string Damage;
    }

    [Serializable]
    public class AnswerTheoryTask
    {
        public string Result;
        public string Points;
        public string SessionDuration;
        public string Answer;
        public string Attempts;
        public string Health;
        public string TaskType;
        public string TheoryTaskId;
        public string StudentId;
        public string LearningId;
        public int TasksSolved;
        public Map Map;
        public List<Enemy> Enemies;
        public List<PlayerShoot> PlayerShoot;
        public List<PlayerShootEnd> PlayerShootEnd;
        public List<EnemysShootEnd> EnemysShootEnd;
        public List<Item> Items;
        public Log Log;

        /// <summary>
        /// TaskType is fixed to "theory". The five event lists start empty, while Map and Log stay
        /// null until assigned.
        /// </summary>
        public AnswerTheoryTask()
        {
            this.TaskType = "theory";
            
            this.Enemies = new List<Enemy>();
            this.PlayerShoot = new List<PlayerShoot>();
            this.PlayerShootEnd = new List<PlayerShootEnd>();
            this.EnemysShootEnd = new List<EnemysShootEnd>();
            this.Items = new List<Item>();
        }

        /// <summary>
        /// Counts over TheoryTasks in the same way as GetPracticalTasksSolved: the unlocked tasks
        /// of the skill picked by SkillsManager.courseIndex and skillIndex in PlayerData.SkillTree.
        /// Example: three theory tasks with two unlocked return 2. An out-of-range index throws.
        /// </summary>
        public int GetTheoreticalTasksSolved()
        {
            var theoreticTasksSolved = 0;
            foreach (var task in PlayerData.SkillTree.Courses[SkillsManager.courseIndex].Skills[SkillsManager.skillIndex].TheoryTasks)
            {
                if (task.Unlocked == true)
                {
                    theoreticTasksSolved++;
                }
            }
            return theoreticTasksSolved;
        }
    }
}
