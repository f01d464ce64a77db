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

        // Theory map, levels, result pop-ups

        // Platformer
        Headless.AddScene("Platformer", PlatformerScene.Platformer);
        Headless.AddPrefab("PlatformerGround", PlatformerScene.Ground);
        Headless.AddPrefab("PlatformerPlatform", PlatformerScene.Platform);
        Headless.AddPrefab("PlatformerBear", PlatformerScene.Bear);
        Headless.AddPrefab("PlatformerHorizontalBear", PlatformerScene.HorizontalBear);
        Headless.AddPrefab("PlatformerFloppy", PlatformerScene.FloppyPrefab);

        // Practice map

        // Practical tutorial

        // Questionnaires

        // Chat and multiplayer

        // Avatar, inventory and shop
    }
}
