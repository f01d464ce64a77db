/*
 * Consent dialog that sends the player's choice to the server and applies it only on success. Its
 * buttons are disabled while UpdateStudent runs. On success the choice is stored on the student,
 * saved and the dialog closed. On an error the buttons are turned back on so the player can choose
 * again. The static isActive is true from Start until a success.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.WebServices;

public class ConsentMessage : MonoBehaviour
{
    public static bool isActive;
    public static bool givenConsent = false;
    public Button grantButton, denyButton;

    public void Start()
    {
        isActive = true;
    }

    /// <summary>
    /// With grantButton assigned, both assigned buttons are switched; otherwise the buttons are
    /// looked up by the names "OptIn", "YES" and "NO". When an "OptIn" object exists, only that one
    /// is switched.
    /// </summary>
    public void Interactable(bool state)
    {
        if (grantButton)
        {
            // denyButton must be assigned whenever grantButton is.
            grantButton.interactable = denyButton.interactable = state;
        }
        else
        {
            GameObject yesButton = GameObject.Find("YES");
            GameObject noButton = GameObject.Find("NO");
            GameObject optIn = GameObject.Find("OptIn");
            if (optIn)
                optIn.GetComponent<Button>().interactable = state;
            else
            {
                yesButton.GetComponent<Button>().interactable = state;
                noButton.GetComponent<Button>().interactable = state;
            }
        }
    }

    public void GiveConsent(bool isConsentGiven)
    {
        Interactable(false);
        // Set before the request so that the callback stores the same value that was sent.
        givenConsent = isConsentGiven;
        PlayerData.Instance.LogOption("OptOut-" + isConsentGiven.ToString());
        StartCoroutine(PlayerData.Instance.MobileServices.UpdateStudent(GameController.storage.student, givenConsent, OnConsentGiven));
    }

    private void OnConsentGiven(Response response)
    {
        if (!response.IsError)
        {
            GameController.storage.student.IsConsentGiven = givenConsent;
            GameController.Instance.SaveData();
            isActive = false;
            // On the Options screen the screen is reloaded so that it shows the new choice; from
            // anywhere else the game goes back.
            if (GameController.currentScreen == Screens.Options)
                FadeScript.Instance.LevelLoader(Screens.Options);
            else
                GameController.Instance.BackButton();
        }
        else
        {
            Debug.LogWarning("Insert Error Status:" + response.StatusCode + " Url: " + response.Url);
            Interactable(true);
        }
    }
}
