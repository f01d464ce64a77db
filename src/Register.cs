/*
 * Registers a new player by name. TryToRegister locks the form, checks the name and sends it as
 * JSON through PlayerData's MobileServices coroutine. OnRegisterCompleted then either stores the
 * returned id and token and leaves the screen, or unlocks the form and shows an error. The static
 * isActive flag follows whether this form is enabled.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.WebServices;
using Assets.WebServices.Models;
using Newtonsoft.Json;

public class Register : MonoBehaviour {
    public static bool isActive = false;
    public InputField nameInputField;
    public InputField emailInputField;
    public Button submitButton;
    public Text errors;
    void Start() {
        // Randomize on first load        
        string random = (Random.Range(0, 10000)).ToString();
        
        // Random.Range with ints excludes the upper bound, giving Player0 to Player9999.
        nameInputField.text = "Player" + random;
        
    }

    public void TryToRegister() {

        // The form stays locked until the empty-name check or the error branch of the callback
        // unlocks it, so a second submit cannot start while one is pending.
        Interactable(false);
        
        var username = nameInputField.text;

        errors.text = "";

        if (string.IsNullOrEmpty(nameInputField.text)) {
            errors.text += "Please insert your name.";
            Interactable(true);
            return;
        }
        
        // Serializing the name escapes quotes and backslashes; the name Ann gives {"Name":"Ann"}.
        var userData = "{\"Name\":" + JsonConvert.SerializeObject(username) + "}";

        StartCoroutine(PlayerData.Instance.MobileServices.RegisterStudent(userData, OnRegisterCompleted));
    }
    
    public void Interactable(bool state) {
        emailInputField.interactable = submitButton.interactable = nameInputField.interactable = state;            
    }
    
	/// <summary>
	/// Returns true only when the pattern matches and removing every match leaves nothing, so the
	/// whole string must be made of matches.
	/// </summary>
	private bool IsValidEmail(string email) {
        string pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
        if (Regex.IsMatch(email, pattern)) {
            if (Regex.Replace(email, pattern, string.Empty).Length == 0) {
                return true;
            }
			return false;			 
        }
		return false;        
    }
        
    private void OnRegisterCompleted(Response response) {
        Student registeredStudent = response.TryParseJson<Student>();
                        
        // Only status 201 counts as success. registeredStudent is used only in this branch.
        if (!response.IsError && (int)response.StatusCode == 201) {
            GameController.storage.student.StudentId = registeredStudent.StudentId;
            GameController.storage.student.Name = nameInputField.text;

            // Ignores case: any name containing this phrase marks the practical tutorial as
            // already shown.
            if (GameController.storage.student.Name.ToLower().Contains("iknowthisgame"))
            {
                GameController.storage.isPracticalTutorialShown = true;
            }

            GameController.storage.student.api_token = registeredStudent.api_token;
            
            GameController.Instance.SaveData();                        

            isActive = false;
            GameController.Instance.BackButton();            
        } else {            
             Debug.LogWarning("Insert Error Status:" + response.StatusCode + " Url: " + response.Url);
			 Interactable(true);
            // A 409 is shown as a taken username; every other failure, a non-201 success code
            // included, gets the generic message.
            if ((int)response.StatusCode == 409) {
				errors.text = "Username already taken.";
			}
			else {
				errors.text = "An error happened. Please try again.";	
			}
        }
    }
    
    void OnEnable(){
        isActive = true;
    }
    
    void OnDisable(){
        isActive = false;
    }
}
