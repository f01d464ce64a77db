// Stand-in for the multiplayer parts of the Unity project's PracticeMap scene: the objects and
// references their scripts use, built in code.
using UnityEngine;
using static SceneKit;

public static class MultiplayerScenes
{
    // The PracticeMap board's multiplayer robot (trigger box, name plate) and disk, inactive until
    // a multiplayer map copies them onto its cells.
    public static void Board(PlaygroundManager playground, Transform board)
    {
        GameObject robot = Obj("MultiplayerRobot", board, typeof(BoxCollider));
        robot.GetComponent<BoxCollider>().isTrigger = true;
        robot.AddComponent<Rigidbody>().isKinematic = true;
        playground.multiplayerRobot = robot.AddComponent<MultiplayerRobot>();
        playground.multiplayerRobot.NamePlate = Obj("NamePlate", robot.transform).AddComponent<TextMesh>();
        robot.SetActive(false);

        GameObject disk = Obj("MultiplayerDisk", board, typeof(BoxCollider));
        disk.GetComponent<BoxCollider>().isTrigger = true;
        playground.multiplayerDisk = disk.AddComponent<MultiplayerDisk>();
        disk.SetActive(false);
    }
}
