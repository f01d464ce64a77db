/*
 * Enemy that turns to face the player, lobs cannonballs on a 45-degree arc while the player is
 * within 7 units or for 3.5 seconds after a hit, and on reaching zero health grants coins, effects
 * and experience and removes itself. Its health and damage are raised by the current theory task's
 * difficulty at Start. A record of its spawn state is then added to the level's theoryResponse.
 */
using Assets;
using Assets.WebServices;
using Assets.WebServices.Models.Request;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour
{
    private Transform healthBarObject;
    private Quaternion healthBarRotation;
    private Vector3 startPos;
    public Image healthBar;
    /// <summary>
    /// Base value; Adjustment raises it before health is filled.
    /// </summary>
    float maxHealth = 100;

    float health;

    float dist;
    float distLength;
    bool chaseActive;
    bool cannonReady;

    float damage = 1.1f;

    public GameObject CannonBall;
    public EnemyTypes EnemyType;

    void Start()
    {
        // Must run before health = maxHealth and before the record is built, so that both use the
        // difficulty-raised values.
        Adjustment();
        healthBarObject = transform.Find("HealthBar");
        healthBarRotation = healthBarObject.rotation;
        startPos = transform.position;
        health = maxHealth;

        // The player must be closer than this many units to trigger a shot unless the chase is
        // active.
        distLength = 7f;
        cannonReady = true;

        //in case game stopped and need to send them
        Assets.WebServices.Models.Request.Enemy enemyRequest = new Assets.WebServices.Models.Request.Enemy();
        enemyRequest.Type = EnemyType.ToString();
        enemyRequest.Position = transform.position.ToString();
        enemyRequest.Damage = damage.ToString();
        enemyRequest.Health = health.ToString();
        // The strings capture the values at spawn; later damage taken is not reflected in this
        // record.
        LevelManager.Instance.theoryResponse.Enemies.Add(enemyRequest);
    }
    
    void Update()
    {
        // Once the level has ended, the enemy neither turns nor fires.
        if (LevelManager.Instance.IsLevelEnded())
            return;

        //change forward to stay forward
        healthBarObject.rotation = healthBarRotation;

        //enemy look at player
        dist = Vector3.Distance(Player.Instance.transform.position, transform.position);

        Quaternion rotation = Quaternion.LookRotation(Player.Instance.transform.position - transform.position);
        // y stays forward so only x,z
        rotation.x = rotation.z = 0f;
        transform.rotation = rotation;

        //enemy decides to shoot
        if (dist < distLength || chaseActive)
        {
            // Shoot clears cannonReady at once and sets it again after 3 seconds, so the enemy
            // fires at most once every 3 seconds.
            if (cannonReady)
                StartCoroutine(Shoot());
        }
    }

    public void TakeDamage(float damage)
    {
        health -= damage;
        // Gives the remaining health as a fraction; e.g. 55 of 110 sets the bar half full.
        healthBar.fillAmount = health / maxHealth;

        // By name, so a new hit restarts the running 3.5 seconds rather than a fresh enumerator.
        StopCoroutine("ChaseTime");
        StartCoroutine("ChaseTime");
        // The check uses <= so a hit that overshoots below zero still kills.
        if (health <= 0)
        {
            PlayerStats.Instance.AddCoins();
            SpecialEffects.Instance.Explosion(transform.position); //explosion animation
            SoundEffects.Instance.BombSound();
            GameController.storage.student.AddExperience(2);

            Destroy(this.gameObject);
        }
    }

    IEnumerator ChaseTime()
    {
        chaseActive = true;
        yield return new WaitForSeconds(3.5f);
        chaseActive = false;
    }

    IEnumerator Shoot()
    {
        cannonReady = false;
        // The ball starts one unit above the enemy's position.
        Vector3 sp = transform.position;
        sp.y = sp.y + 1f;
        GameObject fired = Instantiate(CannonBall, sp, Quaternion.identity);
        fired.GetComponent<Rigidbody>().velocity = BallisticVel(45);
        // The ball is removed 10 seconds after launch.
        Destroy(fired, 10f);

        yield return new WaitForSeconds(3f);
        cannonReady = true;
    }

    /// <summary>
    /// Solves projectile range for a launch at the given elevation. For a level target 10 units
    /// away at 45 degrees, tan is 1 and sin(90) is 1, so the speed is sqrt(10 * 9.81), about 9.9,
    /// along a direction rising as fast as it runs.
    /// </summary>
    Vector3 BallisticVel(float angle)
    {
        UnityEngine.Vector3 dir = Player.Instance.transform.position - transform.position;  // get target direction
        float h = dir.y;  // get height difference
        dir.y = 0;  // retain only the horizontal direction
        float dist = dir.magnitude;  // get horizontal distance
        float a = angle * Mathf.Deg2Rad;  // convert angle to radians
        dir.y = dist * Mathf.Tan(a);  // set dir to the elevation angle
        // Changes the effective range by the height difference, divided by the tangent of the
        // angle.
        dist += h / Mathf.Tan(a);  // correct for small height differences
                                   // calculate the velocity magnitude
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            // Touching the enemy passes int.MaxValue, the largest int, as damage to the player.
            Player.Instance.TakeDamage(int.MaxValue);
        }
    }

    void Adjustment()
    {
        // Difficulty is a string, and int.Parse throws if it is not a whole number.
        int diff = int.Parse(TheoryQuestion.theoryTask.Difficulty);

        // For example, difficulty 500 adds 0.5 damage (1.1 to 1.6) and 5 health (100 to 105).
        float extraDamage = diff / 1000f;
        float extraHealth = diff / 100f;
 
        damage += extraDamage;
        maxHealth += extraHealth;
    }
}
