using UnityEngine;
using UnityEngine.EventSystems;

public class SellItem : MonoBehaviour, IDropHandler
{

    void Start()
    {
        
    }

    /// <summary>
    /// Selling refunds half the price, truncated toward zero, e.g. a price of 15 gives 7 coins.
    /// </summary>
    public void OnDrop(PointerEventData eventData) {
        Debug.Log("SELL");

        // delete item from inventory and add half of its price as coins
	    GameController.storage.student.Coins += eventData.pointerDrag.GetComponent<InventorySlot>().item.Price / 2;
        PlayerCustomization.Instance.UpdateCoinsValue();

        Debug.Log(GameController.storage.student.Inventory.Items.Count);
        // Removing shifts later indices down, so SetInventory has to rebuild slots to keep each
        // slot index matching Items.
        GameController.storage.student.Inventory.Items.RemoveAt(eventData.pointerDrag.GetComponent<InventorySlot>().index);
        Debug.Log(GameController.storage.student.Inventory.Items.Count);


	    Debug.Log("Index: " + eventData.pointerDrag.GetComponent<InventorySlot>().index);

        // dragged item becomes child of parent object
        eventData.pointerDrag.GetComponent<InventoryDraggable>().transform.parent = eventData.pointerDrag.GetComponent<InventoryDraggable>().startingParent;

        // reload inventory
        PlayerCustomization.Instance.SetInventory();
    }
}
