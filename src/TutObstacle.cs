/*
 * When the object named "Robot" collides, plays the obstacle sound, stops the robot, sets
 * ShakeScreen.shakeTime, disables the robot's collider, and advances the tutorial at step 9.
 */
using UnityEngine;

public class TutObstacle : MonoBehaviour
{
    private void Awake()
    {
    }


    void Start()
    {
    }


    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name == "Robot")
        {
             SoundEffects.Instance.ObstacleSound();
            TutRobot.Instance.Stop();
            ShakeScreen.shakeTime = 1;
            collision.collider.enabled = false;
            if (TutTutorialManager.instance.tutoralIndex == 9) {
                TutTutorialManager.instance.TriggerNextEvent();
            }

        }
    }
}
