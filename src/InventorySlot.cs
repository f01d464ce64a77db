/*
 * Sets up a slot's look when it starts. It shows the model for the item's level together with the
 * matching ribbon, and shows the level number, for hat, cloth and weapon items only.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour {

    public GameObject hats, cloths, weapons, ribbons;
    public Text itemValue;

    [HideInInspector]
    public Assets.WebServices.Models.InventoryItem item;
    [HideInInspector]
    public int index;

    void Start() {

        if(item.Type.ToString() == Assets.WebServices.Models.InventoryItem.ItemType.Hat.ToString()) {
            // Level counts from 1, so level 3 shows child 2. Level must stay between 1 and the
            // number of children, or GetChild fails.
            hats.transform.GetChild(item.Level - 1).gameObject.SetActive(true);
            ribbons.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if(item.Type.ToString() == Assets.WebServices.Models.InventoryItem.ItemType.Cloth.ToString()) {
            cloths.transform.GetChild(item.Level - 1).gameObject.SetActive(true);
            ribbons.transform.GetChild(1).gameObject.SetActive(true);
        }
        else if (item.Type.ToString() == Assets.WebServices.Models.InventoryItem.ItemType.Weapon.ToString()) {
            weapons.transform.GetChild(item.Level - 1).gameObject.SetActive(true);
            ribbons.transform.GetChild(2).gameObject.SetActive(true);
        }

        // show the level value for equipment items
        if (item.Type.ToString() == Assets.WebServices.Models.InventoryItem.ItemType.Hat.ToString()
            || item.Type.ToString() == Assets.WebServices.Models.InventoryItem.ItemType.Cloth.ToString()
            || item.Type.ToString() == Assets.WebServices.Models.InventoryItem.ItemType.Weapon.ToString()) {
            itemValue.transform.parent.gameObject.SetActive(true);
            itemValue.text = item.Level.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
