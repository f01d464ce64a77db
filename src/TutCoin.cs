using UnityEngine;

/// <summary>
/// Tutorial coin; registers itself as an obstacle and records the robot's pickup.
/// </summary>
public class TutCoin : MonoBehaviour
{
    Animation anim;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animation>();
        Assets.WebServices.Models.Request.Obstacle obs = new Assets.WebServices.Models.Request.Obstacle();
        obs.Position = transform.position.ToString();
        obs.Type = "Coin";

        // Runs in Start, so TutPracticeManager.Instance and its response must already exist.
        TutPracticeManager.Instance.practiceResponse.Obstacles.Add(obs);
    }

    private void OnTriggerEnter(Collider collision)
    {
        // The match is by object name, so the robot must be named exactly "Robot".
        if (collision.gameObject.name == "Robot")
        {
            TutPlaygroundManager.Instance.coinsCollected = TutPlaygroundManager.Instance.coinsCollected + 1;

            TutPlaygroundManager.Instance.InactiveCoin(this.gameObject);

            TutTutorialManager tm;
            tm = ((TutTutorialManager)GameObject.Find("TutorialManager").GetComponent(typeof(TutTutorialManager)));

            tm.TriggerEvent("reachCoin");

            Assets.WebServices.Models.Request.RobotCollision rc = new Assets.WebServices.Models.Request.RobotCollision();
            rc.Position = transform.position.ToString();
            rc.Obstacle = "Coin";
            rc.Time = System.DateTime.UtcNow.ToString();

            TutPracticeManager.Instance.practiceResponse.RobotCollisions.Add(rc);
        }
    }
}
