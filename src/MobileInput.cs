using UnityEngine;

/// <summary>
/// Responsible for the movement and appearance of the platformer controls
/// </summary>
public class MobileInput : MonoBehaviour
{
    public static MobileInput Instance;

    /// <summary>
    /// Joystick input: Between -1 and 1.
    /// </summary>
    public float Horizontal;

    public bool Jump;

    [SerializeField]
    private Transform joystickTransform;

    /// <summary>
    /// How fast the joystick "falls" to the neutral position (0)
    /// </summary>
    [SerializeField]
    private float inputGravity;

    /// <summary>
    /// How fast the joystick appearance returns to its neutral position
    /// </summary>
    [SerializeField]
    private float snapBackSpeed;

    [SerializeField]
    private float inputAmplification;

    private RectTransform rectTransform;
    private Canvas canvas;
    private Vector2 joystickRestingPosition;

    private void Awake()
    {
        Instance = this;
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
    }

    private void Start()
    {
        joystickRestingPosition = joystickTransform.position;
    }

    /// <summary>
    /// Touch input sets Horizontal each frame; this decay brings it back to 0 once the touch ends.
    /// </summary>
    private void Update()
    {
        //let Horizontal fall back to 0 over time
        if (Horizontal < 0)
        {
            Horizontal += inputGravity * Time.deltaTime;
            if (Horizontal > 0)
            {
                Horizontal = 0;
            }
        }
        if (Horizontal > 0)
        {
            Horizontal -= inputGravity * Time.deltaTime;
            if (Horizontal < 0)
            {
                Horizontal = 0;
            }
        }

        // The step is per frame, not scaled by time, so the return speed depends on the frame
        // rate.
        joystickTransform.position = Vector2.MoveTowards(joystickTransform.position, joystickRestingPosition, snapBackSpeed);

        //work with a touch input rather than a mouse input
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                Vector2 normPos = Camera.main.ScreenToViewportPoint(touch.position);
                // Only the bottom-left part of the screen (left half, lower 30%) acts as the
                // joystick.
                if (normPos.x < 0.5f && Camera.main.ScreenToViewportPoint(touch.position).y < 0.3f)
                {
                    //clamp and stretch the horizontal position of the touch back to [-1, 1]
                    float horizontal = (touch.position.x - rectTransform.position.x) / (rectTransform.rect.width * canvas.scaleFactor) - 0.5f;
                    horizontal *= (2 + 2 * inputAmplification);
                    horizontal = Mathf.Clamp(horizontal, -1, 1);
                    Horizontal = horizontal;

                    //normalize position of the joystick
                    float joystickMargin = 15 * canvas.scaleFactor;
                    float posX = Mathf.Clamp(touch.position.x, rectTransform.position.x + joystickMargin, rectTransform.position.x + rectTransform.rect.width * canvas.scaleFactor - joystickMargin);
                    joystickTransform.position = new Vector2(posX, joystickTransform.position.y);
                }
                else if (normPos.x >= 0.5f && normPos.y <= 0.8f)
                {
                    Jump = true;
                }
            }
        }
    }
}
