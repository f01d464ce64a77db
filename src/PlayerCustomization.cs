/*
 * Drives the character customization screen from the student record in GameController.storage. On
 * Start it sets the skin and face buttons from the stored values, rebuilds the inventory grid and
 * the three equipment slots, and fills in coins, crystals and stats. Skin and Faces change the
 * stored value, update the button and then ask PlayerComponents to refresh the model. The grid is
 * built by cloning the slotItem template into its own parent, so that template has to stay
 * inactive to survive the cleanup pass.
 */
using UnityEngine;
using Assets.WebServices.Models;
using UnityEngine.UI;

public class PlayerCustomization : MonoBehaviour
{    
    /// <summary>
    /// Total number of grid cells; SetInventory pads with empty cells up to this count.
    /// </summary>
    public static int INVENTORY_SIZE = 15;

    public RawImage skinBtnImg;
    public Image faceBtnImg;

    public Sprite[] faceSprites;

    /// <summary>
    /// Template cell cloned into its own parent for each grid cell; its first grandchild is also
    /// the template for the equipment slots.
    /// </summary>
    public GameObject slotItem;

    public GameObject hatDropZone;
    public GameObject clothDropZone;
    public GameObject weaponDropZone;

    public Text healthValue;
    public Text damageValue;
    public Text speedValue;
    public Text levelValue;
    public Slider xpSlider;

    public Text coins;
    public Text crystalls;

    /// <summary>
    /// Set in Awake, so the most recently awakened screen is the one other scripts reach.
    /// </summary>
    public static PlayerCustomization Instance;

    void Awake() { 
        Instance = this;
    }

    void Start()
    {
        SetInitSkin();
        SetInitFace();
        SetInventory();

        UpdateCoinsValue();
        UpdateCrystallsValue();        
        UpdateStats();
    }    

    /// <summary>
    /// Advances the skin through Yellow, Orange, Brown, Black, White and back to Yellow, tinting
    /// the button to match. White and any unrecognised stored value both reach the last branch and
    /// become Yellow.
    /// </summary>
    public void Skin()
    {
        if (GameController.storage.student.SkinColor == Student.Skin.Yellow.ToString())
        {
            GameController.storage.student.SkinColor = Student.Skin.Orange.ToString();
            skinBtnImg.color = new Color(246f/255f, 133f/255f, 38f/255f);
        } 
        else if (GameController.storage.student.SkinColor == Student.Skin.Orange.ToString())
        {
            GameController.storage.student.SkinColor = Student.Skin.Brown.ToString();
            skinBtnImg.color = new Color(155f/255f, 98f/255f, 80f/255f);
        }
        else if (GameController.storage.student.SkinColor == Student.Skin.Brown.ToString())
        {
            GameController.storage.student.SkinColor = Student.Skin.Black.ToString();
            skinBtnImg.color = new Color(0f/255f, 0f/255f, 0f/255f);
        }
        else if (GameController.storage.student.SkinColor == Student.Skin.Black.ToString())
        {
            GameController.storage.student.SkinColor = Student.Skin.White.ToString();
            skinBtnImg.color = new Color(255f/255f, 255f/255f, 255f/255f);            
        }
        else
        {
            GameController.storage.student.SkinColor = Student.Skin.Yellow.ToString();
            skinBtnImg.color = new Color(254f/255f, 199f/255f, 31f/255f);         
        }        

        // Runs after the stored value changes, so the model reads the new colour.
        PlayerComponents.Instance.UpdateSkin();                
    }

    /// <summary>
    /// Cycles Smile, Surprised, Laugh and back to Smile, and any unknown value also becomes Smile.
    /// faceSprites needs at least three entries, in that same order.
    /// </summary>
    public void Faces()
    {                
        if (GameController.storage.student.FaceType == Student.Face.Smile.ToString())
        {
            GameController.storage.student.FaceType = Student.Face.Surprised.ToString();
            faceBtnImg.sprite = faceSprites[1];
        } 
        else if (GameController.storage.student.FaceType == Student.Face.Surprised.ToString())
        {
            GameController.storage.student.FaceType = Student.Face.Laugh.ToString();
            faceBtnImg.sprite = faceSprites[2];
        } else {
            GameController.storage.student.FaceType = Student.Face.Smile.ToString();
            faceBtnImg.sprite = faceSprites[0];
        }

        PlayerComponents.Instance.UpdateFace();
    }
    
    /// <summary>
    /// Shows the stored skin without changing it; the last branch covers White and any unrecognised
    /// value, so both display as white.
    /// </summary>
    public void SetInitSkin()
    {
        if (GameController.storage.student.SkinColor == Student.Skin.Yellow.ToString())
        { 
            skinBtnImg.color = new Color(254f/255f, 199f/255f, 31f/255f);         
        } else if (GameController.storage.student.SkinColor == Student.Skin.Orange.ToString())
        {
            skinBtnImg.color = new Color(246f/255f, 133f/255f, 38f/255f);
        }
        else if (GameController.storage.student.SkinColor == Student.Skin.Brown.ToString())
        {
            skinBtnImg.color = new Color(155f/255f, 98f/255f, 80f/255f);
        }
        else if (GameController.storage.student.SkinColor == Student.Skin.Black.ToString())
        {
            skinBtnImg.color = new Color(0f/255f, 0f/255f, 0f/255f);
        }
        else
        {
            skinBtnImg.color = new Color(255f/255f, 255f/255f, 255f/255f);
        }
    }
    
