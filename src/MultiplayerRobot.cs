/*
 * A Robot variant that shows its player name on a text plate and reacts to contact with another
 * multiplayer robot. On such a contact it stops the other robot, plays an obstacle sound, shakes
 * the camera for one second and adds a timestamped collision entry to the practice report.
 */
using Assets.WebServices.Models.Request;
using UnityEngine;

public class MultiplayerRobot : Robot
{
	public TextMesh NamePlate;

	private string playerName;

	public Camera topDownCamera;

	public string CodeLines;

	public static MultiplayerRobot Instance;

	public string PlayerName
	{
		get
		{
			return playerName;
		}
		set
		{
			playerName = value;
			if (NamePlate != null)
			{
				NamePlate.text = playerName;
			}
		}
	}

	public void Awake()
	{
		CodeLines = null;
		// Only the first robot to wake sets the static Instance; later robots leave it unchanged.
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.GetComponent<MultiplayerRobot>() != null)
		{
			(other.gameObject.GetComponent<Robot>() ?? other.gameObject.GetComponent<MultiplayerRobot>()).Stop();
			SoundEffects.Instance.ObstacleSound();
			ShakeScreen.takeCameraPosition();
			ShakeScreen.shakeTime = 1f;
			RobotCollision robotCollision = new RobotCollision();
			robotCollision.Position = transform.position.ToString();
			robotCollision.Obstacle = "MultiplayerRobot";
			robotCollision.Time = System.DateTime.UtcNow.ToString();
			PracticeManager.Instance.practiceResponse.RobotCollisions.Add(robotCollision);
		}
	}
}
