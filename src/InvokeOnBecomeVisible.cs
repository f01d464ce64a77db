/*
 * The first time this object becomes visible, asks the PlatformerTutorial instance to run
 * methodName after delay seconds, and it does nothing on later calls.
 */
using UnityEngine;

public class InvokeOnBecomeVisible : MonoBehaviour
{
    [SerializeField]
    private string methodName;

    [SerializeField]
    private float delay;

    private bool triggered;

    private void OnBecameVisible()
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
