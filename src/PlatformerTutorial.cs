/*
 * Runs the platformer tutorial as a sequence of message boxes. Each tutorial method subscribes
 * one-shot handlers to the opened and closed events, then calls DisplayMessageBox, which shows the
 * text, disables the controls and pauses time. DisplayMessageBox fires the opened handlers at once
 * and clears them. DismissMessageBox restores time and controls, then runs and clears the closed
 * handlers. MovementTutorial starts from Start, and the other tutorial methods are started by name
 * through Invoke on this instance, as the trigger components do.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Platformer tutorial, with explanations for movement, jumping, etc.
/// </summary>
public class PlatformerTutorial : MonoBehaviour
{
    public delegate void MessageBoxClosedHandler();

    public delegate void MessageBoxOpenedHandler();

    public static PlatformerTutorial Instance;

    [SerializeField]
    private MobileInput controls;

    /// <summary>
    /// UI: Explanation box
    /// </summary>
    [SerializeField]
    private GameObject messageBox;

    [SerializeField]
    private Text messageBoxText;

    /// <summary>
    /// Gives the user a hint on which button to press, for different tutorials
    /// </summary>
    [SerializeField]
    private GameObject highlightJoystick, highlightJump, highlightFloppy, highlightHorBear, highlightShootBear;

    [SerializeField]
    private HorizontalBearEnemy horBear;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Zero tiles on both sides keep the tutorial bear turning within its own tile.
        horBear.Init(0, 0);
        Invoke(nameof(MovementTutorial), 0.5f);
    }

    public event MessageBoxOpenedHandler messageBoxOpenedEvent;

    public event MessageBoxClosedHandler messageBoxClosedEvent;

    public void DisplayMessageBox(string text)
    {
        messageBoxText.text = text;
        messageBox.SetActive(true);
        controls.enabled = false;
        // With timeScale at 0, physics stops and scaled-time Invoke delays wait until the box is
        // dismissed.
        Time.timeScale = 0;

        if (messageBoxOpenedEvent != null)
        {
            messageBoxOpenedEvent();
            // Clearing the event after firing means each box runs only the handlers its own
            // tutorial method added.
            messageBoxOpenedEvent = null;
        }
    }

    /// <summary>
    /// Resumes the tutorial after the "next" button is pressed
    /// </summary>
    public void DismissMessageBox()
    {
        messageBox.SetActive(false);
        controls.enabled = true;
        Time.timeScale = 1;

        if (messageBoxClosedEvent != null)
        {
            messageBoxClosedEvent();
            // Handlers are cleared after they run so the next tutorial's box does not hide or
            // reset this one's highlights again.
            messageBoxClosedEvent = null;
        }
    }

    /// <summary>
    /// Tutorial for joystick operations
    /// </summary>
    public void MovementTutorial()
    {
        messageBoxOpenedEvent += () => { highlightJoystick.SetActive(true); };
        messageBoxClosedEvent += () => { highlightJoystick.SetActive(false); };

        DisplayMessageBox("Use the joystick to move the robot!");
    }

    /// <summary>
    /// Tutorial for jumping operations
    /// </summary>
    public void JumpingTutorial()
    {
        RectTransform rectT = messageBox.GetComponent<RectTransform>();
        // oldAnchor is captured by the closed handler below, which puts the box back after it is
        // shifted 200 units left so the jump area stays visible.
        Vector2 oldAnchor = rectT.anchoredPosition;
        rectT.anchoredPosition -= new Vector2(200, 0);

        messageBoxOpenedEvent += () => { highlightJump.SetActive(true); };
        messageBoxClosedEvent += () => { highlightJump.SetActive(false); };
        messageBoxClosedEvent += () => { rectT.anchoredPosition = oldAnchor; };

        DisplayMessageBox("Tap the highlighted area to jump!");
    }

    /// <summary>
    /// Tutorial for collecting floppies
    /// </summary>
    public void FloppyTutorial()
    {
        messageBoxOpenedEvent += () => { highlightFloppy.SetActive(true); };
        messageBoxClosedEvent += () => { highlightFloppy.SetActive(false); };
        // Storing 0 makes LevelGenerator skip the tutorial level on later maps, and Save writes
        // the preference to disk right away.
        messageBoxClosedEvent += () => { PlayerPrefs.SetInt("showPlatformerTutorial", 0); };
        messageBoxClosedEvent += () => { PlayerPrefs.Save(); };

        DisplayMessageBox("Collect all the disks to pass the level!");
    }

    public void HorBearTutorial()
    {
        messageBoxOpenedEvent += () => { highlightHorBear.SetActive(true); };
        messageBoxClosedEvent += () => { highlightHorBear.SetActive(false); };

        DisplayMessageBox("This bear runs along platforms. Jump on its head!");
    }

    public void ShootBearTutorial()
    {
        messageBoxOpenedEvent += () => { highlightShootBear.SetActive(true); };
        messageBoxClosedEvent += () => { highlightShootBear.SetActive(false); };

        DisplayMessageBox("This bear shoots at you. Jump on its head!");
    }
}
