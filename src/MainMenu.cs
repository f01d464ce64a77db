using UnityEngine;

/// <summary>
/// Script of the main menu: a player with no stored student is asked to register first.
/// </summary>
public class MainMenu : MonoBehaviour
{
    void Start()
    {
        if (string.IsNullOrEmpty(GameController.storage.student.StudentId))
            GameController.Instance.InstantiatePopUp("Register");
    }
}
