/*
 * Adds the block chosen in the tutorial's hand to the code area. The button starts disabled, and
 * setBtnActive and setBtnInactive switch it on and off.
 */
using UnityEngine;
using UnityEngine.UI;
public class TutAddBtn : MonoBehaviour
{

    public Button addButton;
    // Start is called before the first frame update
    void Start()
    {
        setBtnInactive();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void addCodeText()
    {
        string textToAdd = TutPracticeManager.Instance.selectedButton;
        // With no selection, only a log message results.
        if (textToAdd != null && textToAdd != "")
        {
            GameObject codeElement;
            // An exact child name is tried first; otherwise the loop takes any HandHolder child
            // whose name contains the selection, the last match winning, so Up can match a copy
            // named Up (1).
            codeElement = GameObject.Find("HandHolder/" + textToAdd);
            if (!codeElement)
            {
                foreach (Transform child in GameObject.Find("HandHolder").transform)
                {
                    if (child.name.Contains(textToAdd))
                    {
                        codeElement = GameObject.Find("HandHolder/" + child.name.ToString());
                    }
                }
            }
            if (!codeElement) // the selected block is not in the hand, so there is nothing to add
                return;

            TutDraggable draggableComponent;
            draggableComponent = (TutDraggable)codeElement.GetComponent(typeof(TutDraggable));

            GameObject mainContent; 
            mainContent = GameObject.Find("MainContent");
            // The block is created under MainContent, and setCodeOrder then keeps the empty line
            // last.
            draggableComponent.parentToReturnTo = mainContent.transform;

            draggableComponent.createCodeText(textToAdd);
            TutPracticeManager.Instance.setCodeOrder();
        }
        else
        {
            Debug.Log("nothing selected  ");
        }
    }
    public void setBtnActive()
    {
        addButton.interactable = true;
    }
    public void setBtnInactive()
    {
        addButton.interactable = false;
    }
}
