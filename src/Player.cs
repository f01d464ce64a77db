/*
 * Moves, shoots and damages the player in the shooter levels and feeds events to LevelManager.
 * Movement input is read each frame only until LevelManager reports the level ended. Each shot
 * fires three projectiles and logs one shot event into the theory report. When health reaches zero
 * it sends a zero result with the current coins and then triggers game over.
 */
using Assets.WebServices.Models.Request;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class Player : MonoBehaviour
{
	public GameObject projectile;

	public GameObject projectileSpawn;

	public GameObject playerModel;

	private Animator modelAnimator;

	private Rigidbody rb;

	public static Player Instance;

	[HideInInspector]
	public float health;

	[HideInInspector]
	public float maxHealth;

	private void Awake()
	{
		Instance = this;
		rb = GetComponent<Rigidbody>();
	}

	private void Start()
	{
		modelAnimator = playerModel.GetComponent<Animator>();
		// Health starts full at 100, and TakeDamage and AddEnergy set the health bar fill to
		// health divided by maxHealth.
		maxHealth = 100f;
		health = maxHealth;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			Shoot();
		}
		if (!LevelManager.Instance.IsLevelEnded())
		{
			CheckInput();
		}
	}

	private void CheckInput()
	{
		float speed = 10f;
		float vertical = CrossPlatformInputManager.GetAxis("Vertical");
		float horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
		Vector3 direction = new Vector3(horizontal, 0f, vertical);
		// Velocity is assigned directly every frame, so zero input stops the player at once.
		rb.velocity = direction * speed;
		if (vertical != 0f || horizontal != 0f)
		{
			modelAnimator.SetInteger("state", 1);
			// The Lerp factor grows with total game time: at 20 seconds it is 0.5, and from 40
			// seconds onward the turn completes in a single frame.
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(direction), Time.time * 0.025f);
		}
		else
		{
			modelAnimator.SetInteger("state", 0);
		}
	}

	public void Shoot()
	{
		if (!LevelManager.Instance.IsLevelEnded())
		{
			SoundEffects.Instance.ShootSound();
			// Three copies spawn at the same point, each started with a different Run value, and
			// only one shot event is logged for all three.
			Instantiate(projectile, projectileSpawn.transform.position, projectileSpawn.transform.rotation).GetComponent<Projectile>().Run(10f);
			Instantiate(projectile, projectileSpawn.transform.position, projectileSpawn.transform.rotation).GetComponent<Projectile>().Run(0f);
			Instantiate(projectile, projectileSpawn.transform.position, projectileSpawn.transform.rotation).GetComponent<Projectile>().Run(-10f);
			PlayerShoot playerShoot = new PlayerShoot();
			playerShoot.Position = transform.position.ToString();
			playerShoot.Time = System.DateTime.UtcNow.ToString();
			LevelManager.Instance.theoryResponse.PlayerShoot.Add(playerShoot);
		}
	}

	public void TakeDamage(float damage)
	{
		if (!LevelManager.Instance.IsLevelEnded())
		{
			health -= damage;
			PlayerStats.Instance.healthBar.fillAmount = health / maxHealth;
			if (health <= 0f)
			{
				SpecialEffects.Instance.Explosion(transform.position);
				SoundEffects.Instance.BombSound();
				// The result is sent before GameOver sets levelEnd, because SendResult does not
				// check that flag itself.
				LevelManager.Instance.SendResult(0, PlayerStats.Instance.coins);
				LevelManager.Instance.GameOver();
			}
		}
	}

	public void AddEnergy(float energy)
	{
		health += energy;
		PlayerStats.Instance.healthBar.fillAmount = health / maxHealth;
		if (health > maxHealth)
		{
			health = maxHealth;
		}
	}
}
