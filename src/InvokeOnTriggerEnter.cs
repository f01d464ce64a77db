/*
 * On the first trigger entry by any collider, asks the PlatformerTutorial instance to run
 * methodName after delay seconds. Later entries do nothing, even after an empty-name warning.
 */
using UnityEngine;

public class InvokeOnTriggerEnter : MonoBehaviour
{

    [SerializeField]
    private string methodName;

    [SerializeField]
    private float delay;

    private bool triggered;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (triggered)
        {
            return;
        }
        triggered = true;

        if (string.IsNullOrEmpty(methodName))
        {
            Debug.LogWarning("No method specified!");
            return;
        }

        PlatformerTutorial.Instance.Invoke(methodName, delay);
    }
}
