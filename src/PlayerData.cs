using Assets.WebServices;
using Assets.WebServices.Models;
using UnityEngine;

/// <summary>
/// Player data kept across scenes: the skill tree, the one client of the server, the log of
/// chosen options, and the course, skill and tasks selected through SkillsManager's indices.
/// </summary>
public class PlayerData : MonoBehaviour
{
    public static PlayerData Instance;

    /// <summary>
    /// Empty at start, so the first screen that reads it fetches the tree from the server.
    /// </summary>
    public static SkillTree SkillTree = new SkillTree();

    public MobileServices MobileServices { get; } = new MobileServices();

    private void Awake()
    {
        // Kept across scenes with the GameController prefab it sits on.
        Instance = this;
    }

    /// <summary>
    /// Records the option chosen on the current screen in the log that task answers send; a new
    /// log item is started when the last one is for another screen.
    /// </summary>
    public void LogOption(string name)
    {
        var logs = GameController.storage.Log.Logs;
        string screen = GameController.currentScreen.ToString();
        if (logs.Count == 0 || logs[logs.Count - 1].ScreenName != screen)
        {
            logs.Add(new LogItem(screen));
        }
        logs[logs.Count - 1].ScreenOptions.Add(new ScreenOption(name));
    }

    public Course GetCurrentCourse()
    {
        return SkillTree.Courses[SkillsManager.courseIndex];
    }

    public Skill GetCurrentSkill()
    {
        return GetCurrentCourse().Skills[SkillsManager.skillIndex];
    }

    public TheoryTask GetCurrentTheoryTask()
    {
        return GetCurrentSkill().TheoryTasks[SkillsManager.theoreticalTaskIndex];
    }

    public PracticeTask GetCurrentPracticeTask()
    {
        return GetCurrentSkill().PracticalTasks[SkillsManager.practicalTaskIndex];
    }
}
