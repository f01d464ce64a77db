using UnityEngine;

//The disk is taken and turned off if the multiPlayerRobot collides with it
public class MultiplayerDisk : MonoBehaviour
{
    /// <summary>
    /// Not set here; PlaygroundManager handles the pickup.
    /// </summary>
    public bool collected = false;

    void Start()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        // Only multiplayer robots can collect disks.
        if (other.GetComponent<MultiplayerRobot>() != null)
        {
            PlaygroundManager.Instance.MultiplayerDiskCollected(this);
        }
    }
}
