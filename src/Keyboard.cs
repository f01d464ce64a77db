/*
 * Implements an on-screen keyboard that edits _text, a copy of the focused Text with redSeparator
 * marking the cursor. Draggable sets inputField and _text when a line gets focus. Each edit works
 * at the first position of the marker, writes _text back to inputField, and logs the key into
 * PracticeManager's practiceResponse.
 */
using UnityEngine;
using UnityEngine.UI;

using System;


using Assets.WebServices.Models.Request;

public class Keyboard : MonoBehaviour
{
    /// <summary>
    /// Text currently being edited; while it is null, the editing keys do nothing.
    /// </summary>
    public Text inputField;
    [HideInInspector] 
    public string redSeparator = "<color=red>|</color>";
    private float delay;
    private float cursorDelay = 0.5f;
    private bool blink = false;

    [HideInInspector] 
    public string _text;
    [HideInInspector] 
    public bool isUpperCase = false;
    
    //signs
    [HideInInspector] 
    public bool isSignsLayout = false;
    
    public GameObject signLayout;
    public GameObject letterLayout;
    public GameObject beforeLastRowSignLayout;
    public GameObject lastRowSignLayout;
    [HideInInspector] 
    public bool isSignsLayoutLastRow = false;

    /// <summary>
    /// Set by Awake, so the last keyboard to wake is the one other classes reach.
    /// </summary>
    public static Keyboard Instance;
    
    void Awake()
    {
        Instance = this;
    }
    
    public void OnKeyPress(string key)
    {
        if (inputField != null)
        {
            if (isUpperCase == true)
            {
                key = key.ToUpper();
            }

            // Text goes in before the marker, so the cursor stays after it: "ab" plus the cursor
            // and "c" yields "abc" plus the cursor.
            int cursorPosition = _text.IndexOf(redSeparator);

            _text = _text.Insert(cursorPosition, key);
            
            inputField.text = _text;
                   
            PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard(key));
        }
    }

    public void RemoveChar()
    {
        if (inputField != null)
        {
            // Targets the character left of the cursor. With the cursor at position 0, the whole
            // code block is removed through MainContent instead.
            int cursorPosition = _text.IndexOf(redSeparator)-1;
            if (cursorPosition < 0)
            {
                MainContent.Instance.RemoveCodeBlock();
                return;
            }
            
            _text = _text.Remove(cursorPosition, 1);
            
            inputField.text = _text;   
            
            PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard("Backspace"));
        }
    }

    public void MoveSeparator(String dir)
    {
        if (inputField == null)
        {
            return;
        }
        
        if (dir == "left")
        {
            int cursorPosition = _text.IndexOf(redSeparator);

            // Swaps the marker with the character on its left: "ab|c" loses 'b', then the marker
            // becomes "|b", giving "a|bc".
            if (cursorPosition >= 1)
            {
                char charOnLeft = _text[cursorPosition-1];
            
                _text = _text.Remove(_text.IndexOf(redSeparator)-1, 1);
            
                _text = _text.Replace(redSeparator, redSeparator + charOnLeft);

                inputField.text = _text;   
            }
        }
        else
        {
            // Index of the first character after the marker's closing tag, which swaps to the
            // marker's left side.
            int cursorPosition = _text.IndexOf(redSeparator) + redSeparator.Length;
            
            if (cursorPosition < _text.Length)
            {
                
                char charOnRight = _text[cursorPosition];

                _text = _text.Remove(_text.IndexOf(redSeparator) + redSeparator.Length, 1);

                _text = _text.Replace(redSeparator, charOnRight + redSeparator);

                inputField.text = _text;    
            }
        }        

            // Logs the direction in uppercase on every call, even when the cursor was already at
            // an end. Any dir other than "left" acts as right.
            PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard(dir.ToUpper()));
    }

    public void NewLine()
    {
        if (inputField != null)
        {
            int cursorPosition = _text.IndexOf(redSeparator);

            // Uses the platform's newline sequence, inserted at the cursor.
            _text = _text.Insert(cursorPosition, System.Environment.NewLine);
            
            inputField.text = _text;
            
            PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard("Enter"));
        }
    }

    public void ChangeLetterCase()
    {
        isUpperCase = !isUpperCase;

        // Only active Text children are returned, so captions on a hidden layout keep their case.
        Text[] keys = GetComponentsInChildren<Text>();
        if(isUpperCase == true)
        {   
            foreach (Text key in keys)
            {
                // The Enter, Shift and Space captions keep their case.
                if (key.text.ToUpper() != "ENTER" && key.text.ToUpper() != "SHIFT" && key.text.ToUpper() != "SPACE")
                {
                    key.text = key.text.ToUpper();
                }
            }
            
            PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard("Uppercase"));
        }
        else
        {
            foreach (Text key in keys)
            {
                if (key.text.ToUpper() != "ENTER" && key.text.ToUpper() != "SHIFT" && key.text.ToUpper() != "SPACE")
                {
                    key.text = key.text.ToLower();
                }
            }
            
            PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard("Lowercase"));
        }
    }

    public void SwitchLayout()
    {
        isSignsLayout = !isSignsLayout;
        
        if (isSignsLayout == true)
        {
            letterLayout.SetActive(false);
            signLayout.SetActive(true);

            PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard("Numbers"));
        }
        else
        {
            letterLayout.SetActive(true);
            signLayout.SetActive(false);

            // Going back to letters also resets the sign layout to its first set of rows, so it
            // opens there next time.
            isSignsLayoutLastRow = false;
            beforeLastRowSignLayout.SetActive(true);
            lastRowSignLayout.SetActive(false);
            
            PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard("Letters"));
        }
    }

    /// <summary>
    /// Toggles between two sets of sign rows, and logs "Signs" in both directions.
    /// </summary>
    public void SwitchSignRows()
    {
        isSignsLayoutLastRow = !isSignsLayoutLastRow;
        
        if (isSignsLayoutLastRow == true)
        {
            beforeLastRowSignLayout.SetActive(false);
            lastRowSignLayout.SetActive(true);
        }
        else
        {
            beforeLastRowSignLayout.SetActive(true);
            lastRowSignLayout.SetActive(false);
        }
        
        PracticeManager.Instance.practiceResponse.Keyboard.Add(new Assets.WebServices.Models.Request.Keyboard("Signs"));
    }
}
