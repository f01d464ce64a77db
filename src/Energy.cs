/*
 * Energy pickup: when the player enters its trigger, it gives the player the inspector-set energy
 * amount, plays a sound, adds an item record with type, position and UTC time to the level's
 * theoryResponse, and removes itself.
 */
using Assets.WebServices.Models.Request;
using UnityEngine;
using UnityEngine.UI;

public class Energy : MonoBehaviour
{
    public float energy;

    void Start()
    {
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.tag == "Player")
        {
            Player.Instance.AddEnergy(energy);
            SoundEffects.Instance.PickUpSound();

            //message to server about surveillance data about item
            Item itemRequest = new Item();
            itemRequest.Type = Collectables.Energy.ToString();
            itemRequest.Position = transform.position.ToString();
            // The DateTime is formatted with the current culture's default format.
            itemRequest.Time = System.DateTime.UtcNow.ToString();
            LevelManager.Instance.theoryResponse.Items.Add(itemRequest);
            Destroy(gameObject);
        }
    }
}
