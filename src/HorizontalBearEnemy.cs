/*
 * Enemy that walks horizontally at Velocity and turns around, mirroring its sprite, when its x
 * leaves the range [xLeft, xRight] that Init sets from tile counts. A player touching it from
 * directly above destroys it and adds coins. Any other player contact damages the player and turns
 * the bear around.
 */
using UnityEngine;

/// <summary>
/// Slow enemy that runs into one direction and flips around at the end of its platform
/// </summary>
public class HorizontalBearEnemy : MonoBehaviour
{
    [SerializeField]
    private float touchDamage;

    private Vector2 center;
    private float extentsX;
    private bool init = true;
    private Rigidbody2D rb;
    private SpriteRenderer spr;
    private float xLeft;
    private float xRight;

    [SerializeField]
    private float Velocity;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        spr = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void FixedUpdate()
    {
        float xPos = transform.position.x;
        // Only the sign of Velocity changes here, and the velocity is written every physics step
        // with y set to 0.
        if (xPos < xLeft || xPos > xRight)
        {
            Flip();
        }
        rb.velocity = new Vector2(Velocity, 0);
    }

    private void Flip()
    {
        Velocity *= -1;
        spr.flipX = !spr.flipX;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            //jump on the head
            if (collision.contacts[0].normal == Vector2.down)
            {
                Destroy(gameObject);
                PlayerStats.Instance.AddCoins();
            }
            else
            {
                PlayerPlatformer.Instance.Damage(touchDamage);
                // Turning after a hit sends the bear away from the player.
                Flip();
            }
        }
    }

    /// <summary>
    /// Initialize the tiles to run down
    /// </summary>
    public void Init(int tilesLeft, int tilesRight)
    {
        center = GetComponent<Collider2D>().bounds.center;
        // The 0.05 margin widens the half-width, which pulls the turn points slightly further
        // inside the tile edges.
        extentsX = GetComponent<Collider2D>().bounds.extents.x + 0.05f;

        // Example: with tileWidth 4 and extentsX 0.75, collisionOffsetX is 1.25, so at x = 10 with
        // 1 tile left and 2 right, xLeft = 4.75 and xRight = 19.25.
        float collisionOffsetX = LevelGenerator.Instance.tileWidth / 2f - extentsX;
        xLeft = transform.position.x - collisionOffsetX - tilesLeft * LevelGenerator.Instance.tileWidth;
        xRight = transform.position.x + collisionOffsetX + tilesRight * LevelGenerator.Instance.tileWidth;
    }

    private void OnDrawGizmos()
    {
        // Draws the patrol line only for cameras whose culling mask includes this object's layer.
        if ((Camera.current.cullingMask & (1 << gameObject.layer)) > 0)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(new Vector3(xLeft, transform.position.y), new Vector3(xRight, transform.position.y));
        }
    }
}