    /// <summary>
    /// Anything other than Smile or Surprised, Laugh included, shows faceSprites[2].
    /// </summary>
    public void SetInitFace()
    {                
        if (GameController.storage.student.FaceType == Student.Face.Smile.ToString())
        { 
            faceBtnImg.sprite = faceSprites[0];
        } else if (GameController.storage.student.FaceType == Student.Face.Surprised.ToString())
        {
            faceBtnImg.sprite = faceSprites[1];
        } else {
            faceBtnImg.sprite = faceSprites[2];
        }
    }

    /// <summary>
    /// Can be called again after the inventory changes, since it first removes the clones made by
    /// the previous call.
    /// </summary>
    public void SetInventory()
    {        
        // The old equipment clones are removed only when all three zones hold one. Destroy takes
        // effect at the end of the frame, so they still exist while the new ones are added below.
        if (hatDropZone.transform.childCount > 0 && weaponDropZone.transform.childCount > 0 && clothDropZone.transform.childCount > 0)
        {            
            Destroy(hatDropZone.transform.GetChild(0).gameObject);            
            Destroy(weaponDropZone.transform.GetChild(0).gameObject);
            Destroy(clothDropZone.transform.GetChild(0).gameObject);
        }

        // Only active children are removed, which keeps the inactive slotItem template in place.
        foreach (Transform child in slotItem.transform.parent)
        {            
            if (child.gameObject.activeSelf)
            {              
                Destroy(child.gameObject);
            }
        }    
        
        int i = 0;

        // Each item's cell index is its position in Items.
        foreach (InventoryItem item in GameController.storage.student.Inventory.Items)
        {            
            var slotObject = Instantiate(slotItem, slotItem.transform.parent);
            InventorySlot slot = slotObject.transform.GetComponentInChildren<InventorySlot>(true);
            
            slot.item = item;
            slot.index = i;

            Debug.Log("Type of Item: " + slot.item.Type);        
            Debug.Log("Index of Item: " + slot.index);

            slotObject.SetActive(true);
            i++;
        }
        
        // Empty cells fill the grid up to INVENTORY_SIZE: with 4 items this adds 11, and with 15
        // or more items it adds none.
        for (int j = 0; j < INVENTORY_SIZE - GameController.storage.student.Inventory.Items.Count; j++) {

            var slotObject = Instantiate(slotItem, slotItem.transform.parent);

            slotObject.SetActive(true);            
        }

        var slotEquip = slotItem.transform.GetChild(0).GetChild(0).gameObject;
        var cloneHatObject = Instantiate(slotEquip, hatDropZone.transform);

        InventorySlot hatSlot = cloneHatObject.transform.GetComponentInChildren<InventorySlot>();
        hatSlot.item = GameController.storage.student.Inventory.Hat;
        // Equipped items are shown but cannot be dragged out of their zones.
        cloneHatObject.transform.GetComponentInChildren<InventoryDraggable>().enabled = false;            
        cloneHatObject.SetActive(true);

        var cloneClothObject = Instantiate(slotEquip, clothDropZone.transform);

        InventorySlot clothSlot = cloneClothObject.transform.GetComponentInChildren<InventorySlot>();
        clothSlot.item = GameController.storage.student.Inventory.Cloth;
        cloneClothObject.transform.GetComponentInChildren<InventoryDraggable>().enabled = false;            
        cloneClothObject.SetActive(true);

        var cloneWeaponObject = Instantiate(slotEquip, weaponDropZone.transform);

        InventorySlot WeaponSlot = cloneWeaponObject.transform.GetComponentInChildren<InventorySlot>();
        WeaponSlot.item = GameController.storage.student.Inventory.Weapon;
        cloneWeaponObject.transform.GetComponentInChildren<InventoryDraggable>().enabled = false;            
        cloneWeaponObject.SetActive(true);
    }

    public void UpdateCoinsValue() {
        coins.text = GameController.storage.student.Coins.ToString();
    }

    public void UpdateCrystallsValue() {
        crystalls.text = GameController.storage.student.Crystalls.ToString();
    }

    /// <summary>
    /// Each stat shows the student level followed by an equipment level in green rich text: the hat
    /// for health, the weapon for damage and the cloth for speed. For example, at level 3 with a
    /// level 2 hat, health reads 3 + 2 with the + 2 in green.
    /// </summary>
    public void UpdateStats() {
        healthValue.text = GameController.storage.student.Level.ToString() + "<color=#00FF0CFF> + " + GameController.storage.student.Inventory.Hat.Level.ToString() +"</color>";
        damageValue.text = GameController.storage.student.Level.ToString() + "<color=#00FF0CFF> + " + GameController.storage.student.Inventory.Weapon.Level.ToString() +"</color>";
        speedValue.text = GameController.storage.student.Level.ToString() + "<color=#00FF0CFF> + " + GameController.storage.student.Inventory.Cloth.Level.ToString() +"</color>";
        levelValue.text = GameController.storage.student.Level.ToString();
        // The slider gets current experience divided by the experience limit.
        xpSlider.value = GameController.storage.student.Experience/GameController.storage.student.ExperienceLimit;
    }    

    public void Buy() {
        GameController.Instance.InstantiatePopUp("Shop");    
    }

    public void Reset() {
        GameController.Instance.ResetData();    
    }
}
