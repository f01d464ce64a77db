/*
 * Shows tutorial and warning texts in an animated box. Entries sit in two dictionaries built in
 * Awake, and an entry's followingEntry names the next one, forming chains such as codeButton
 * through codeButton4. TriggerEvent filters names, shows each non-hint entry only once by
 * recording it in practicalTutorialsShown, and types the text letter by letter. CloseEvent hides
 * the box and then either triggers the next entry in the chain or fades the background out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// followingEntry stays null at the end of a chain, which CloseEvent checks.
/// </summary>
public class TutorialEntry {
    public string text;
    public string followingEntry; // idx of entry, that should be shown after
}

[Serializable]
public class TutorialManager : MonoBehaviour
{

    public static TutorialManager instance;
    public Dictionary<string, TutorialEntry> tutorial;
    /// <summary>
    /// Only hiddenBox is listed here, and the tutorial dictionary holds the same entry object under
    /// that key.
    /// </summary>
    public Dictionary<string, TutorialEntry> message;
    public Animator animator;
    public Text tutorialText;
    public Image color;

    [HideInInspector]
    public string currentTutorial;

    void Awake()
    {
        message = new Dictionary<string, TutorialEntry>();
        message.Add("hiddenBox", new TutorialEntry() { text = "Oh no! A hidden field was passed so your coins were reduced by half..." });

        tutorial = new Dictionary<string, TutorialEntry>();
        tutorial.Add("introduce", new TutorialEntry() { text = "Hello and welcome to the space mission! See the mission's task in the tab 'Objective'." });
        tutorial.Add("toggleButton", new TutorialEntry() { text = "Use this button to open and close the coding mode." });
        tutorial.Add("codeButton", new TutorialEntry() { text = "Drag and drop the code blocks on the left side into the editor window or use the 'add' button.", followingEntry = "codeButton2" });
        tutorial.Add("codeButton2", new TutorialEntry() { text = "To remove a certain command line just drag the line and move it to the 'drop' button.", followingEntry = "codeButton3" });
        tutorial.Add("codeButton3", new TutorialEntry() { text = "It is also possible to shift single lines in the code. Drag the line in the editor and drop it into the trash bin.", followingEntry = "codeButton4" });
        tutorial.Add("codeButton4", new TutorialEntry() { text = "To execute the code press the red button 'Run'." });
        tutorial.Add("reachCoin", new TutorialEntry() { text = "Congratulation, a coin was reached! With each coin the credit is increased, do not forget to visit the shop in the main menu." });
        tutorial.Add("printCommand", new TutorialEntry() { text = "Use the 'print' command to let Rob say something. In some levels a certain output is necessary." });
        tutorial.Add("runCode", new TutorialEntry() { text = "This tab shows the actual output and possible issues in the code.", followingEntry = "runCode2" });
        tutorial.Add("runCode2", new TutorialEntry() { text = "Hit the 'Play' button to let Rob execute the code finally." });
        tutorial.Add("switch", new TutorialEntry() { text = "For more special characters (e.g. [ ] !) press 'More' button." });
        tutorial.Add("hiddenBox", message["hiddenBox"]);




        // A second manager destroys its own object, so the first one keeps serving the static
        // instance.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);


    }

    public void getTutorialByKey(string key)
    {

        // Stopping earlier coroutines keeps two texts from typing into tutorialText at once. An
        // unknown key throws KeyNotFoundException before currentTutorial changes.
        StopAllCoroutines();
        StartCoroutine(showTextByLetters(tutorial[key].text));


        currentTutorial = key;

    }

    // https://stackoverflow.com/a/34665192
    IEnumerator showTextByLetters(string text)
    {
        string displayText = "";
        // Running to text.Length inclusive makes the last step show the whole text. Each step
        // waits 0.018 s of scaled time, so a 100-character text takes 101 steps, about 1.8 s, and
        // typing stalls while Time.timeScale is 0.
        for (int i = 0; i <= text.Length; i++)
        {
            displayText = text.Substring(0, i);
            tutorialText.text = displayText;
            yield return new WaitForSeconds(0.018f);
        }

    }

    public bool IsPractitcalTutorialShown(string tutorialIdx)
    {
        return GameController.storage.practicalTutorialsShown.Contains(tutorialIdx);
    }

    public string getFollowingElement(string tutorialIdx)
    {
        return tutorial[tutorialIdx].followingEntry;
    }

    public void AddPracticalTutorialShown(string tutorialIdx)
    {
        GameController.storage.practicalTutorialsShown.Add(tutorialIdx);
    }

    public void ShowFailMessage(string eventName)
    {
        // Red is set even when eventName has no message, and in that case the box does not open.
        color.color = Color.red;
        if (message.ContainsKey(eventName))
        {
            animator.SetBool("IsOpen", true);
            tutorialText.text = message[eventName].text;
        }
    }

    /// <summary>
    /// The chain heads introduce, toggleButton, codeButton and runCode are missing from the list
    /// below, so this method ignores them; only a direct getTutorialByKey call shows them.
    /// </summary>
    public void TriggerEvent(string eventName)
    {
        // Only listed events (chained entries included) and keys starting with "hint" pass;
        // Substring throws for names under 4 characters that match none of the earlier checks.
        if ((eventName != "switch" && eventName != "hiddenBox" &&
            eventName != "printCommand" && eventName != "reachCoin" &&
            eventName != "codeButton2" && eventName != "codeButton3" && eventName != "codeButton4" && eventName != "runCode2" &&
            eventName.Substring(0, 4) != "hint")) { return; }
        color.color = new Color(0.5810443f, 0.8470588f, 0.2964706f, 0.9490196f);
        // An entry that was already shown only sets the box colour and returns.
        if (!IsPractitcalTutorialShown(eventName))
        {
            Debug.Log("event not shown yet");
            GameObject tutorialBackground = GameObject.Find("TutorialBackground");
            // The background is moved to the front at 80% opacity, then the box is placed above
            // it.
            tutorialBackground.transform.SetAsLastSibling();
            Image tutorialBackgroundImg = tutorialBackground.GetComponent<Image>();
            tutorialBackgroundImg.color = new Color(tutorialBackgroundImg.color.r, tutorialBackgroundImg.color.g, tutorialBackgroundImg.color.b, 0.8f);
            GameObject tutorialBox = GameObject.Find("TutorialBox");
            tutorialBox.transform.SetAsLastSibling();
            animator.SetBool("IsOpen", true);
            getTutorialByKey(eventName);
            // Hint events are never recorded, so they show every time they are triggered.
            if(eventName.Substring(0, 4) != "hint") 
            {
                AddPracticalTutorialShown(eventName);
            }
        }
    }

    public void CloseEvent()
    {

        animator.SetBool("IsOpen", false);
        // currentTutorial must already be set by getTutorialByKey, because a null key makes the
        // dictionary throw.
        string followingElement = getFollowingElement(currentTutorial);
        Debug.Log(followingElement + "should now be shown");
        // For example, closing codeButton2 triggers codeButton3, while closing codeButton4 ends
        // the chain and runs the else branch.
        if (followingElement!=null)
        {
            TriggerEvent(followingElement);
        } else
        {
            GameObject tutorialBackground = GameObject.Find("TutorialBackground");
            // Sending the background to the back and setting its alpha to 0 undoes what
            // TriggerEvent did.
            tutorialBackground.transform.SetAsFirstSibling();
            Image tutorialBackgroundImg = tutorialBackground.GetComponent<Image>();
            tutorialBackgroundImg.color = new Color(tutorialBackgroundImg.color.r, tutorialBackgroundImg.color.g, tutorialBackgroundImg.color.b, 0);
        }
       
    }

}
