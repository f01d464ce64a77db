/*
 * Handles clicks and drags of instruction blocks in the hand holder and of code lines in the code
 * area during the tutorial. A click without a drag toggles the block as the selected instruction
 * in TutPracticeManager, swaps holder sprites and turns the add button on or off. A drag creates a
 * placeholder (cardHolderObj) that follows the pointer among the target's children, while
 * TutDropZone rewrites parentToReturnTo and placeholderParent as the pointer enters and leaves
 * zones. At drag end the object moves to that target, or, when a hand-holder block lands in
 * MainContent, is replaced by a code line from createCodeText. TutTutorialManager's step index
 * decides where the hint arrow points and which lines may be dragged or typed into.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;


/* Changing the opacity of an Image (Unity UI)
    https://stackoverflow.com/questions/38150925/changing-the-opacity-of-an-image-unity-ui */
public class TutDraggable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region Public Fields

    /// <summary>
    /// Final parent on drag end, set here at drag start and overwritten by TutDropZone; a target
    /// named "HandHolder" means the drop is cancelled and the dragged object destroyed.
    /// </summary>
    [HideInInspector]
    public Transform parentToReturnTo;
    /// <summary>
    /// Parent the placeholder is kept under during OnDrag; drop zones change it mid-drag.
    /// </summary>
    [HideInInspector]
    public Transform placeholderParent;

    // Drag and Drop actions
    public GameObject cardHolder;
    // Copy of the dragged object left in the hand holder
    private GameObject blockCopy;
    /// <summary>
    /// Placeholder whose sibling index marks the insert position; created on drag start, destroyed
    /// at drag end or when a click clears the selection.
    /// </summary>
    private GameObject cardHolderObj;

    /// <summary>
    /// Static, so shared by every instance; each Awake that finds a TutDropZone overwrites it, and
    /// placeholders for clonable blocks are parented under it.
    /// </summary>
    private static GameObject tableTop;
    /// <summary>
    /// Prefabs used by createCodeText; the matching private fields hold the most recently created
    /// line of each kind.
    /// </summary>
    public GameObject codeTextPrefab;
    private GameObject codeTextObj;
    public GameObject ifPrefab;
    private GameObject ifCodeObj;
    public GameObject forPrefab;
    private GameObject forCodeObj;

    /// <summary>
    /// Parent at drag start; OnEndDrag checks it for "HandHolder" to detect a new block being
    /// dropped into MainContent.
    /// </summary>
    private Transform startedDraggingFrom;

    private GameObject tutorialTrigger;
    /// <summary>
    /// Used by createCodeText to fire the "printCommand" event.
    /// </summary>
    private TutTutorialManager tutManager;
    #endregion

    // Is this object a block which is still in the hand holder, must be cloneable or should be deleted
    #region clone and color change logic
    public bool isClonable;

    /// <summary>
    /// Shown on the first child of the selected block; holder is the unselected sprite.
    /// </summary>
    public Sprite holderSelected;
    public Sprite holder;

    private TutAddBtn addBtn;
    private bool isDragging; // just click and no drag -> change holder color
    /// <summary>
    /// Per instance, not static: only the first Left line this component creates gets the argument
    /// 2.
    /// </summary>
    private bool firstLeft; // first left block gets 2 in the programming tutorial
    #endregion


    #region Awake
    /* Starts at the beginning and initializes global variables */
    public void Awake()
    {
        isDragging = false;
        firstLeft = true;
        // removes on of the two canvas the object is refered to, in order to set it to a canvas which is disabled 
        GraphicRegistry.UnregisterGraphicForCanvas(this.GetComponent<Canvas>(), this.GetComponent<Graphic>());

        // FindObjectOfType returns the first active TutDropZone; if none exists, tableTop keeps
        // the value an earlier instance stored.
        TutDropZone tableTopObj = FindObjectOfType<TutDropZone>();
        if (tableTopObj != null)
        {
            tableTop = tableTopObj.gameObject;
        }

        tutorialTrigger = GameObject.Find("TutorialManager");
        tutManager = (TutTutorialManager)tutorialTrigger.GetComponent(typeof(TutTutorialManager));

        addBtn = (TutAddBtn)GameObject.Find("AddBtn").GetComponent(typeof(TutAddBtn));
    }
    #endregion

    #region Draggable events
    /*
    * What should happen on pointrer down (Click) and 
    * on pointer up 
    */
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    /// <summary>
    /// isDragging, set only in OnBeginDrag, separates a plain click from the end of a drag; it is
    /// reset at the end so the next release counts as a click again.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        // Strips "(Clone)" so copies made by Instantiate compare equal to the original, e.g.
        // "Up(Clone)" becomes "Up".
        string type = checkType((this.name).ToString());
        if (!isDragging)
        {
            // handle selected instruction block
            if (this.gameObject.GetComponent<TutDraggable>().isClonable)
            {
                // Clicking the block that is already selected deselects it: selection cleared, add
                // button off, placeholder destroyed.
                if (TutPracticeManager.Instance.selectedButton == type) // is the selected btn the clicked one
                {
                    TutPracticeManager.Instance.selectedButton = null;
                    addBtn.setBtnInactive();
                    Destroy(cardHolderObj);
                }
                else
                {
                    // Selecting a different block replaces the earlier selection and drops its
                    // placeholder.
                    if (TutPracticeManager.Instance.selectedButton != null) // is there already a selected btn -> destroy existing card holder
                    {
                        Destroy(cardHolderObj);
                    }
                    TutPracticeManager.Instance.selectedButton = type;
                    addBtn.setBtnActive();
                }

                // change sprite of all scripts besides the sep
                foreach (Transform child in this.transform.parent.gameObject.transform)
                {
                    // Every sibling except one named "Separator" is reset to the unselected sprite
                    // through its first child's Image, so afterwards at most the clicked block
                    // shows holderSelected.
                    if (child && child.name != "Separator")
                    {
                        child.transform.GetChild(0).GetComponent<Image>().sprite = holder;
                    }
                }
                // if select this btn change color too
                if (TutPracticeManager.Instance.selectedButton != null)
                {
                    // Only after selecting; after deselecting every block stays unselected.
                    this.transform.GetChild(0).GetComponent<Image>().sprite = holderSelected;
                }

                // At step 3 the arrow points back to the Up block when nothing is selected,
                // otherwise to the add button.
                if (TutTutorialManager.instance.tutoralIndex == 3)
                {
                    TutTutorialManager.instance.tutorialArrow.SetActive(true);
                    if (TutPracticeManager.Instance.selectedButton == null)
                    {
                        TutTutorialManager.instance.setArrow("Up", "bottomRight");
                    }
                    else
                    {
                        TutTutorialManager.instance.setArrow("AddBtn", "bottomRight");
                    }
                }
            }
            else // handle already added code block (input field)
            {
                Text[] texts = this.GetComponentsInChildren<Text>();
            }
        }
        isDragging = false;
    }

    /// <summary>
    /// Reads the text of the last InputField among the children, because the loop overwrites text
    /// each time; with no fields text stays null. Returns true only at step 10 for the line
    /// "robot.Left(2)", which makes that single code line draggable.
    /// </summary>
    public bool checkTutorialCodeLine()
    {
        InputField[] inputFields = this.GetComponentsInChildren<InputField>();
        string text = null;
        foreach (InputField inputControl in inputFields)
        {
            text = inputControl.text;
        }
        if (TutTutorialManager.instance.tutoralIndex == 10 && text == "robot.Left(2)")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only clonable blocks or the step-10 Left(2) line start a drag; for any other object
    /// isDragging stays false, so its release is handled as a click.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        bool isTutorialCodeLine = checkTutorialCodeLine();
        if (isClonable || isTutorialCodeLine) // only add cloneable blocks - seprator / codeblock can't be added
        {
            isDragging = true; // its dragging not a simple click

            if (TutTutorialManager.instance.tutoralIndex == 3)
            {
                TutTutorialManager.instance.setArrow("CodeLineNumber", "bottomLeft");
                TutTutorialManager.instance.tutorialArrow.SetActive(true);
            }

            // Instructions start with their own parent (the hand holder) as target until a drop
            // zone changes it; code lines default to MainContent, found by name.
            if (this.gameObject.GetComponent<TutDraggable>().isClonable)
            {
                // Instructions
                parentToReturnTo = this.transform.parent;
            }
            else
            {
                // Commands
                GameObject content = GameObject.Find("MainContent");
                parentToReturnTo = content.transform;
            }

            placeholderParent = this.transform.parent;
            startedDraggingFrom = this.transform.parent;

            // Any drag that does not start out of the hand holder shows the delete area, and at
            // step 10 the arrow points to it.
            if (parentToReturnTo.name != "HandHolder")
            {
                TutDeleteElement.Instance.gameObject.SetActive(true);
                if (isTutorialCodeLine)
                {
                    TutTutorialManager.instance.setArrow("DeleteHolder", "topLeft");
                    TutTutorialManager.instance.tutorialArrow.SetActive(true);
                }
            }

            // Lets pointer events pass through the dragged object to drop zones underneath;
            // OnEndDrag turns it back on.
            GetComponent<CanvasGroup>().blocksRaycasts = false;

            // Must follow the placeholderParent assignment, because createPlaceholder parents
            // code-line placeholders there.
            createPlaceholder(); // creating placeholder for new instruktions

            // create a copy of the original script in the hand holder -> this ensures that the user can retreive the object when not dragging in the main content 
            if (parentToReturnTo.name == "HandHolder")
            {
                // The copy takes the original's sibling index, so the hand holder looks unchanged
                // while the original is dragged; it is made after blocksRaycasts was turned off
                // and so inherits that setting.
                blockCopy = Instantiate(this.gameObject, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity, this.transform.parent);
                blockCopy.transform.parent = parentToReturnTo.transform;
                blockCopy.transform.SetSiblingIndex(this.transform.GetSiblingIndex());
            }

            if (this.gameObject.GetComponent<TutDraggable>().isClonable)
            {
                // Lifting the dragged object out of its list keeps it from being one of the
                // children that OnDrag scans for the insert position.
                this.transform.SetParent(this.transform.parent.parent);
            }
            else
            {
                this.transform.SetParent(parentToReturnTo.parent);
            }

            // 0.8 alpha while dragging; OnEndDrag sets it to 0 after a drop.
            Image img = this.GetComponent<Image>();
            if (img)
            {
                Color tempAlpha = img.color;
                tempAlpha.a = 0.8f;
                img.color = tempAlpha;
            }
        }
    }


    /* during the drag event */
    public void OnDrag(PointerEventData eventData)
    {
        // Re-checked every event, since eligibility of a code line depends on the current step and
        // its text.
        if (isClonable || checkTutorialCodeLine())
        {
            this.transform.position = eventData.position;

            // While the target is the hand holder the placeholder is not moved.
            if (parentToReturnTo.name != "HandHolder")
            {
                // A drop zone may change placeholderParent mid-drag, so the placeholder follows
                // it.
                if (cardHolderObj.transform.parent != placeholderParent)
                {
                    cardHolderObj.transform.SetParent(placeholderParent);
                }

                // Defaults to the end, then takes the first child lying lower on screen than the
                // pointer; if the placeholder sits before that child, moving it shifts the slot
                // down by one. Example: A y=300, placeholder y=250, B y=200, pointer y=220 → B at
                // index 2 matches, placeholder at 1 < 2, so the index becomes 1 and it stays
                // between A and B.
                int newSiblingIndex = placeholderParent.childCount;
                for (int index = 0; index < placeholderParent.childCount; index++)
                {
                    if (this.transform.position.y > placeholderParent.GetChild(index).position.y)
                    {
                        newSiblingIndex = index;
                        if (cardHolderObj.transform.GetSiblingIndex() < newSiblingIndex)
                        {
                            newSiblingIndex--;
                        }
                        break;
                    }
                }
                cardHolderObj.transform.SetSiblingIndex(newSiblingIndex);
            }
        }
    }


    /* after the drag event */
    public void OnEndDrag(PointerEventData eventData)
    {
        // Same eligibility as OnBeginDrag, so only drags that were started are finished.
        if (isClonable || checkTutorialCodeLine()) // only drop cloned instruction objects
        {
            TutDeleteElement.Instance.gameObject.SetActive(false);
            this.transform.SetParent(parentToReturnTo);

            GetComponent<CanvasGroup>().blocksRaycasts = true;

            // The copy inherited blocksRaycasts false from the drag start, so it is turned back on
            // to make the copy clickable and draggable.
            if (blockCopy != null)
            {
                blockCopy.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }

            // The dropped object takes the placeholder's slot.
            if (parentToReturnTo.name != "HandHolder" && cardHolderObj != null)
            {
                this.transform.SetSiblingIndex(cardHolderObj.transform.GetSiblingIndex());
            }

            // Dropped back on the hand holder: the dragged object goes away and its copy stays.
            // Unity's Destroy is deferred to the end of the frame, so the rest of this method
            // still runs on it.
            if (parentToReturnTo.name == "HandHolder")
            {
                Destroy(this.gameObject);
            }

            Destroy(cardHolderObj);

            // A block taken from the hand holder and dropped into MainContent is replaced by a
            // code line. The placeholder's Destroy is also deferred, so createCodeText can still
            // read its sibling index.
            if (startedDraggingFrom.name == "HandHolder" && parentToReturnTo.name == "MainContent")
            {
                // The first Text child holds the block label, e.g. "Up", which createCodeText uses
                // as the line type.
                Text[] instructionTexts = this.GetComponentsInChildren<Text>();
                Destroy(this.gameObject);
                createCodeText(instructionTexts[0].text);
                TutMainContent.Instance.SetLineNumbers(false);
                TutPracticeManager.Instance.setCodeOrder();
                return;
            }

            // Step 10 points the arrow at the error line; other steps point back at the Up block.
            if (TutTutorialManager.instance.tutoralIndex == 10)
            {
                TutTutorialManager.instance.setArrow("errorCodeLine", "bottomLeft");
            }
            else
            {
                TutTutorialManager.instance.setArrow("Up", "bottomRight");
            }

            Image img = this.GetComponent<Image>();
            if (img)
            {
                Color tempAlpha = img.color;
                tempAlpha.a = 0.0f;
                img.color = tempAlpha;
            }
        }
    }
    #endregion Draggable events

    #region PlaceHolders

    /* Instatniates the place holder for the user laying down the new code piece*/
    public void createPlaceholder()
    {
        // Created under the current parent, then moved: clonable blocks put it under tableTop,
        // code lines under placeholderParent.
        cardHolderObj = Instantiate(cardHolder, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity, transform.parent);
        if (this.GetComponent<TutDraggable>().isClonable) // place holder for instructions are placed over table top
        {
            cardHolderObj.transform.parent = tableTop.transform;
        }
        else
        { // place holder for codeText are placed inside main content
            cardHolderObj.transform.parent = placeholderParent;
        }
    }

    /* Instatniates the place holder for the user laying down the new code piece*/
    public void setCardHolderObj()
    {
        // Same placeholder as createPlaceholder, but it stays under the current parent.
        cardHolderObj = Instantiate(cardHolder, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity, transform.parent);
    }
    #endregion

    #region Convert dragged script to codeText and add it to the main content
    /* Converts the draggable script to a codetext instance and add it to the main content*/
    public void createCodeText(string type)
    {
        // Lets cloned names map like originals.
        type = checkType(type);

        // With no placeholder the large index puts the new line last.
        int newSiblingIndex = 99999;
        if (cardHolderObj)
        {
            newSiblingIndex = cardHolderObj.transform.GetSiblingIndex();
        }

        // Every branch instantiates a prefab, moves it under parentToReturnTo, puts it in the
        // placeholder's slot and, for text lines, fills in the code.
        if (type == "Print")
        {
            tutManager.TriggerEvent("printCommand");
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.transform.SetSiblingIndex(newSiblingIndex);
            codeTextObj.GetComponentsInChildren<InputField>()[0].text = "print(\"Hello World!\")";
        }
        else if (type == "IF" || type == "If")
        {
            ifCodeObj = Instantiate(ifPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            ifCodeObj.transform.parent = parentToReturnTo.transform;
            ifCodeObj.transform.SetSiblingIndex(newSiblingIndex);
        }
        else if (type == "For")
        {
            forCodeObj = Instantiate(forPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            forCodeObj.transform.parent = parentToReturnTo.transform;
            forCodeObj.transform.SetSiblingIndex(newSiblingIndex);
        }

        else if (type == "Var")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.transform.SetSiblingIndex(newSiblingIndex);
            codeTextObj.GetComponentsInChildren<InputField>()[0].text = "myVar = 10";
        }
        else if (type == "Up")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.transform.SetSiblingIndex(newSiblingIndex);
            codeTextObj.GetComponentsInChildren<InputField>()[0].text = "robot.Up()";
        }
        else if (type == "Down")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.transform.SetSiblingIndex(newSiblingIndex);
            codeTextObj.GetComponentsInChildren<InputField>()[0].text = "robot.Down()";
        }
        else if (type == "Left")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.transform.SetSiblingIndex(newSiblingIndex);
            InputField[] inputText = codeTextObj.GetComponentsInChildren<InputField>();
            // The first Left line gets the argument 2 and is stored as errorCodeLine; at step 10
            // checkTutorialCodeLine lets exactly this text be dragged.
            if (firstLeft)
            {
                inputText[0].text = "robot.Left(2)";
                firstLeft = false;
                TutTutorialManager.instance.errorCodeLine = codeTextObj;
            }
            else
            {
                inputText[0].text = "robot.Left()";
            }

        }
        else if (type == "Right")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.transform.SetSiblingIndex(newSiblingIndex);
            codeTextObj.GetComponentsInChildren<InputField>()[0].text = "robot.Right()";
        }
        else if (type == "emptyLine")
        {
            // Registered as TutPracticeManager's single empty line, with a prompt in its
            // placeholder text; checkEmptyLine replaces it once text is typed.
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.name = "emptyLine";
            TutPracticeManager.Instance.emptyLine = codeTextObj;
            codeTextObj.transform.SetSiblingIndex(newSiblingIndex);
            InputField[] inputText = codeTextObj.GetComponentsInChildren<InputField>();
            inputText[0].text = "";
            inputText[0].placeholder.GetComponent<Text>().text = "Click here to add code!";
        }
        else
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0), Quaternion.identity, this.transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.transform.SetSiblingIndex(newSiblingIndex);
            codeTextObj.GetComponentsInChildren<InputField>()[0].text = "none";
        }

        // Only at step 4 can the user type into the new line; at other steps it is locked.
        if (TutTutorialManager.instance.tutoralIndex == 4)
        {
            codeTextObj.GetComponentInChildren<InputField>().interactable = true;
        }
        else
        {
            codeTextObj.GetComponentInChildren<InputField>().interactable = false;
        }

        // Refreshes line numbers and code order after the insert.
        TutMainContent.Instance.SetLineNumbers(false);
        TutPracticeManager.Instance.setCodeOrder();
    }

    /* Mapping of the dragged script to the corresponding instance codeText instance*/
    public string checkType(string type)
    {
        // Example: "Left(Clone)" → "Left"; a name without the suffix is returned unchanged.
        type = type.Replace("(Clone)", "");
        return type;
    }
    #endregion Convert dragged script to codeText and add it to the main content

    /// <summary>
    /// Runs against the last InputField's text and does nothing while no empty line exists. At
    /// steps 4 and 5 any text other than the expected one returns early, so neither advance nor
    /// line bookkeeping happens.
    /// </summary>
    public void checkEmptyLine()
    {
        if (!TutPracticeManager.Instance.emptyLine)
        {
            return;
        }

        InputField[] inputFields = this.GetComponentsInChildren<InputField>();
        string text = null;
        foreach (InputField inputControl in inputFields)
        {
            text = inputControl.text;
        }

        if (TutTutorialManager.instance.tutoralIndex == 4)
        {
            if (text == "robot.Right()")
            {
                TutTutorialManager.instance.TriggerNextEvent();
            }
            else
            {
                return;
            }
        }

        if (TutTutorialManager.instance.tutoralIndex == 5)
        {
            if (text == "robot.Up(2)")
            {
                TutTutorialManager.instance.TriggerNextEvent();
            }
            else
            {
                return;
            }
        }

        // The empty line just got text: a fresh empty line is added and focused, and this line is
        // locked.
        if (this.gameObject == TutPracticeManager.Instance.emptyLine)
        {
            if (text != null && text != "")
            {
                // add another emptyLine
                TutPracticeManager.Instance.addEmptyCodeBlock();
                InputField newInput = TutPracticeManager.Instance.emptyLine.GetComponentsInChildren<InputField>()[0];
                newInput.Select();
                newInput.ActivateInputField();
                this.GetComponentInChildren<InputField>().interactable = false;
            }
        }
        else
        {
            // Another line was cleared: it becomes the empty line, replacing and destroying the
            // previous one.
            if (text == null || text == "")
            {
                Destroy(TutPracticeManager.Instance.emptyLine);
                TutPracticeManager.Instance.emptyLine = this.gameObject;
                TutPracticeManager.Instance.setCodeOrder();
                TutMainContent.Instance.SetLineNumbers(false);
            }
        }
    }
}
