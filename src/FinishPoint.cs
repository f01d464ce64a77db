/*
 * Tells PlaygroundManager whether the object named Robot is inside this trigger: true on entry,
 * false on exit.
 */
using UnityEngine;

public class FinishPoint : MonoBehaviour
{
    void Start()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name == "Robot")
        {
            PlaygroundManager.Instance.FinishReached(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.name == "Robot")
        {
            PlaygroundManager.Instance.FinishReached(false);
        }
    }
}
