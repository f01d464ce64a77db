/*
 * A delete zone for the tutorial's code editor, hidden when it wakes. While a dragged block hovers
 * over it, the block's texts are recoloured and toDelete is set. A drop in that state removes the
 * block and any placeholder, then moves the tutorial on to pressing Play. Any other drop points
 * the tutorial arrow at the errorCodeLine target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class TutDeleteElement : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool toDelete;
    public static TutDeleteElement Instance;
    private void Awake()
    {
        Instance = this;
        // Instance is set before hiding, so other scripts can still find and show the zone.
        this.gameObject.SetActive(false);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        toDelete = true;
        foreach (Text text in eventData.pointerDrag.GetComponentsInChildren<Text>())
        {
            text.color = new Color(129, 0, 0);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the zone cancels the pending delete, so a drop elsewhere keeps the block.
        toDelete = false;
        foreach (Text text in eventData.pointerDrag.GetComponentsInChildren<Text>())
        {
            text.color = new Color(255, 255, 255);
        }
    }
    public void OnDrop(PointerEventData eventData)
    {
        if (toDelete)
        {
            Destroy(eventData.pointerDrag.gameObject);
            foreach (TutDraggable child in TutMainContent.Instance.gameObject.GetComponentsInChildren<TutDraggable>())
            {
                // Placeholders left by the drag are removed along with the dropped block, and the
                // line numbers are redrawn.
                if (child.gameObject.name.Contains("BlockPlaceholder"))
                {
                    Destroy(child.gameObject);
                    Instance.gameObject.SetActive(false);
                    TutMainContent.Instance.SetLineNumbers(true);
                }
            }
            TutTutorialManager.instance.setArrow("Play", "bottomRight");
            GameObject.Find("Play").GetComponent<Button>().interactable = true;
            TutTutorialManager.instance.TriggerNextEvent();
        }
        else
        {
            TutTutorialManager.instance.tutorialArrow.SetActive(true);
            TutTutorialManager.instance.setArrow("errorCodeLine", "bottomLeft");
        }
    }
}
