// Stand-in for the Unity project's build settings: the scenes in build order and the prefabs that
// Resources.Load finds, each built in code.
using UnityEngine;

/// <summary>
/// Register ties each scene name and each prefab name to the method that builds it in code, so
/// every name the scripts load by has to appear here spelled exactly the same.
/// </summary>
public static class BuildSettings
{
    public static void Register()
    {
        // Scenes are added in build order, so Boot stays first; its builder loads "MainMenu" by
        // name, and its CallGameController brings in the "GameController" prefab and the
        // "DontDestroy" scene, so these names must match the strings those scripts use.
        Headless.AddScene("Boot", CoreScenes.Boot);
        Headless.AddScene("DontDestroy", CoreScenes.DontDestroy);
        Headless.AddScene("MainMenu", CoreScenes.MainMenu);

        // Pop-ups open by the text of a PopUpType value, so "ConnectingToServer" here, like
        // "Highscores" and "MenuQuestionnaire" below, must keep the enum's spelling or that pop-up
        // cannot be found.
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
        Headless.AddScene("TheoryMap", TheoryScenes.TheoryMap);
        Headless.AddScene("TestTheoryMap", TheoryScenes.TestTheoryMap);
        Headless.AddScene("Levels", TheoryScenes.Levels);
        // Level scenes are named Level0 up to Level(LevelCount - 1), each built by
        // TheoryScenes.Level(i); a LevelCount of 3 adds Level0, Level1 and Level2, and a
        // LevelCount of 0 adds none.
        for (int i = 0; i < TheoryScenes.LevelCount; i++) Headless.AddScene("Level" + i, TheoryScenes.Level(i));
        Headless.AddPrefab("Ground", TheoryScenes.GroundPrefab);
        Headless.AddPrefab("Wall", TheoryScenes.WallPrefab);
        Headless.AddPrefab("Tree", TheoryScenes.TreePrefab);
        Headless.AddPrefab("Disk", TheoryScenes.DiskPrefab);
        Headless.AddPrefab("Energy", TheoryScenes.EnergyPrefab);
        Headless.AddPrefab("Enemy", TheoryScenes.EnemyPrefab);
        Headless.AddPrefab("CannonBall", TheoryScenes.CannonBallPrefab);
        Headless.AddPrefab("Projectile", TheoryScenes.ProjectilePrefab);
        Headless.AddPrefab("Explosion", TheoryScenes.ExplosionPrefab);
        Headless.AddPrefab("TheoryQuestion", TheoryScenes.TheoryQuestionPopUp);
        Headless.AddPrefab("Passed", TheoryScenes.PassedPopUp);
        Headless.AddPrefab("Failed", TheoryScenes.FailedPopUp);
        Headless.AddPrefab("TheoreticalTutorial", TheoryScenes.TheoreticalTutorialPopUp);
        Headless.AddPrefab("DiskCategories", TheoryScenes.DiskCategoriesPopUp);
        Headless.AddPrefab("Disks", TheoryScenes.DisksPopUp);
        Headless.AddPrefab("Learning", TheoryScenes.LearningPopUp);

        // Platformer
        Headless.AddScene("Platformer", PlatformerScene.Platformer);
        // The platformer prefabs carry a Platformer prefix, which keeps their names apart from the
        // theory board's Ground prefab registered above.
        Headless.AddPrefab("PlatformerGround", PlatformerScene.Ground);
        Headless.AddPrefab("PlatformerPlatform", PlatformerScene.Platform);
        Headless.AddPrefab("PlatformerBear", PlatformerScene.Bear);
        Headless.AddPrefab("PlatformerHorizontalBear", PlatformerScene.HorizontalBear);
        Headless.AddPrefab("PlatformerFloppy", PlatformerScene.FloppyPrefab);

        // Practice map
        Headless.AddScene("PracticeMap", PracticeScenes.PracticeMap);
        // TestPracticeMap reuses the PracticeMap builder, so both names build the same scene,
        // while TestTheoryMap above has a builder of its own.
        Headless.AddScene("TestPracticeMap", PracticeScenes.PracticeMap);
        Headless.AddPrefab("OutputMismatch", PracticeScenes.OutputMismatchPopUp);
        Headless.AddPrefab("Confirm", PracticeScenes.ConfirmPopUp);

        // Practical tutorial
        Headless.AddScene("TutorialLevel", TutorialScene.TutorialLevel);
        Headless.AddPrefab("PassedTutorial", TutorialScene.PassedTutorialPopUp);

        // Questionnaires
        Headless.AddPrefab("OpenQuestion", QuestionnaireScenes.OpenQuestion);
        Headless.AddPrefab("LikertScale", QuestionnaireScenes.LikertScale);
        Headless.AddPrefab("ChoiceQuestion", QuestionnaireScenes.ChoiceQuestion);
        Headless.AddPrefab("OpenQuestionDescription", QuestionnaireScenes.OpenQuestionDescription);
        Headless.AddPrefab("LikertScaleDescription", QuestionnaireScenes.LikertScaleDescription);
        Headless.AddPrefab("ChoiceQuestionDescription", QuestionnaireScenes.ChoiceQuestionDescription);
        Headless.AddPrefab("NoQuestionnaire", QuestionnaireScenes.NoQuestionnaire);
        Headless.AddPrefab("MenuQuestionnaire", QuestionnaireScenes.MenuQuestionnaire);

        // Chat and multiplayer

        // Avatar, inventory and shop
        Headless.AddScene("PlayerCustomization", CustomizationScenes.PlayerCustomization);
        Headless.AddPrefab("Shop", CustomizationScenes.ShopPopUp);
    }
}
