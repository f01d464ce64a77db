/*
 * Launches a shot with a single force push. When it hits an Enemy or Ground collider, it adds a
 * PlayerShootEnd record to LevelManager's theoryResponse and destroys itself. Other tags are
 * ignored, and the shot keeps moving.
 */
using UnityEngine;
using Assets.WebServices.Models.Request;
using System;

public class Projectile : MonoBehaviour
{
    public float Range;
    public float Speed;

    float Damage;

    void Start()
    {
        // Damage is fixed at 25 here on Start.
        Damage = 25f;       
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.tag == "Enemy")
        {
            collision.transform.GetComponent<Enemy>().TakeDamage(Damage);

            PlayerShootEnd playerShootEnd = new PlayerShootEnd();
            
            playerShootEnd.Status = true;
            playerShootEnd.EnemyType = collision.gameObject.GetComponent<Enemy>().EnemyType.ToString();
            playerShootEnd.Position = transform.position.ToString();
            playerShootEnd.Time = DateTime.UtcNow.ToString();

            LevelManager.Instance.theoryResponse.PlayerShootEnd.Add(playerShootEnd);                
            Destroy(gameObject);
        } else if (collision.transform.tag == "Ground")
        {
            PlayerShootEnd playerShootEnd = new PlayerShootEnd();
            
            playerShootEnd.Status = true;
            playerShootEnd.EnemyType = "Ground";
            playerShootEnd.Position = transform.position.ToString();
            playerShootEnd.Time = DateTime.UtcNow.ToString();

            LevelManager.Instance.theoryResponse.PlayerShootEnd.Add(playerShootEnd);        

            Destroy(gameObject);

        }
    }

    /// <summary>
    /// Turns the shot by angle degrees about its Y axis and pushes it once along its new forward by
    /// Speed. It is destroyed after 4 seconds if it has not hit anything.
    /// </summary>
    public void Run(float angle)
    {                
                        
        transform.Rotate(0, angle, 0);

        GetComponent<Rigidbody>().AddForce(transform.forward * Speed);
        Destroy(gameObject, 4);         
    }
}
