/*
 * A tutorial coin. When it starts, it registers itself as an obstacle in the tutorial's practice
 * response. When the robot touches it, the coin is counted and hidden through the playground
 * manager, the tutorial's reachCoin event fires, and the collision is recorded.
 */
using UnityEngine;

public class TutCoin : MonoBehaviour
{
    Animation anim;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animation>();
        Assets.WebServices.Models.Request.Obstacle obstacle = new Assets.WebServices.Models.Request.Obstacle();
        obstacle.Position = transform.position.ToString();
        obstacle.Type = "Coin";

        // TutPracticeManager's response and its Obstacles list must exist before any coin starts.
        TutPracticeManager.Instance.practiceResponse.Obstacles.Add(obstacle);
    }

    private void OnTriggerEnter(Collider collision)
    {
        // Only an object named exactly Robot collects the coin.
        if (collision.gameObject.name == "Robot")
        {
            // The count lives on the playground manager, so it covers every coin in the scene.
            TutPlaygroundManager.Instance.coinsCollected = TutPlaygroundManager.Instance.coinsCollected + 1;

            TutPlaygroundManager.Instance.InactiveCoin(this.gameObject);

            TutTutorialManager tutorialManager;
            tutorialManager = (TutTutorialManager)GameObject.Find("TutorialManager").GetComponent(typeof(TutTutorialManager));

            tutorialManager.TriggerEvent("reachCoin");

            Assets.WebServices.Models.Request.RobotCollision robotCollision = new Assets.WebServices.Models.Request.RobotCollision();
            robotCollision.Position = transform.position.ToString();
            robotCollision.Obstacle = "Coin";
            // The collision time is stored as UTC text.
            robotCollision.Time = System.DateTime.UtcNow.ToString();

            TutPracticeManager.Instance.practiceResponse.RobotCollisions.Add(robotCollision);
        }
    }
}
