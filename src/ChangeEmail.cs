/*
 * Holds inspector references to an email input, a submit button and an error text, with empty
 * lifecycle methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeEmail : MonoBehaviour
{
    public InputField emailInputField;
    public Button submitButton;
    public Text errors;

    void Start()
    {
    }

    void Update()
    {
    }
}
