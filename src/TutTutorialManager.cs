/*
 * Runs a scripted, step-by-step tutorial over the practice UI. Awake fills a keyed table of texts,
 * some chained to a follow-up key, and keeps one persistent singleton. TriggerNextEvent uses
 * tutoralIndex to pick a step: it enables or disables buttons, places a pointing arrow and calls
 * TriggerEvent. TriggerEvent darkens the background, opens the box through the animator and types
 * the text letter by letter. CloseEvent either opens the chained follow-up entry or clears the
 * darkening and advances the index on a first showing. showCurrentTutorial replays the previous
 * step's text without advancing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;



[System.Serializable]
public class TutTutorialManager : MonoBehaviour
{
    /// <summary>
    /// The first Awake claims this; any later instance destroys its own GameObject.
    /// </summary>
    public static TutTutorialManager instance;
    /// <summary>
    /// Maps a step key to its text; a non-null followingEntry makes CloseEvent open that entry as
    /// soon as this one closes.
    /// </summary>
    public Dictionary<string, TutorialEntry> tutorial;
    /// <summary>
    /// Read only by ShowFailMessage; a key absent here shows nothing.
    /// </summary>
    public Dictionary<string, TutorialEntry> message;
    public Animator animator;
    public Text tutorialText;
    /// <summary>
    /// Tinted green by TriggerEvent and red by ShowFailMessage.
    /// </summary>
    public UnityEngine.UI.Image color;
    public GameObject tutClosBtn;
    public TutTabs tabs;
    /// <summary>
    /// Selects the case in TriggerNextEvent (0 to 11). CloseEvent advances it after the last entry
    /// of a chain closes on a first showing, and step 6 advances it directly.
    /// </summary>
    public int tutoralIndex;
    public GameObject tutorialArrow;
    /// <summary>
    /// Baseline that every arrow placement resets to before adding its corner-specific turn.
    /// </summary>
    public Quaternion originalArrowRotation;
    public GameObject tutorialOKBtn;
    public GameObject errorCodeLine;
    /// <summary>
    /// True when a step was opened by TriggerNextEvent and false when replayed by
    /// showCurrentTutorial; only a true value lets CloseEvent advance or finish.
    /// </summary>
    bool firstShow;

    /// <summary>
    /// Key of the entry last opened; CloseEvent uses it to look up the follow-up.
    /// </summary>
    [HideInInspector] public string currentTutorial;

    void Awake()
    {
        tutoralIndex = 0;
        // Captured before anything rotates the arrow.
        originalArrowRotation = tutorialArrow.transform.rotation;
        tutorialArrow.SetActive(false);
        tutorialOKBtn.SetActive(false);
        tutorial = new Dictionary<string, TutorialEntry>();
        // Entries with followingEntry form chains shown back to back, e.g. 16_deleteCode, then
        // 17_sorry, then 18_deleteCode. Only closing the chain's last entry ends the step. Keys
        // named only as a followingEntry are reached solely through this chaining.
        tutorial.Add("01_introduction", new TutorialEntry() { text = "Hello and welcome to the space missions!\nMy name is Rob and I will guide you through a short tutorial!", followingEntry = "02_tabs" });
        tutorial.Add("02_tabs", new TutorialEntry() { text = "You can see 3 different tabs. In the first one, you will see what you have to do in this mission." });
        tutorial.Add("03_editorTab", new TutorialEntry() { text = "Now that you know the mission, click on the second tab - to open the code editor!" });
        tutorial.Add("04_useCommands", new TutorialEntry() { text = "Time for coding!\n\nWrite code in order to move the robot to the disk.", followingEntry = "05_commandBlocks" });
        tutorial.Add("05_commandBlocks", new TutorialEntry() { text = "Either drag and drop the code block into the editor\n\nOR\n\nuse the 'ADD' button!" });
        tutorial.Add("06_writeCode", new TutorialEntry() { text = "Great!\nNow try to write code on your own by clicking into the empty input field!", followingEntry = "07_writeCode" });
        tutorial.Add("07_writeCode", new TutorialEntry() { text = "Write 'robot.Right()' and hit Enter." });
        tutorial.Add("08_customCode", new TutorialEntry() { text = "Very good.\nYou can also tell the robot, how many steps to go by adding a number into the brackets!", followingEntry = "09_customSteps" });
        tutorial.Add("09_customSteps", new TutorialEntry() { text = "Write following code:\n'robot.Up(2)'" });
        tutorial.Add("10_showMap", new TutorialEntry() { text = "Nice!\n\nYou can hide/show the editor to see where to go next on the map.", followingEntry = "11_showMap" });
        tutorial.Add("11_showMap", new TutorialEntry() { text = "Click on the squared icon in the lower right corner!" });
        tutorial.Add("12_helpYou", new TutorialEntry() { text = "While you had a look on the map, I finished the code!", followingEntry = "13_runCode" });
        tutorial.Add("13_runCode", new TutorialEntry() { text = "You can now run the code!\n\nJust click on the red 'RUN' button" });
        tutorial.Add("14_Compile", new TutorialEntry() { text = "In the third tab you see any output from your program and if there are errors in it.", followingEntry = "15_noErrors" });
        tutorial.Add("15_noErrors", new TutorialEntry() { text = "Your code looks fine!\n\nNow go ahead and run your code by hitting 'PLAY'!" });
        tutorial.Add("16_deleteCode", new TutorialEntry() { text = "Oh no!\nYou crashed against an obstacle..!", followingEntry = "17_sorry" });
        tutorial.Add("17_sorry", new TutorialEntry() { text = "...seems like I made a mistake...", followingEntry = "18_deleteCode" });
        tutorial.Add("18_deleteCode", new TutorialEntry() { text = "Go back and delete the trouble causing line of code." });
        tutorial.Add("19_rerun", new TutorialEntry() { text = "Perfect! Go ahead and run your code again!" });
        tutorial.Add("20_finish", new TutorialEntry() { text = "Congratulations!\nYou finished the tutorial level. Now you are ready for the next missions!" });

        // The table above is filled before this check, so a duplicate builds it too before its
        // destruction takes effect.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // Keeps the surviving object across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void getTutorialByKey(string key)
    {
        // The key must exist in tutorial, since the indexer throws on an unknown key.
        StartCoroutine(showTextByLetters(tutorial[key].text));
        currentTutorial = key;
    }

    IEnumerator showTextByLetters(string text)
    {
        string nextContent = "";
        // i runs up to Length inclusive, so the first frame shows an empty string and the last
        // shows the whole text. For "Hi" that is "", "H", "Hi", three waits of 0.018 s.
        for (int i = 0; i <= text.Length; i++)
        {
            nextContent = text.Substring(0, i);
            tutorialText.text = nextContent;
            yield return new WaitForSeconds(0.018f);
        }
        // The close button, hidden by TriggerEvent, returns only once typing has finished.
        tutClosBtn.SetActive(true);
    }

    public bool IsPractitcalTutorialShown(string tutorialIdx)
    {
        // Always false, so TriggerEvent never returns early here.
        return false;
    }

    public string getFollowingElement(string tutorialIdx)
    {
        // Null for entries without a follow-up, which ends a chain in CloseEvent.
        return tutorial[tutorialIdx].followingEntry;
    }

    public void AddPracticalTutorialShown(string tutorialIdx)
    {
    }

    public void ShowFailMessage(string eventName)
    {
        color.color = Color.red;
        // Unlike TriggerEvent, this sets the text at once without typing and leaves the close
        // button and background as they are.
        if (message.ContainsKey(eventName))
        {
            animator.SetBool("IsOpen", true);
            tutorialText.text = message[eventName].text;
        }
    }

    public void TriggerEvent(string eventName)
    {
        tutClosBtn.SetActive(false);
        // Resets the box to green, undoing the red that ShowFailMessage may have set.
        color.color = new Color(0.5810443f, 0.8470588f, 0.2964706f, 0.9490196f);
        if (this.IsPractitcalTutorialShown(eventName))
        {
            return;
        }

        //  abdunkeln
        GameObject tutorialBackground = GameObject.Find("TutorialBackground");
        // Moving the background, then the box, to last sibling draws both above the rest of their
        // parents' children, with the box over the background.
        tutorialBackground.transform.SetAsLastSibling();        
        Image img = tutorialBackground.GetComponent<Image>();
        // Alpha 0.8 darkens the screen behind the box; CloseEvent sets it back to 0.
        img.color = new Color(img.color.r, img.color.g, img.color.b, 0.8f);

        GameObject tutorialBox = GameObject.Find("TutorialBox");
        tutorialBox.transform.SetAsLastSibling();

        animator.SetBool("IsOpen", true);

        // Also records currentTutorial, which CloseEvent needs for chaining.
        getTutorialByKey(eventName);
        this.AddPracticalTutorialShown(eventName);
    }

    public void TriggerNextEvent()
    {
        // While TutPlaygroundManager is in testing mode, no step runs.
        if (TutPlaygroundManager.Instance.testing)
        {
            return;
        }
        // Marks a first showing, so closing this step may advance tutoralIndex.
        firstShow = true;
        tutorialArrow.SetActive(false);
        tutorialOKBtn.SetActive(false);

        // Indexes without a case, such as 12 or more, do nothing besides hiding the arrow and OK
        // button.
        switch (tutoralIndex)
        {
            case 0:
                setArrow("DescContent", "bottomRight");
                // Highlights the description panel with opaque yellow; step 1 sets the same colour
                // with alpha 0 to remove it.
                GameObject.Find("DescContent").GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 241, 0, 255);
                this.TriggerEvent("01_introduction");
                tutorialArrow.SetActive(true);
                tutorialOKBtn.SetActive(true);                
                break;
            case 1:
                GameObject.Find("DescContent").GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 241, 0, 0);
                setArrow("CodeBtn", "bottomRight");
                GameObject.Find("CodeBtn").GetComponent<Button>().interactable = true;
                GameObject.Find("DescBtn").GetComponent<Button>().interactable = false;
                this.TriggerEvent("03_editorTab");
                tutorialArrow.SetActive(true);
                break;
            case 2:
                // Creates the empty line that later steps reach through the "emptyLine" arrow
                // target.
                TutPracticeManager.Instance.addEmptyCodeBlock();
                GameObject.Find("CodeBtn").GetComponent<Button>().interactable = false;
                GameObject.Find("DescBtn").GetComponent<Button>().interactable = false;

                setArrow("Up", "bottomRight");
                tutorialArrow.SetActive(true);

                // The input is locked in this step, so only dragging or ADD can add code.
                TutPracticeManager.Instance.emptyLine.GetComponentInChildren<InputField>().interactable = false;
                TutPracticeManager.Instance.emptyLine.GetComponentInChildren<InputField>().placeholder.GetComponent<Text>().text = "Drag some code here!";
                this.TriggerEvent("04_useCommands");
                break;
            case 3:
                // Clears the selection and disables ADD, so this step leaves typing into the empty
                // line as the way in.
                TutPracticeManager.Instance.selectedButton = null;
                TutAddBtn btn = GameObject.Find("AddBtn").GetComponent<TutAddBtn>();
                btn.setBtnInactive();

                tabs.cover.SetActive(true);

                this.TriggerEvent("06_writeCode");
                TutPracticeManager.Instance.emptyLine.GetComponentInChildren<InputField>().interactable = true;
                TutPracticeManager.Instance.emptyLine.GetComponentInChildren<InputField>().placeholder.GetComponent<Text>().text = "Click here to write some code!";
                setArrow("emptyLine", "bottomLeft");
                tutorialArrow.SetActive(true);
                break;
            case 4:
                this.TriggerEvent("08_customCode");
                setArrow("emptyLine", "bottomLeft");
                tutorialArrow.SetActive(true);
                break;
            case 5:
                this.TriggerEvent("10_showMap");
                GameObject.Find("OpenCloseBtn").GetComponent<Button>().interactable = true;
                TutPracticeManager.Instance.emptyLine.GetComponentInChildren<InputField>().interactable = false;
                setArrow("OpenCloseBtn", "topLeft");
                tutorialArrow.SetActive(true);
                break;
            case 6:
                // This step shows no text, so no CloseEvent follows. It writes five lines into
                // MainContent itself and increments tutoralIndex directly so the next call runs
                // step 7.
                GameObject hand = GameObject.Find("HandHolder/Up");            
                // Fallback: every child whose name contains "Up" is checked, and the last match
                // wins.
                if (hand == null) // try smarter search for the child obj
                {
                    foreach (Transform child in GameObject.Find("HandHolder").transform)
                    {
                        if (child.name.Contains("Up"))
                        {
                            hand = GameObject.Find("HandHolder/" + child.name);
                        }
                    }
                }

                TutDraggable drag = hand.GetComponent<TutDraggable>();
                GameObject content = GameObject.Find("MainContent");
                // The parent is set before creating lines, so the lines are placed under
                // MainContent in the order Left, Up, Up, Up, Left.
                drag.parentToReturnTo = content.transform;
                drag.createCodeText("Left");
                drag.createCodeText("Up");
                drag.createCodeText("Up");
                drag.createCodeText("Up");
                drag.createCodeText("Left");
                tutoralIndex++;

                setArrow("OpenCloseBtn", "topLeft");
                tutorialArrow.SetActive(true);
                break;
            case 7:
                GameObject.Find("OpenCloseBtn").GetComponent<Button>().interactable = false;
                this.TriggerEvent("12_helpYou");
                setArrow("Play", "bottomRight");
                GameObject.Find("Play").GetComponent<Button>().interactable = true;
                tutorialArrow.SetActive(true);
                break;
            case 8:
                // Step 8 only shows its chain (14_Compile, then 15_noErrors) and places no arrow.
                this.TriggerEvent("14_Compile");
                break;
            case 9:
                this.TriggerEvent("16_deleteCode");
                GameObject.Find("OpenCloseBtn").GetComponent<Button>().interactable = true;
                setArrow("OpenCloseBtn", "topLeft");
                tutorialArrow.SetActive(true);
                break;
            case 10:
                GameObject.Find("CodeBtn").GetComponent<Button>().interactable = false;
                GameObject.Find("OutputBtn").GetComponent<Button>().interactable = false;
                this.TriggerEvent("19_rerun");
                tutorialArrow.SetActive(true);
                break;
            case 11:
                this.TriggerEvent("20_finish");
                break;
        }
    }

    public void CloseEvent()
    {        
        // Step 11 is the finish message; closing it (not a replayed hint) marks the tutorial as
        // passed in storage.
        if (tutoralIndex == 11 && firstShow)
        {
            // Persists completion and shows the passed popup; a replay of step 11 has firstShow
            // false and skips this.
            GameController.storage.isPracticalTutorialShown = true;

            GameController.Instance.InstantiatePopUp("PassedTutorial");
        }

        animator.SetBool("IsOpen", false);                
        string followingElement = getFollowingElement(currentTutorial);        
        // A chained follow-up opens immediately and tutoralIndex stays unchanged until the chain's
        // last entry closes.
        if (followingElement != null)
        {
            TriggerEvent(followingElement);
        }
        else
        {
            GameObject tutorialBackground = GameObject.Find("TutorialBackground");
            // Sending the background to first sibling puts it behind its siblings again.
            tutorialBackground.transform.SetAsFirstSibling();
            Image img = tutorialBackground.GetComponent<Image>();
            img.color = new Color(img.color.r, img.color.g, img.color.b, 0f); // this sets alpha to 0% -> abdunkelung verschwindet
            // Replays from showCurrentTutorial leave the step index where it is.
            if (firstShow)
            {
                tutoralIndex++;
            }
        }
    }

    IEnumerator timedSetArrow(string objName, string arrowPos)
    {
        // Positions are read only after this 0.05 s delay, not in the frame setArrow was called.
        yield return new WaitForSeconds(0.05f);
        
        GameObject obj;
        // These two names resolve to stored references instead of a scene search by name.
        if (objName == "emptyLine")
        {
            obj = TutPracticeManager.Instance.emptyLine;
        }
        else if (objName == "errorCodeLine")
        {
            obj = errorCodeLine;
        }
        else
        {
            obj = GameObject.Find(objName);            
            if (obj == null) // try smarter search for the child obj
            {
                // This fallback looks for a HandHolder child containing "Up", whatever objName
                // was.
                foreach (Transform child in GameObject.Find("HandHolder").transform)
                {
                    if (child.name.Contains("Up"))
                    {
                        obj = GameObject.Find("HandHolder/" + child.name);
                    }
                }
            }
        }

        if (obj == null)
        {
            // The arrow keeps its previous position and rotation.
            Debug.Log("OBJ " + objName+ " NOT FOUND!!!");
        } else
        {
            Vector3 objPos = obj.transform.position;
            // Restoring the baseline first keeps the quarter turns below from piling up across
            // calls.
            tutorialArrow.transform.rotation = originalArrowRotation;

            // World corners come in order bottom-left, top-left, top-right, bottom-right, so
            // corners[3] is bottom right.
            Vector3[] corners = new Vector3[4];
            obj.GetComponent<RectTransform>().GetWorldCorners(corners);

            // Each case turns the arrow a quarter turn relative to the baseline and moves it to
            // the matching corner; z stays the target's own. Unknown values behave like
            // "bottomRight".
            switch (arrowPos)
            {
                case "bottomRight":
                    objPos.x = corners[3].x;
                    objPos.y = corners[3].y;
                    break;
                case "bottomLeft":
                    tutorialArrow.transform.Rotate(0f, 0f, -90f, Space.Self);
                    objPos.x = corners[0].x;
                    objPos.y = corners[0].y;
                    break;
                case "topRight":
                    tutorialArrow.transform.Rotate(0f, 0f, 90f, Space.Self);
                    objPos.x = corners[2].x;
                    objPos.y = corners[2].y;
                    break;
                case "topLeft":
                    tutorialArrow.transform.Rotate(0f, 0f, 180f, Space.Self);
                    objPos.x = corners[1].x;
                    objPos.y = corners[1].y;
                    break;
                default:
                    objPos.x = corners[3].x;
                    objPos.y = corners[3].y;
                    break;
            }

            tutorialArrow.transform.position = objPos;
        }
       
    }

    public void setArrow(string objName, string arrowPos)
    {
        // Returns at once; callers that activate the arrow right after may show it at its old spot
        // until the delayed move runs.
        StartCoroutine(timedSetArrow(objName, arrowPos));
    }

    public void showCurrentTutorial()
    {
        // A replay, so CloseEvent will neither advance nor finish.
        firstShow = false;
        // CloseEvent has already moved past the step last shown, hence the minus one. After step
        // 3's chain closes, the index is 4 and 06_writeCode is replayed. Cases 5 and 6 both replay
        // 10_showMap because step 6 has no text. Index 0 gives -1 and matches nothing.
        switch (tutoralIndex - 1)
        {
            case 0:
                this.TriggerEvent("01_introduction");
                break;
            case 1:
                this.TriggerEvent("03_editorTab");
                break;
            case 2:
                this.TriggerEvent("04_useCommands");
                break;
            case 3:
                this.TriggerEvent("06_writeCode");
                break;
            case 4:
                this.TriggerEvent("08_customCode");
                break;
            case 5:
                this.TriggerEvent("10_showMap");
                break;
            case 6:
                this.TriggerEvent("10_showMap");
                break;
            case 7:
                this.TriggerEvent("12_helpYou");
                break;
            case 8:
                this.TriggerEvent("14_Compile");
                break;
            case 9:
                this.TriggerEvent("16_deleteCode");
                break;
            case 10:
                this.TriggerEvent("19_rerun");
                break;
            case 11:
                this.TriggerEvent("20_finish");
                break;
        }
    }

}
