/*
 * Lets an inventory item be dragged across the UI. On drag start it remembers its parent, lifts
 * itself onto the canvas, highlights the drop zone for its item type and stops blocking raycasts.
 * While dragging it follows the pointer. On release it goes back to its old slot unless a drop
 * zone has set isValidDrop, which InventoryDropZone does in its drop handler; the event system
 * runs that handler before the end-drag call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{

    public RectTransform canvas;
    public Image click;
    public InventoryDropZone hatDropZone, clothDropZone, weaponDropZone;

    /// <summary>
    /// Reset to false at each drag start, so a drop zone must set it during the current drag.
    /// </summary>
    [HideInInspector]
    public bool isValidDrop;
    [HideInInspector]
    public Transform startingParent;
    [HideInInspector]
    public Color yellowColor = new Color(1f, 0.80784315f, 0f);
    [HideInInspector]
    public Color greenColor = new Color(0f, 1f, 0.047058824f);
    [HideInInspector]
    public Color blueColor = new Color(0.22352941f, 0.25882354f, 0.39215687f);

    InventorySlot inSlot;
    int Z_INDEX = -15;

    public void Start()
    {
        // An InventorySlot on the same object is required; its item type is read at every drag
        // start.
        inSlot = transform.GetComponent<InventorySlot>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("[DRAG] - Clicked!");
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log("[DRAG] - Started dragging!");
        isValidDrop = false;

        // save startingParent
        startingParent = transform.parent;
        // Reparenting to the canvas lets the item move over other slots; startingParent, saved
        // just above, is where it returns.
        transform.parent = canvas;

        // Any type other than hat or cloth falls through to the weapon zone highlight.
        if (inSlot.item.Type == hatDropZone.type.ToString())
        {
            hatDropZone.transform.GetComponent<Outline>().effectColor = greenColor;
        }
        else if (inSlot.item.Type == clothDropZone.type.ToString())
        {
            clothDropZone.transform.GetComponent<Outline>().effectColor = greenColor;
        }
        else
        {
            weaponDropZone.transform.GetComponent<Outline>().effectColor = greenColor;
        }

        // disable raycast
        click.raycastTarget = false;
    }

    // moves with pointer
    public void OnDrag(PointerEventData eventData)
    {
        // A depth of 100 only sets where the pointer is projected; the z is then replaced by the
        // item's own, so only x and y follow the pointer.
        Vector3 screenToWorld = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 100f));
        screenToWorld.z = transform.GetComponent<RectTransform>().position.z;
        transform.GetComponent<RectTransform>().position = screenToWorld;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("[DRAG] - End dragging!");
        // Raycasts are restored so the item can be pressed and dragged again.
        click.raycastTarget = true;

        if (!isValidDrop)
        {
            transform.parent = startingParent;
            // A zero local position snaps the item back to the centre of its original slot.
            transform.GetComponent<RectTransform>().localPosition = Vector3.zero;

        }

        // change color of drop zones to yellow (not-active)
        hatDropZone.transform.GetComponent<Outline>().effectColor = yellowColor;
        clothDropZone.transform.GetComponent<Outline>().effectColor = yellowColor;
        weaponDropZone.transform.GetComponent<Outline>().effectColor = yellowColor;

        


    }




}
