/*
 * Marks a container that accepts dragged blocks. When a drag enters a zone, the dragged
 * Draggable's placeholder and return target move to that zone. The event is marked used so that
 * outer zones don't also claim it. On exit, both targets go back to the nearest DropZone ancestor,
 * or to MainContent if there is none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DropZone : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler, IPointerDownHandler
{
    public GameObject cardHolder;
    private GameObject cardHolderObj;

    public void OnPointerDown(PointerEventData eventData)
    {
        
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // An event already used by an inner zone is ignored, so the innermost zone under the
        // pointer wins.
        if (eventData.pointerDrag == null || eventData.used)
            return;

        Draggable d = eventData.pointerDrag.GetComponent<Draggable>();

        if (d == null)
        {
            return;
        }

        d.parentToReturnTo = this.transform;
        d.placeholderParent = this.transform;

        //this tells the system that we already detected the touch.
        eventData.Use();

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
            return;

        Draggable d = eventData.pointerDrag.GetComponent<Draggable>();
        
        // Walks up from the parent to the first ancestor with a DropZone. If the parent has one,
        // the loop doesn't run. Reaching the root falls back to the object named MainContent.
        DropZone dz = gameObject.transform.parent.GetComponent<DropZone>();
        
        
        Transform t = gameObject.transform.parent;
        while (t.GetComponent<DropZone>() == null)
        {
            t = t.transform.parent;
            if (t == null)
            {
                dz = GameObject.Find("MainContent").GetComponent<DropZone>();
                break;
            }
            dz = t.GetComponent<DropZone>();
        }

        if (d != null)
        {
            d.placeholderParent = dz.transform;
            d.parentToReturnTo = dz.transform;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        Draggable d = eventData.pointerDrag.GetComponent<Draggable>();
        // Only confirms the drop if the placeholder is currently in this zone.
        if (d != null && d.placeholderParent == this.transform)
        {
            d.parentToReturnTo = this.transform;
        }

        removePlaceholder();
    }

    /// <summary>
    /// Creates a marker only in a zone with no children; removePlaceholder destroys it only while
    /// children exist.
    /// </summary>
    public void createPlaceholder()
    {
        if (transform.childCount == 0)
        {
            cardHolderObj = Instantiate(cardHolder, new Vector3(transform.position.x, transform.position.y, transform.position.z) ,Quaternion.identity, transform.parent);
            cardHolderObj.transform.parent = transform;
        }
    }
    
    public void removePlaceholder()
    {
        if (transform.childCount > 0)
        {
            Destroy(cardHolderObj);
        }
    }
}
