using UnityEngine;

/// <summary>
/// Keeps the chosen way of exploring theory maps across scenes. TopDown until the Options screen
/// chooses Platformer.
/// </summary>
public class ExplorationModeManager : MonoBehaviour
{
    public static ExplorationModeManager Instance;

    public ExplorationMode CurrentMode = ExplorationMode.TopDown;

    private void Awake()
    {
        // Kept across scenes with the DontDestroy canvas it sits under.
        Instance = this;
    }

    /// <summary>
    /// For the Options screen's mode selector: 0 is TopDown, 1 is Platformer.
    /// </summary>
    public void SetMode(int mode)
    {
        CurrentMode = (ExplorationMode)mode;
    }
}
