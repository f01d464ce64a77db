/*
 * Shows a shop item's price and makes the item selectable. Items with a crystall cost show that
 * cost in place of the coin price, with a separate colour. Pressing an item highlights it and
 * stores it as Shop.itemToBuy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour, IPointerDownHandler
{

    public Text priceText;

    void Start()
    {
        int price = transform.GetComponentInChildren<InventorySlot>().item.Price;
        int crystalls = transform.GetComponentInChildren<InventorySlot>().item.Crystalls;

        if (crystalls == 0) {
            priceText.text = price.ToString();
            return;
        }

        // else continue to set crystall params
        GameObject crystallGroup = priceText.transform.parent.gameObject;
        // Two levels above the price group is the item object whose outline is recoloured.
        GameObject itemObject = crystallGroup.transform.parent.parent.gameObject;
            
        priceText.text = crystalls.ToString();
        crystallGroup.GetComponentInChildren<Image>().color = new Color32(229, 3, 137, 255);
        itemObject.GetComponentInChildren<Outline>().effectColor = new Color32(229, 3, 137, 255);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("[DRAG] - Clicked!");
        // removes selected from all shop items
        foreach(ShopItem item in Shop.Instance.GetComponentsInChildren<ShopItem>()) {
            item.GetComponent<Outline>().effectColor = new Color(1f, 0.80784315f, 0f);
            item.GetComponent<Outline>().effectDistance = new Vector2(2, -2);
        }

        GetComponent<Outline>().effectColor = new Color(1f, 0.91764706f, 1);
        GetComponent<Outline>().effectDistance = new Vector2(4, -4);

        Shop.Instance.itemToBuy = transform.GetChild(0).GetComponent<InventorySlot>().item;
    }
}
