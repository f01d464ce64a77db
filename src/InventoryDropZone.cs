/*
 * Equips a dragged inventory item when it is dropped on the zone of the same type. The dragged
 * item and the item already in the zone swap places in the UI, and the same swap is made between
 * the student's equipped slot and inventory list in GameController.storage. The player's visuals,
 * stats and inventory display are then refreshed. A drop of a different type changes nothing, so
 * InventoryDraggable.OnEndDrag sends the item back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.WebServices.Models;

public class InventoryDropZone : MonoBehaviour, IDropHandler {

    public InventoryItem.ItemType type;
    public GameObject player, canvas;

    public void OnDrop(PointerEventData eventData) {

        Debug.Log("ON DROP!");
        // Child 0 is the item currently equipped here; on a valid drop it moves to the slot the
        // dragged item came from.
        Transform itemInZone = transform.GetChild(0);

        InventoryDraggable draggable = eventData.pointerDrag.GetComponent<InventoryDraggable>();
        // For example, a Cloth item dropped on the Hat zone fails this check, which leaves
        // isValidDrop false.
        if (type.ToString() == eventData.pointerDrag.GetComponent<InventorySlot>().item.Type.ToString()) {   
            // valid drop
            draggable.isValidDrop = true;
            // set new parent slot 
            draggable.transform.parent = transform;
            // set local position to zero
            draggable.transform.GetComponent<RectTransform>().localPosition = Vector3.zero;
            // enable raycast
            draggable.transform.GetComponent<InventoryDraggable>().click.raycastTarget = true;
            // disable dragging
            draggable.transform.GetComponent<InventoryDraggable>().enabled = false;

            // move selected index to old slot
            itemInZone.parent = draggable.startingParent;
            itemInZone.GetComponent<RectTransform>().localPosition = Vector3.zero;
            // enable dragging for old slot
            itemInZone.GetComponent<InventoryDraggable>().enabled = true;


            // tempItem holds the previously equipped item, which takes the dragged item's list
            // position; for example, equipping Items[3] puts the old hat at Items[3].
            InventoryItem tempItem;
            // change attributes
            if (eventData.pointerDrag.GetComponent<InventorySlot>().item.Type.ToString() == InventoryItem.ItemType.Hat.ToString()) {
                tempItem = GameController.storage.student.Inventory.Hat;
                GameController.storage.student.Inventory.Hat = eventData.pointerDrag.GetComponent<InventorySlot>().item;
            } else if (eventData.pointerDrag.GetComponent<InventorySlot>().item.Type.ToString() == InventoryItem.ItemType.Cloth.ToString()) {
                tempItem = GameController.storage.student.Inventory.Cloth;
                GameController.storage.student.Inventory.Cloth = eventData.pointerDrag.GetComponent<InventorySlot>().item;
            } else {
                tempItem = GameController.storage.student.Inventory.Weapon;
                GameController.storage.student.Inventory.Weapon = eventData.pointerDrag.GetComponent<InventorySlot>().item;
            }
            GameController.storage.student.Inventory.Items[eventData.pointerDrag.GetComponent<InventorySlot>().index] = tempItem;

            // Resets this zone's highlight at once; OnEndDrag later resets all three zones.
            GetComponent<Outline>().effectColor = draggable.yellowColor;

            // find script, update player image
            player.GetComponent<PlayerComponents>().UpdateHats();
            player.GetComponent<PlayerComponents>().UpdateCloth();
            player.GetComponent<PlayerComponents>().UpdateWeapon();

            // update stats of player
            canvas.GetComponent<PlayerCustomization>().UpdateStats();
            canvas.GetComponent<PlayerCustomization>().SetInventory();
        }
    }
}
