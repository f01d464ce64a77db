/*
 * Builds the shop's item lists and handles purchases. SetItems creates fifteen levelled items for
 * each of hats, cloth and weapons and clones a slot for each. ShopItem.OnPointerDown stores the
 * pressed item in itemToBuy. Buy then checks that item against inventory space, coins and
 * crystalls before adding it to the student's inventory. Awake sets the static Instance so that
 * those components can reach the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.WebServices.Models;
using System.Collections.Generic;

public class Shop : MonoBehaviour {

    public static Shop Instance;
    public GameObject hatItem, clothItem, weaponItem;
    public Text error;

    // Item that should be purchased
    [HideInInspector]
    public InventoryItem itemToBuy;

    private void Awake() {
        Instance = this;
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    private void Start() {

        // Clears any earlier selection, so Buy reports an error until an item is pressed.
        itemToBuy = null;

        SetItems();
    }

    public void SetItems() {

        // hat items
        List<InventoryItem> hatItems = new List<InventoryItem>();

        // Levels run from 1 to 15. Only the level-15 item also costs crystalls: 15 for hats, 20
        // for cloth and 25 for weapons.
        for (int i = 1; i <= 15; i++) {
            if (i == 15) {
                // highest level item - also costs crystalls
                hatItems.Add(new InventoryItem(0, 0, i, InventoryItem.ItemType.Hat, level: i, crystalls: 15));

            }
            else {
                hatItems.Add(new InventoryItem(0, 0, i, InventoryItem.ItemType.Hat, level: i));
            }

        }
        InstantiateItems(hatItems, hatItem);

        // cloth items
        List<InventoryItem> clothItems = new List<InventoryItem>();

        for (int i = 1; i <= 15; i++) {
            if (i == 15) {
                // highest level item - also costs crystalls
                clothItems.Add(new InventoryItem(0, i, 0, InventoryItem.ItemType.Cloth, level: i, crystalls: 20));

            }
            else {
                clothItems.Add(new InventoryItem(0, i, 0, InventoryItem.ItemType.Cloth, level: i));
            }

        }
        InstantiateItems(clothItems, clothItem);

        // weapon items
        List<InventoryItem> weaponItems = new List<InventoryItem>();

        for (int i = 1; i <= 15; i++) {
            if (i == 15) {
                // highest level item - also costs crystalls
                weaponItems.Add(new InventoryItem(0, i, 0, InventoryItem.ItemType.Weapon, level: i, crystalls: 25));

            }
            else {
                weaponItems.Add(new InventoryItem(0, i, 0, InventoryItem.ItemType.Weapon, level: i));
            }

        }

        InstantiateItems(weaponItems, weaponItem);


    }

    public void InstantiateItems(List<InventoryItem> list, GameObject slotItem) {
        // id restarts at 0 for every list, so an index is unique only within one category.
        int id = 0;
        foreach (InventoryItem item in list) {

            // Each clone is placed beside the template under the same parent.
            GameObject itemObject = Instantiate(slotItem, slotItem.transform.parent);

            // The true argument lets this find an InventorySlot on an inactive child.
            InventorySlot slot = itemObject.transform.GetComponentInChildren<InventorySlot>(true);
            slot.item = item;

            // needed for sell functionality
            slot.index = id;

            // The clone is activated only after item and index are set, so the Start methods of
            // InventorySlot and ShopItem see them.
            itemObject.SetActive(true);
            id++;
        }
    }

    public void Buy() {
        // if itemToBuy == null - no item selected -> do not clean input fields
        if (itemToBuy == null) {
            error.text = "Please select an item to purcchase!";
            return;
        }

        // The checks run in this order: selection, space, coins, crystalls. Each failure only
        // writes the error text and returns, which leaves storage unchanged.
        if(GameController.storage.student.Inventory.Items.Count >= PlayerCustomization.INVENTORY_SIZE) {
            error.text = "Inventory is full, no space for new items!";
            return;
        }

        // check if credits are enough
        if (itemToBuy.Price > GameController.storage.student.Coins) {
            // For example, a price of 100 with 80 coins gives "Not enough coins! The item price is
            // 100, but you have 80 coins."
            error.text = "Not enough coins! " +
                "The item price is " + itemToBuy.Price + ", " +
                "but you have " + GameController.storage.student.Coins + " coins.";
            return;
        }

        if (itemToBuy.Crystalls > GameController.storage.student.Crystalls) {
            error.text = "Not enough crystalls! " +
                "The item price is " + itemToBuy.Crystalls + ", " +
                "but you have " + GameController.storage.student.Crystalls + " crystalls.\n" +
                "Answer questions to gain crystalls.";
            return;
        }

        // put result
        GameController.storage.student.Coins -= itemToBuy.Price;
        GameController.storage.student.Crystalls -= itemToBuy.Crystalls;
        // The added object is the same instance the shop slot holds.
        GameController.storage.student.Inventory.Items.Add(itemToBuy);

        // put item into inventory
        PlayerCustomization.Instance.SetInventory();
        PlayerCustomization.Instance.UpdateCoinsValue();
        PlayerCustomization.Instance.UpdateCrystallsValue();
        GameController.Instance.BackButton();

    }


}
