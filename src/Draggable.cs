/*
 * Turns code blocks into drag-and-drop UI elements for a code-building exercise. Palette blocks
 * (isClonable) toggle a shared selection when tapped, and placed blocks hand their text to the
 * on-screen Keyboard for editing. A drag creates a cardHolder placeholder under placeholderParent,
 * which DropZone keeps retargeting along with parentToReturnTo. OnDrag repositions the
 * placeholder, and OnEndDrag drops the block at the placeholder's index. A block dragged out of
 * HandHolder leaves a copy behind and is replaced by a new code line from createCodeText. Every
 * frame, each block runs checkEmptyLine to keep exactly one blank line open.
 */
using System;
using Assets.WebServices.Models.Request;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{    
    /// <summary>
    /// Transform the block is reparented to when the drag ends. OnBeginDrag seeds it, and DropZone
    /// overwrites it as the pointer enters and leaves zones.
    /// </summary>
    [HideInInspector] 
    public Transform parentToReturnTo = null;
    /// <summary>
    /// Parent that OnDrag keeps the placeholder under while dragging; DropZone updates it together
    /// with parentToReturnTo.
    /// </summary>
    [HideInInspector]
    public Transform placeholderParent = null;
    /// <summary>
    /// Prefab instantiated as the gap marker (placeholder) that shows where the block will land.
    /// </summary>
    public GameObject cardHolder;
    private GameObject blockCopy;
    private GameObject cardHolderObj;

    /// <summary>
    /// Static, so it is shared by every Draggable; each Awake that finds a DropZone overwrites it.
    /// Clonable blocks put their placeholder here.
    /// </summary>
    private static GameObject tableTop;
    public GameObject codeTextPrefab;
    private GameObject codeTextObj;
    
    public GameObject ifPrefab;
    private GameObject ifCodeObj;
    
    public GameObject forPrefab;
    private GameObject forCodeObj;

    /// <summary>
    /// Parent at drag start; OnEndDrag compares it with parentToReturnTo to decide whether the drag
    /// created a new code line.
    /// </summary>
    private Transform startedDraggingFrom = null;
    
    private GameObject tutorialTrigger;
    private TutorialManager tutManager;

    /// <summary>
    /// True for palette blocks: tapping selects them instead of editing, and dragging returns them
    /// to their own parent.
    /// </summary>
    public bool isClonable = false;

    /// <summary>
    /// Sprites swapped onto each palette block's first child to show which one is selected.
    /// </summary>
    public Sprite holderSelected;
    public Sprite holder;

    private AddBtn addBtn;
    

    public void Awake()
    {
        // Removes this object's Graphic from the registry of the Canvas on the same object, so
        // that canvas's raycaster stops listing it.
        GraphicRegistry.UnregisterGraphicForCanvas(GetComponent<Canvas>(), GetComponent<Graphic>());
        
        // If no DropZone is found, tableTop keeps whatever value an earlier instance stored.
        DropZone findTableTop = FindObjectOfType<DropZone>();

        if (findTableTop != null)
        {
            tableTop = findTableTop.gameObject;
        }
        
        // Awake needs scene objects named TutorialManager and AddBtn; the lookups throw without
        // them.
        tutorialTrigger = GameObject.Find("TutorialManager");
        tutManager = (TutorialManager) tutorialTrigger.GetComponent(typeof(TutorialManager));

        addBtn = (AddBtn) GameObject.Find("AddBtn").GetComponent(typeof(AddBtn));
    }

    public void Update()
    {
        checkEmptyLine();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Strips "(Clone)" from the object name, so a palette copy named "Print(Clone)" compares
        // equal to a selection of "Print".
        string typ = checkType(name.ToString());

        // A tap with clickCount 2 does nothing at all.
        if (eventData.clickCount != 2)
        {
            if (gameObject.GetComponent<Draggable>().isClonable)
            {
                // Tapping the already selected palette block clears the selection and disables
                // AddBtn; tapping another block replaces the selection.
                if((PracticeManager.Instance.selectedButton == typ))
                {
                    PracticeManager.Instance.selectedButton = null;
                    addBtn.setBtnInactive();
                    Destroy(cardHolderObj);
                }
                else
                {
                    if (PracticeManager.Instance.selectedButton != null)
                    {
                        Destroy(cardHolderObj);
                    }
                    PracticeManager.Instance.selectedButton = typ;
                     addBtn.setBtnActive();
                }
    
                // Resets every sibling except the one named Separator to the plain sprite, then
                // highlights this block if a selection remains. Each sibling needs a first child
                // with an Image.
                foreach(Transform child in transform.parent.gameObject.transform)
                {
                    if (child && child.name != "Separator")
                    {
                        child.transform.GetChild(0).GetComponent<Image>().sprite = holder;
                    }
                }
    
                if (PracticeManager.Instance.selectedButton != null)
                {
                    transform.GetChild(0).GetComponent<Image>().sprite = holderSelected;
                }
            }
            else
            {
                // Non-palette block: focuses the keyboard on its first Text and appends the red
                // cursor marker unless the text already contains one.
                MainContent.Instance.RemoveRedSeparator();
                Text[] inpField = GetComponentsInChildren<Text>();
                Keyboard.Instance.inputField = inpField[0];
                
                if (inpField[0].text.Contains(Keyboard.Instance.redSeparator))
                {
                    Keyboard.Instance._text = inpField[0].text;
                }
                else
                {
                    Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator; 
                }
                
                Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
            }
        }
    }
    
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Palette blocks return to their own list; any other block returns to the object named
        // MainContent.
        if (gameObject.GetComponent<Draggable>().isClonable)
        {
            parentToReturnTo = transform.parent;
        }
        else
        {
            GameObject mainContent = GameObject.Find("MainContent");
            parentToReturnTo = mainContent.transform;
        }
        placeholderParent = transform.parent;
        
        startedDraggingFrom = transform.parent;

        // The delete area appears only for drags whose return target is not HandHolder.
        if (parentToReturnTo.name != "HandHolder")
        {
            DeleteElement.Instance.gameObject.SetActive(true);   
        }

        // Lets pointer events pass through the dragged block to the DropZones under it; OnEndDrag
        // turns this back on.
        GetComponent<CanvasGroup>().blocksRaycasts = false;

        // Must run after placeholderParent is set above, because createPlaceholder parents the
        // marker there.
        createPlaceholder();
        
        // When dragging out of HandHolder, a copy is left at the same sibling index so the hand
        // keeps its block.
        if (parentToReturnTo.name == "HandHolder")
        {
            blockCopy = Instantiate(gameObject, new Vector3(transform.position.x, transform.position.y, transform.position.z) ,Quaternion.identity, transform.parent);
            blockCopy.transform.parent = parentToReturnTo.transform;
            blockCopy.transform.SetSiblingIndex(transform.GetSiblingIndex());
        }

        // Lifts the block out of its list while it follows the pointer: one level up for palette
        // blocks, or to MainContent's parent for the rest.
        if (gameObject.GetComponent<Draggable>().isClonable)
        {
            transform.SetParent(transform.parent.parent);
        }
        else
        {
            transform.SetParent(parentToReturnTo.parent);
        }

        // The block is drawn at 80% opacity while it is being dragged.
        Image image = GetComponent<Image>(); 
        if (image) 
        { 
            Color color = image.color; 
            color.a = 0.8f; 
            image.color = color; 
        } 
    }
    
    // sets the position of the dragged object 
    public void OnDrag(PointerEventData eventData)
    {
        transform.position = eventData.position;
        // The placeholder tracks the pointer only when the block is headed somewhere other than
        // HandHolder.
        if (parentToReturnTo.name != "HandHolder") 
        { 
            if (cardHolderObj.transform.parent != this.placeholderParent) 
            { 
                cardHolderObj.transform.SetParent(this.placeholderParent); 
            } 
             
            // The placeholder goes before the first child that lies below the pointer, or last if
            // there is none. The placeholder itself counts as a child, hence the decrement.
            // Example: placeholder at 1, pointer above child 3 gives 3, then 2, because taking the
            // placeholder out of slot 1 shifts child 3 to slot 2.
            int newSiblingIndex = placeholderParent.childCount; 
            for (int i = 0; i < placeholderParent.childCount; i++) 
            {
                if (this.transform.position.y > placeholderParent.GetChild(i).position.y) 
                {
                    newSiblingIndex = i;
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
     
    // when the drag stops 
    public void OnEndDrag(PointerEventData eventData) 
    { 
        DeleteElement.Instance.gameObject.SetActive(false);
        MainContent.Instance.RemoveRedSeparator();
        
        transform.SetParent(parentToReturnTo); 
        GetComponent<CanvasGroup>().blocksRaycasts = true;

        if (blockCopy != null)
        {
            blockCopy.GetComponent<CanvasGroup>().blocksRaycasts = true; 
        }
        
        // The block takes the placeholder's slot; this has to happen before the placeholder is
        // destroyed below.
        if (parentToReturnTo.name != "HandHolder" && cardHolderObj != null)
        {
            transform.SetSiblingIndex(cardHolderObj.transform.GetSiblingIndex());
        }
        
        // Dropping back onto the hand discards the dragged block, since the copy made in
        // OnBeginDrag stays there.
        if (parentToReturnTo.name == "HandHolder")
        {
            Destroy(this.gameObject);
        }
        
        Destroy(cardHolderObj);
        
        //if dragged from hand - create a clone snd delete original
        if (startedDraggingFrom.name == "HandHolder" && parentToReturnTo.name != "HandHolder")
        {
            Text[] texts = GetComponentsInChildren<Text>();
            Destroy(gameObject);
            createCodeText(texts[0].text);
        }
        else
        {
            // A block that stays is left with a fully transparent background image.
            Image image = GetComponent<Image>(); 
            Color color = image.color; 
            color.a = 0f; 
            image.color = color; 
        }
        
        //let's clean up line numbers after move
        MainContent.Instance.SetLineNumbers(false);

        // The order is renumbered first and then re-read into PracticeManager.
        PracticeManager.Instance.setCodeOrder();
    }

    /// <summary>
    /// Creates the marker at the block's position. Palette blocks put it on tableTop; other blocks
    /// put it under placeholderParent.
    /// </summary>
    public void createPlaceholder()
    {
        cardHolderObj = Instantiate(cardHolder, new Vector3(transform.position.x, transform.position.y, transform.position.z) ,Quaternion.identity, transform.parent);
        if (gameObject.GetComponent<Draggable>().isClonable)
        {
            cardHolderObj.transform.parent = tableTop.transform;
        }
        else
        {
            cardHolderObj.transform.parent = placeholderParent;
        }
        
    }
    
    /// <summary>
    /// Creates a marker under the current parent without moving it to tableTop or
    /// placeholderParent.
    /// </summary>
    public void setCardHolderObj()
    {
        cardHolderObj = Instantiate(cardHolder, new Vector3(transform.position.x, transform.position.y, transform.position.z) ,Quaternion.identity, transform.parent);
    }

    /// <summary>
    /// Instantiates a code line for the command named by type under parentToReturnTo, at the
    /// placeholder's sibling index. With no placeholder, 99999 is past any child count, so Unity
    /// puts the line last. Most branches prefill the text and focus the keyboard with the cursor at
    /// the end. Every call then renumbers lines, updates the code order and logs the command with a
    /// UTC time.
    /// </summary>
    public void createCodeText(String type)
    {
        type = checkType(type);
        int indexToPlace = 99999;
        
        if (cardHolderObj)
        {
            indexToPlace = cardHolderObj.transform.GetSiblingIndex();
        }

        // Only Print fires a tutorial event.
        if (type == "Print")
        {
            tutManager.TriggerEvent("printCommand");
            
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;

            codeTextObj.transform.SetSiblingIndex(indexToPlace);

            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "print(\"Hello World!\")";
            
            // The keyboard edits the InputField's textComponent directly, with the cursor marker
            // appended after the default text.
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
            
        }
        else if(type == "IF" || type == "If")
        {
            ifCodeObj = Instantiate(ifPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            ifCodeObj.transform.parent = parentToReturnTo.transform;
            
            ifCodeObj.transform.SetSiblingIndex(indexToPlace);
        }
        else if(type == "For")
        {
            forCodeObj = Instantiate(forPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            forCodeObj.transform.parent = parentToReturnTo.transform;
            
            forCodeObj.transform.SetSiblingIndex(indexToPlace);
        }
        else if(type == "Var")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;

            codeTextObj.transform.SetSiblingIndex(indexToPlace);

            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "myVar = 10";
            
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
        }
        else if(type == "Up")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            
            codeTextObj.transform.SetSiblingIndex(indexToPlace);
            
            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "robot.Up()";
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
        }
        else if (type == "Down")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            
            codeTextObj.transform.SetSiblingIndex(indexToPlace);
            
            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "robot.Down()";
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
        }
        else if (type == "Left")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            
            codeTextObj.transform.SetSiblingIndex(indexToPlace);
            
            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "robot.Left()";
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
            
        }
        else if (type == "Right")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            codeTextObj.transform.SetSiblingIndex(indexToPlace);
            
            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "robot.Right()";
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
            
        }
        else if (type == "emptyLine")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            
            PracticeManager.Instance.emptyLine = codeTextObj;
            
            codeTextObj.transform.SetSiblingIndex(indexToPlace);
            
            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "";
            
            inpField[0].placeholder.GetComponent<Text>().text = "Click here to add code!";

            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
        }
            
        else if(type == "Wait")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            
            codeTextObj.transform.SetSiblingIndex(indexToPlace);
            
            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "robot.Wait(\"Signal Name\")";
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
        }
        else if(type == "Signal")
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            
            codeTextObj.transform.SetSiblingIndex(indexToPlace);
            
            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "robot.Signal(\"Signal Name\")";
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
        }
        else
        {
            codeTextObj = Instantiate(codeTextPrefab, new Vector3(0, 0, 0) ,Quaternion.identity, transform.parent);
            codeTextObj.transform.parent = parentToReturnTo.transform;
            
            codeTextObj.transform.SetSiblingIndex(indexToPlace);
            
            InputField[] inpField = codeTextObj.GetComponentsInChildren<InputField>(); 
            inpField[0].text = "none";
            Keyboard.Instance.inputField = inpField[0].textComponent;
            Keyboard.Instance._text = inpField[0].text + Keyboard.Instance.redSeparator;
            Keyboard.Instance.inputField.text = Keyboard.Instance._text; 
        }
        
        MainContent.Instance.SetLineNumbers(false);

        PracticeManager.Instance.setCodeOrder();
        
        // One DraggedOption is recorded per created line and stored in practiceResponse.
        DraggedOption opt = new DraggedOption();
        opt.Command = type;
        opt.Time = DateTime.UtcNow.ToString();
        PracticeManager.Instance.practiceResponse.DraggedOptions.Add(opt);

    }

    /// <summary>
    /// Replace removes every "(Clone)", so "Up(Clone)(Clone)" becomes "Up"; other names pass
    /// through unchanged.
    /// </summary>
    public String checkType(String type)
    {
        type = type.Replace("(Clone)", "");
        return type;
    }

    /// <summary>
    /// Runs from Update on every Draggable. If no emptyLine exists, PracticeManager is asked for
    /// one. For the emptyLine block, any non-empty field requests another blank line. Any other
    /// block with an empty field is destroyed and the lines renumbered. Blocks without InputFields
    /// are left untouched.
    /// </summary>
    public void checkEmptyLine()
    {
        //tikrinam ar dar yra EmptyLinas
        if (!PracticeManager.Instance.emptyLine)
        {
            PracticeManager.Instance.addEmptyCodeBlock();
        }
        
        InputField[] inpField = GetComponentsInChildren<InputField>();
        String inpString = null;
        foreach (InputField field in inpField)
        {
            inpString = field.text;
            
            //tikrinam ar jau buvo EmptyLinas ir yra jam input
            if (transform.gameObject == PracticeManager.Instance.emptyLine)
            {
                if (inpString != null && inpString != "")
                {
                    //idesim nauja
                    PracticeManager.Instance.addEmptyCodeBlock();
                    
                    InputField testas = PracticeManager.Instance.emptyLine.GetComponentsInChildren<InputField>()[0];
                }
            }
            else
            {
                //visi tušti input fialdai turi būti ištrinti!
                if (inpString == null || inpString == "")
                {
                    Destroy(this.gameObject);
                    MainContent.Instance.SetLineNumbers(false);
                }
                
            }
        }
    }
}
