// Stand-in for the Unity project's build settings: the scenes in build order and the prefabs that
// Resources.Load finds, each built in code.
using UnityEngine;

public static class BuildSettings
{
    public static void Register()
    {
        Headless.AddScene("Boot", CoreScenes.Boot);
        Headless.AddScene("DontDestroy", CoreScenes.DontDestroy);
        Headless.AddScene("MainMenu", CoreScenes.MainMenu);

        Headless.AddPrefab("GameController", CoreScenes.GameControllerPrefab);
        Headless.AddPrefab("ConnectingToServer", CoreScenes.ConnectingToServerPopUp);

        // Register, options, courses, skills, highscores
        Headless.AddPrefab("Register", CourseScenes.RegisterPopUp);
        Headless.AddScene("Options", CourseScenes.Options);
        Headless.AddScene("Courses", CourseScenes.Courses);
        Headless.AddPrefab("JoinCourse", CourseScenes.JoinCoursePopUp);
        Headless.AddScene("Skills", CourseScenes.Skills);
        Headless.AddScene("Skill", CourseScenes.Skill);
        Headless.AddPrefab("Highscores", CourseScenes.HighscoresPopUp);

        // Theory map, levels, result pop-ups

        // Platformer

        // Practice map

        // Practical tutorial
        Headless.AddScene("TutorialLevel", TutorialScene.TutorialLevel);
        Headless.AddPrefab("PassedTutorial", TutorialScene.PassedTutorialPopUp);

        // Questionnaires

        // Chat and multiplayer

        // Avatar, inventory and shop
        Headless.AddScene("PlayerCustomization", CustomizationScenes.PlayerCustomization);
        Headless.AddPrefab("Shop", CustomizationScenes.ShopPopUp);
    }
}
