/*
 * Collectible disk: it registers itself with PlayerStats on Start, and on trigger contact with the
 * player it reports the collection and removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Disk : MonoBehaviour
{
    private void Start()
    {
        PlayerStats.Instance.RegisterDisk();
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.tag == "Player")
        {
            PlayerStats.Instance.DiskCollected();
            Destroy(gameObject);
        }
    }
}
