using UnityEngine;
using UnityEngine.SceneManagement;

public class BackButton : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Opens the confirmation pop-up instead of leaving straight away.
    /// </summary>
    public void ConfirmBackButton()
    {
        GameController.Instance.InstantiatePopUp("Confirm");
    }

    public void GoBack()
    {
        PlayerData.Instance.LogOption("Go Back");
        GameController.Instance.BackButton();
    }

    /// <summary>
    /// Logs the same option as GoBack but loads the Skill screen, or the main menu from the sample
    /// practice board, which has no course.
    /// </summary>
    public void CloseAndGoBack()
    {
        PlayerData.Instance.LogOption("Go Back");
        FadeScript.Instance.LevelLoader(GameController.currentScreen == Screens.TestPracticeMap ? Screens.MainMenu : Screens.Skill);
    }
}
