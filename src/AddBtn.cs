using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AddBtn : MonoBehaviour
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

    /// <summary>
    /// Adds the block named by the selected palette button to MainContent; with nothing selected
    /// only a log line is written.
    /// </summary>
    public void addCodeText()
    {                        
        string selectedButton = PracticeManager.Instance.selectedButton;
        if (selectedButton != null && selectedButton != "")
        {
            GameObject hand = GameObject.Find("HandHolder/" + selectedButton);    
            if (hand == null) // try smarter search for the child obj
            {
                foreach (Transform child in GameObject.Find("HandHolder").transform)
                {
                    // Falls back to a child whose name contains the selection; the last match
                    // wins, and if none matches, hand stays null.
                    if (child.name.Contains(selectedButton))
                    {
                        hand = GameObject.Find("HandHolder/" + child.name);
                    }
                }
            }
            if (hand == null) // the selected block is not in the hand, so there is nothing to add
                return;
            Draggable drag = hand.GetComponent<Draggable>();
            GameObject content = GameObject.Find("MainContent");
            drag.parentToReturnTo = content.transform;
            drag.createCodeText(selectedButton);
            MainContent.Instance.RemoveRedSeparator();            
        } else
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
