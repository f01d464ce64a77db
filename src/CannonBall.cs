/*
 * Handles a cannonball's trigger contact. A hit on the player deals a fixed damage and removes the
 * ball at once, while a hit on the ground spawns a short-lived explosion. Either case plays the
 * bomb sound and appends an EnemysShootEnd record to the level's theoryResponse. Contacts with any
 * other tag, and any contact after the level has ended, do nothing.
 */
using UnityEngine;

public class CannonBall : MonoBehaviour {

    /// <summary>
    /// The same value is subtracted from the player and written into the record as a string, e.g.
    /// "30".
    /// </summary>
    float damage = 30f;

    public GameObject  CannonBallExplosion;
    void Start()
    {

    }


    private void OnTriggerEnter(Collider collision) {
        // checks if level ends because of achieving or
        // not achieving the goal
        if (LevelManager.Instance.IsLevelEnded()) {
            return;
        }

        if (collision.transform.tag == "Player") {
            Player.Instance.TakeDamage(damage);

            SoundEffects.Instance.BombSound();

            Assets.WebServices.Models.Request.EnemysShootEnd shootEnd = new Assets.WebServices.Models.Request.EnemysShootEnd();
            // Status true marks a shot that reached the player; the ground branch records false.
            shootEnd.Status = true;
            shootEnd.Damage = damage.ToString();
            shootEnd.Position = transform.position.ToString();
            shootEnd.Time = (System.DateTime.UtcNow).ToString();
            LevelManager.Instance.theoryResponse.EnemysShootEnd.Add(shootEnd);

            Destroy(gameObject);
        }
        else if (collision.transform.tag == "Ground") {

            Vector3 position = gameObject.transform.position;
            // Turning off the collider stops further trigger calls while the ball lingers for 2.5
            // seconds, so each shot is recorded only once.
            gameObject.GetComponent<SphereCollider>().enabled = false;

            SoundEffects.Instance.BombSound();
            // explosion
            GameObject explosion = Instantiate(CannonBallExplosion, position, Quaternion.identity);

            Assets.WebServices.Models.Request.EnemysShootEnd shootEnd = new Assets.WebServices.Models.Request.EnemysShootEnd();
            shootEnd.Status = false;
            shootEnd.Damage = damage.ToString();
            shootEnd.Position = transform.position.ToString();
            shootEnd.Time = (System.DateTime.UtcNow).ToString();
            LevelManager.Instance.theoryResponse.EnemysShootEnd.Add(shootEnd);

            Destroy(explosion, 2f);
            Destroy(gameObject, 2.5f);
        }
    }
}
