using UnityEngine;

/// <summary>
/// Responsible for the movement of the platformer character
/// </summary>
public class PlayerPlatformer : MonoBehaviour
{
    public static PlayerPlatformer Instance;

    [SerializeField]
    private bool airborne = true;

    [SerializeField]
    private float jumpForce, verticalSpeed;

    [SerializeField]
    private float movementSpeed;

    [SerializeField]
    private FadeInOut screenFlash;

    private Rigidbody2D body;
    private bool debug;

    [SerializeField]
    public float health = 100;

    private bool jumpPressed;

    [SerializeField]
    private float inputDir;
    private bool moving;
    private float movingFor;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        body = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Gets input and updates movement speed (MoveContinuously)
    /// </summary>
    private void Update()
    {
        // While MoveContinuously is active, input is ignored and movingFor rises, ramping speed to
        // full over half a second.
        if (moving)
        {
            movingFor += Time.deltaTime * 2;
            return;
        }

        if (MobileInput.Instance.Jump || Input.GetButton("Jump"))
        {
            jumpPressed = true;
            // The flag is used up here so that one tap causes one jump.
            MobileInput.Instance.Jump = false;
        }

        float mobileMove = MobileInput.Instance.Horizontal;
        float pcMove = Input.GetAxis("Horizontal");

        //receive input from whichever of joystick/keyboard gives the stronger input
        if (Mathf.Abs(mobileMove) > Mathf.Abs(pcMove))
        {
            inputDir = mobileMove;
        }
        else
        {
            inputDir = pcMove;
        }
    }

    private void FixedUpdate()
    {
        // The jump is done in the physics step, since it changes the body's velocity.
        if (jumpPressed)
        {
            Jump();
            jumpPressed = false;
        }

        debug = false;
        //constantly update movement and force of the player object
        //if player is not moving, input == moveDir == 0, therefore no change to body.velocity
        if (inputDir != 0)
        {
            Move(inputDir);
        }
        debug = true;
    }

    /// <summary>
    /// Touching anything at all, including a wall or an enemy, counts as grounded.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision)
    {
        //if colliding, not airborne
        airborne = false;
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        //if stopped colliding, airborne
        airborne = true;
    }

    public void Damage(float amount)
    {
        screenFlash.StartAnimation();
        // Health is kept between 0 and 100 so the health bar fill stays between 0 and 1.
        health = Mathf.Clamp(health - amount, 0, 100);
        PlayerStats.Instance.healthBar.fillAmount = health / 100;

        if (health <= 0)
        {
            LevelManager.Instance.GameOver();
            // Disabling the component stops the input and movement updates after game over.
            enabled = false;
        }
    }

    /// <summary>
    /// moves the player at different speeds
    /// </summary>
    /// <param name="inputDir"> -1, 0, or 1 to move the player body left, stop it, or right</param>
    public void Move(float inputDir)
    {
        if(debug)
        {
            Debug.Log("Move: " + inputDir);
        }

        //use an existing Vector2 as velocity to not set the y direction to 0
        Vector2 velocity = body.velocity;
        velocity.x = movementSpeed * inputDir;
        if (moving)
        {
            // Scales speed by the ramp: movingFor 0.25 gives a quarter of full speed.
            velocity.x *= Mathf.Clamp01(movingFor);
        }
        body.velocity = velocity;
    }

    public void MoveContinuously(float inputDir)
    {
        this.inputDir = inputDir;
        moving = true;
    }

    public void Stop()
    {
        inputDir = 0f;
        moving = false;
        movingFor = 0f;
    }

    public void Jump()
    {
        // Only the velocity is set, so jump height depends on verticalSpeed; jumpForce is not used
        // here.
        if (!airborne)
        {
            Vector2 velocity = body.velocity;
            velocity.y = verticalSpeed;
            airborne = true;
            body.velocity = velocity;
        }
    }
}
