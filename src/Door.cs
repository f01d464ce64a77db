using UnityEngine;

//The door controls itself. It has an Open() and Close() api,
//so that the doorTrigger can inform it when to open.
//This leads to really modular code. There could be different triggers
//that open the doors, like motion sensors etc.

// In order to better explain the game to the players, we drew a colored line from the trigger to the door.
// Every door and trigger got a random color at start.

public class Door : MonoBehaviour
{
    public Animator Animator;
    private bool isOpen;
    /// <summary>
    /// Not assigned or read in the shown code.
    /// </summary>
    protected Door door;

    public Collider collider;

    public GameObject FrameA;
    public GameObject FrameB;
    public GameObject SideA;
    public GameObject SideB;

    /// <summary>
    /// Turning the collider off lets the robot pass; the animator only handles the visual.
    /// </summary>
    public void Open()
    {
        isOpen = true;
        Animator.SetBool("IsOpen", isOpen);
        collider.enabled = false;
    }

    /// <summary>
    /// Re-enabling the collider makes the closed door block and stop the robot again.
    /// </summary>
    public void Close()
    {
        isOpen = false;
        Animator.SetBool("IsOpen", isOpen);
        collider.enabled = true;
    }

    /// <summary>
    /// Called by the matching trigger once its path reaches the door, so both share one color.
    /// </summary>
    public void SetColor(Color color)
    {
        this.FrameA.GetComponent<Renderer>().material.SetColor("_Color", color);
        this.FrameB.GetComponent<Renderer>().material.SetColor("_Color", color);
        this.SideA.GetComponent<Renderer>().material.SetColor("_Color", color);
        this.SideB.GetComponent<Renderer>().material.SetColor("_Color", color);
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.name == "Robot" || collision.gameObject.GetComponent<MultiplayerRobot>() != null)
        {
            // A plain Robot is tried first; otherwise the MultiplayerRobot is cast to Robot, which
            // assumes MultiplayerRobot derives from Robot.
            var robot = (collision.gameObject.GetComponent<Robot>() ?? collision.gameObject.GetComponent<MultiplayerRobot>());
            robot.Stop();
            SoundEffects.Instance.ObstacleSound();
            ShakeScreen.takeCameraPosition();
            // One second of shake, the same as for boxes.
            ShakeScreen.shakeTime = 1f;

            Assets.WebServices.Models.Request.RobotCollision robotCollision = new Assets.WebServices.Models.Request.RobotCollision();
            robotCollision.Position = this.transform.position.ToString();
            robotCollision.Obstacle = "Door";
            robotCollision.Time = System.DateTime.UtcNow.ToString();

            PracticeManager.Instance.practiceResponse.RobotCollisions.Add(robotCollision);
        }
    }
}
