/*
 * Runs the join-course form. TryToJoin reads the token and email, locks the input, and starts the
 * service's JoinCourse coroutine with OnJoinCompleted as the callback. On success the skill tree
 * is marked for update and the Courses screen loads; on error the form is unlocked and a message
 * is shown. The static isActive follows whether the component is enabled.
 */
using System;
using System.Text.RegularExpressions;
using Assets.WebServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.WebServices.Models;

public class JoinCourse : MonoBehaviour
{
    public static bool isActive;

    public InputField tokenInputField;
    public InputField emailInputField;
    public Button submitButton;
    public Text errors;

    private void Start()
    {
    }
    public void TryToJoin()
    {
        PlayerData.Instance.LogOption("Submit");

        // Input is locked before the request, and every path that ends without success unlocks it
        // again.
        Interactable(false);

        string tokenStr = tokenInputField.text;

        errors.text = "";

        // Only an empty token is rejected; the email is sent as typed.
        if (string.IsNullOrEmpty(tokenInputField.text))
        {
            errors.text += $"Please insert your token.";
            Interactable(true);
            return;
        }

        StartCoroutine(PlayerData.Instance.MobileServices.JoinCourse(tokenStr, emailInputField.text, OnJoinCompleted));
    }

    private bool IsValidEmail(string email)
    {
        const string MatchEmailPattern =
           @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";

        if (Regex.IsMatch(email, MatchEmailPattern))
        {
            if (Regex.Replace(email, MatchEmailPattern, String.Empty).Length == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    void OnJoinCompleted(Response response)
    {
        if (response.IsError == false)
        {
            PlayerData.SkillTree.UpdateRequired = true;
            FadeScript.Instance.LevelLoader(Screens.Courses, "");
        }
        else
        {
            Debug.LogWarning($"Insert Error Status:{response.StatusCode} Url: {response.Url}");

            Interactable(true);

            // A 404 gets a token-only message; other failures also mention the connection.
            if ((int)response.StatusCode == 404)
            {
                errors.text = $"Please check your token...";
            }
            else
            {
                errors.text = $"Please check your token and internet connection...";
            }
        }
    }

    public void Interactable(bool state)
    {
        // Only the token field and the button change; the email field stays as it is.
        tokenInputField.interactable = submitButton.interactable = state;
    }
    private void OnEnable()
    {
        isActive = true;
    }
    private void OnDisable()
    {
        isActive = false;
    }
}
