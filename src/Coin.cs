using UnityEngine;

//The coin is taken and turned off if the robot collides with it
public class Coin : MonoBehaviour
{
    /// <summary>
    /// Cached in Start but not read in the shown code.
    /// </summary>
    private Animation anim;

    void Start()
    {
        this.anim = GetComponent<Animation>();

        Assets.WebServices.Models.Request.Obstacle obstacle = new Assets.WebServices.Models.Request.Obstacle();
        obstacle.Position = this.transform.position.ToString();
        obstacle.Type = "Coin";

        // Each coin registers itself in the practice report once, when it starts.
        PracticeManager.Instance.practiceResponse.Obstacles.Add(obstacle);
    }

    void OnTriggerEnter(Collider collision)
    {
        //if the robot collides with the coin
        if (collision.gameObject.name == "Robot" || collision.GetComponent<MultiplayerRobot>() != null)
        {
            //update number of collected coins
            PlaygroundManager.Instance.coinsCollected++;
            //remove coin from the playground
            PlaygroundManager.Instance.InactiveCoin(this.gameObject);
            // Throws if no object named TutorialManager exists in the scene.
            var tutorialMan = GameObject.Find("TutorialManager").GetComponent(typeof(TutorialManager)) as TutorialManager;
            tutorialMan.TriggerEvent("reachCoin");

            Assets.WebServices.Models.Request.RobotCollision robotCollision = new Assets.WebServices.Models.Request.RobotCollision();
            robotCollision.Position = this.transform.position.ToString();
            robotCollision.Obstacle = "Coin";
            // Times are logged in UTC so reports do not depend on the player's time zone.
            robotCollision.Time = System.DateTime.UtcNow.ToString();

            PracticeManager.Instance.practiceResponse.RobotCollisions.Add(robotCollision);
        }
    }
}
