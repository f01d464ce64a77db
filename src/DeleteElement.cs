/*
 * Deletes code blocks that are dropped onto this object and logs what was removed. Pointer enter
 * and exit set or clear a flag and recolour the dragged block's texts. A drop while the flag is
 * set rebuilds the block's code text, with indents and without line-number labels. It adds that
 * text with a UTC timestamp to the practice response's deleted-code list, then destroys the block
 * and any placeholder block under MainContent. Awake registers the static Instance and hides the
 * object, so other code must activate it before drops can land.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DeleteElement : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Set on pointer enter and cleared on exit, so OnDrop deletes only when the pointer is still
    /// over this object at release.
    /// </summary>
    public bool toDelete;
    public static DeleteElement Instance;

    void Awake()
    {
        Instance = this;
        // Instance is assigned first, so other code can reach this object through it while it is
        // inactive.
        gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {        
        toDelete = true;
        // Recolours every Text under the dragged object, nested children included; OnPointerExit
        // sets them back.
        foreach (Text text in eventData.pointerDrag.GetComponentsInChildren<Text>())
        {
            text.color = new Color(129f, 0f, 0f);            
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {        
        toDelete = false;
        foreach (Text text in eventData.pointerDrag.GetComponentsInChildren<Text>())
        {
            text.color = new Color(255f, 255f, 255f);            
        }
    }

    public void OnDrop(PointerEventData eventData)
    {        
        if (toDelete)
        {            
            var deleteText = "";
            // Texts come in hierarchy order, and each one becomes one line prefixed with the
            // indent MainContent computes for it.
            foreach(Text text in eventData.pointerDrag.gameObject.GetComponentsInChildren<Text>())
            {                
                // dirty solution, but its to compare and remove error lineNumber in the code
                if (text.transform.parent.name != "CodeLineNumber")
                {
                    deleteText = deleteText + MainContent.Instance.GetIndent(text) + text.text + "\n";
                }
            }
            deleteText = deleteText.Replace("<color=red>|</color>", ""); // get way need to stay in red color..

            var deletedCode = new Assets.WebServices.Models.Request.DeletedCode();
            deletedCode.Code = deleteText;
            // ToString without a format uses the current culture's date layout.
            deletedCode.Time = DateTime.UtcNow.ToString();
            PracticeManager.Instance.practiceResponse.DeletedCodes.Add(deletedCode);

            Destroy(eventData.pointerDrag.gameObject);
            // Each Draggable under MainContent whose name contains "BlockPlaceholder" is
            // destroyed, and for each match this object is hidden and line numbers are redrawn.
            // With no match it stays active.
            foreach (var drag in MainContent.Instance.gameObject.GetComponentsInChildren<Draggable>()) {
                if (drag.gameObject.name.Contains("BlockPlaceholder")) {
                    Destroy(drag.gameObject);
                    Instance.gameObject.SetActive(false);
                    MainContent.Instance.SetLineNumbers(true);
                }
            }
        }
    }
}
