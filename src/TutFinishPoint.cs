/*
 * Tells TutPlaygroundManager whether the object named "Robot" is inside this trigger: true when it
 * enters, false when it leaves.
 */
using UnityEngine;

public class TutFinishPoint : MonoBehaviour
{
    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Robot")
        {
            TutPlaygroundManager.Instance.FinishReached(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.name == "Robot")
        {
            TutPlaygroundManager.Instance.FinishReached(false);
        }
    }
}
