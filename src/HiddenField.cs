/*
 * Registers this object's position as a HiddenField obstacle in the practice response at start.
 * When a robot enters its trigger, it halves the stored student's coins, shows the tutorial fail
 * message and logs a timestamped collision.
 */
using UnityEngine;

public class HiddenField : MonoBehaviour
{
    void Start()
    {
        Assets.WebServices.Models.Request.Obstacle obstacle = new Assets.WebServices.Models.Request.Obstacle();
        obstacle.Position = this.transform.position.ToString();
        obstacle.Type = "HiddenField";

        PracticeManager.Instance.practiceResponse.Obstacles.Add(obstacle);
    }

    //The Player collides can undercover hidden Fields
    void OnTriggerEnter(Collider collision)
    {
        //if it is the robot
        if (collision.gameObject.name == "Robot" || collision.GetComponent<MultiplayerRobot>() != null)
        {
            //halve the number of coins
            GameController.storage.student.Coins = GameController.storage.student.Coins / 2;
            // Looked up by name on every entry, so the scene must contain an object named
            // TutorialManager or Find returns null.
            var tutorialMan = GameObject.Find("TutorialManager").GetComponent(typeof(TutorialManager)) as TutorialManager;
            tutorialMan.ShowFailMessage("hiddenBox");

            // Records this field's position, not the robot's, and the UTC time as a string in the
            // current culture's format.
            Assets.WebServices.Models.Request.RobotCollision robotCollision = new Assets.WebServices.Models.Request.RobotCollision();
            robotCollision.Position = this.transform.position.ToString();
            robotCollision.Obstacle = "HiddenField";
            robotCollision.Time = System.DateTime.UtcNow.ToString();

            PracticeManager.Instance.practiceResponse.RobotCollisions.Add(robotCollision);
        }
    }
}
