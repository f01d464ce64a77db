/*
 * Makes an object a solid stop for any robot. A robot that touches it, either by physical
 * collision or by entering its trigger, is halted, an obstacle sound plays, a screen shake starts
 * with shakeTime set to 1, and a collision is logged in the practice response. Only objects tagged
 * Box register themselves as obstacles at start.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{

    void Awake()
    {

    }

    void Start()
    {
        // Objects with another tag still stop robots but are not listed as obstacles.
        if (this.gameObject.tag == "Box")
        {
            Assets.WebServices.Models.Request.Obstacle obstacle = new Assets.WebServices.Models.Request.Obstacle();
            obstacle.Position = this.transform.position.ToString();
            obstacle.Type = "Box";

            PracticeManager.Instance.practiceResponse.Obstacles.Add(obstacle);
        }
    }

    //the robot stops if it collides with an obstacle
    void OnCollisionEnter(Collision collision)
    {
        // Handles a non-trigger collider, while OnTriggerEnter below repeats the same steps for a
        // trigger collider.
        if (collision.gameObject.name == "Robot" || collision.gameObject.GetComponent<MultiplayerRobot>() != null)
        {
            // Tries the single-player Robot component first, then the multiplayer one, and calls
            // Stop on the one found.
            var robot = (collision.gameObject.GetComponent<Robot>() ?? collision.gameObject.GetComponent<MultiplayerRobot>());
            robot.Stop();
            SoundEffects.Instance.ObstacleSound();
            ShakeScreen.takeCameraPosition();
            ShakeScreen.shakeTime = 1f;

            // Each entry records this obstacle's position and the UTC time.
            Assets.WebServices.Models.Request.RobotCollision robotCollision = new Assets.WebServices.Models.Request.RobotCollision();
            robotCollision.Position = this.transform.position.ToString();
            robotCollision.Obstacle = "Box";
            robotCollision.Time = System.DateTime.UtcNow.ToString();

            PracticeManager.Instance.practiceResponse.RobotCollisions.Add(robotCollision);
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.name == "Robot" || collision.gameObject.GetComponent<MultiplayerRobot>() != null)
        {
            var robot = (collision.gameObject.GetComponent<Robot>() ?? collision.gameObject.GetComponent<MultiplayerRobot>());
            robot.Stop();
            SoundEffects.Instance.ObstacleSound();
            ShakeScreen.takeCameraPosition();
            ShakeScreen.shakeTime = 1f;

            Assets.WebServices.Models.Request.RobotCollision robotCollision = new Assets.WebServices.Models.Request.RobotCollision();
            robotCollision.Position = this.transform.position.ToString();
            robotCollision.Obstacle = "Box";
            robotCollision.Time = System.DateTime.UtcNow.ToString();

            PracticeManager.Instance.practiceResponse.RobotCollisions.Add(robotCollision);
        }
    }
}
