using UnityEngine;
using UnityEngine.EventSystems;

/* Manages the drop action*/
public class TutDropZone : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public GameObject cardHolder;
    private GameObject cardHolderObj;

    /* No useful implmentation*/
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    /* Enable a drop into the given element*/
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Events already marked as used are skipped, so nested drop zones do not overwrite the
        // target set by the innermost zone.
        if (eventData.pointerDrag == null || eventData.used) return;

        TutDraggable draggable = eventData.pointerDrag.GetComponent<TutDraggable>();
        if (draggable == null) return;

        draggable.parentToReturnTo = this.transform;
        draggable.placeholderParent = this.transform;

        // Marks the event used so outer drop zones ignore this enter event.
        eventData.Use();
    }

    /* Checks whether the drop area is left*/
    public void OnPointerExit(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
            return;

        TutDraggable draggable = eventData.pointerDrag.GetComponent<TutDraggable>();
        if (draggable != null)
        {
            // Leaving this zone, the drop target falls back to the nearest ancestor that has a
            // TutDropZone component; if there is none, MainContent becomes the target.
            draggable.placeholderParent = draggable.parentToReturnTo;
        }

        TutDropZone zone = gameObject.transform.parent.GetComponent<TutDropZone>();
        Transform current = gameObject.transform.parent;

        // Walks up the parents. If the walk passes the root, the search ends at MainContent.
        while (current.GetComponent<TutDropZone>() == null)
        {
            current = current.transform.parent;
            if (current == null)
            {
                zone = GameObject.Find("MainContent").GetComponent<TutDropZone>();
                break;
            }
            zone = current.GetComponent<TutDropZone>();
        }

        if (draggable != null)
        {
            draggable.placeholderParent = zone.transform;
            draggable.parentToReturnTo = zone.transform;
        }
    }

    /* Logic for dropping whithin a drop area*/
    public void OnDrop(PointerEventData eventData)
    {
        TutDraggable draggable = eventData.pointerDrag.GetComponent<TutDraggable>();
        // The drop only counts if the placeholder is still inside this zone; otherwise the target
        // chosen when leaving a zone is kept.
        if (draggable != null && draggable.placeholderParent == this.transform)
        {
            draggable.parentToReturnTo = this.transform;
        }
        removePlaceholder();
    }

    /* Add a placeholder behind dragged element */
    public void createPlaceholder()
    {
        // A placeholder is only added to an empty zone, so a nested block always shows a spot to
        // drop into.
        if (this.transform.childCount == 0)
        {
            cardHolderObj = Instantiate(cardHolder, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity, this.transform.parent);
            cardHolderObj.transform.parent = this.transform;
        }
    }

    /* Remove a placeholder */
    public void removePlaceholder()
    {
        if (this.transform.childCount > 0)
        {
            Destroy(cardHolderObj);
        }
    }
}
