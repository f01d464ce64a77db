// Stand-in for the Unity project's PlayerCustomization scene and Shop prefab: the avatar, the
// inventory grid with its equip and sell zones, and the shop lists, built in code.
using Assets.WebServices.Models;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Builds the player customization screen and the shop pop-up as object trees, setting each
/// component's references directly. PlayerCustomization creates a tagged camera and an avatar whose
/// hats, cloths and weapons each have 15 hidden level variants. It then adds a canvas with stat
/// labels and buttons, three typed equip drop zones, and an inactive inventory slot template whose
/// draggable item is handed the same three zones. ShopPopUp builds a canvas with three inactive
/// item templates, a Buy button and an error label. The private helpers Slot, Levels and Children
/// build the nested icon hierarchies that both screens share.
/// </summary>
public static class CustomizationScenes
{
    public static void PlayerCustomization()
    {
        // Camera.main looks cameras up by the "MainCamera" tag, so the tag is set as soon as the
        // object exists.
        Obj("Main Camera", null, typeof(Camera)).tag = "MainCamera";

        GameObject player = Obj("Player");
        PlayerComponents avatar = player.AddComponent<PlayerComponents>();
        avatar.smRenderer = Obj("Body", player.transform).AddComponent<SkinnedMeshRenderer>();
        // The params overload gives each of the three faces a MeshRenderer and hides it, leaving
        // only the Faces parent active.
        avatar.faces = Children(player.transform, "Faces", "Smile", "Surprised", "Laugh");
        avatar.hats = Levels(player.transform, "Hats", typeof(MeshRenderer));
        avatar.cloths = Levels(player.transform, "Cloths", typeof(MeshRenderer));
        avatar.weapons = Levels(player.transform, "Weapons", typeof(MeshRenderer));

        GameObject canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas));
        Transform c = canvas.transform;
        PlayerCustomization pc = canvas.AddComponent<PlayerCustomization>();
        // The skin button shows its colour through a RawImage on a child named Color, while the
        // face button below reuses the Image that Btn puts on the button itself.
        pc.skinBtnImg = Obj("Color", Btn(c, "Skin", pc.Skin).transform).AddComponent<RawImage>();
        pc.faceBtnImg = Btn(c, "Face", pc.Faces).GetComponent<Image>();
        // There are three empty sprites, the same count as the three face children made above.
        pc.faceSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        pc.healthValue = Label(c, "Health");
        pc.damageValue = Label(c, "Damage");
        pc.speedValue = Label(c, "Speed");
        pc.levelValue = Label(c, "Level");
        pc.xpSlider = Obj("XP", c).AddComponent<Slider>();
        pc.coins = Label(c, "Coins");
        pc.crystalls = Label(c, "Crystalls");

        // Each zone gets its item type together with the shared avatar and canvas. The same three
        // components are stored on the customization script as GameObjects and on the draggable
        // item as InventoryDropZone references.
        InventoryDropZone hat = Zone(c, "HatZone", InventoryItem.ItemType.Hat, player, canvas);
        InventoryDropZone cloth = Zone(c, "ClothZone", InventoryItem.ItemType.Cloth, player, canvas);
        InventoryDropZone weapon = Zone(c, "WeaponZone", InventoryItem.ItemType.Weapon, player, canvas);
        pc.hatDropZone = hat.gameObject;
        pc.clothDropZone = cloth.gameObject;
        pc.weaponDropZone = weapon.gameObject;

        // The template slot: its first grandchild is the draggable item cloned into the equip zones.
        pc.slotItem = Obj("Slot", Obj("Inventory", c, typeof(RectTransform)).transform, typeof(RectTransform));
        // The slot is hidden straight after creation, so the template never shows, and the Frame
        // and Item built under it inherit that hidden state.
        pc.slotItem.SetActive(false);
        // Item sits under Frame under Slot, which makes it the slot's first grandchild, and it
        // carries the Image that the draggable uses as its click target.
        GameObject item = Obj("Item", Obj("Frame", pc.slotItem.transform, typeof(RectTransform)).transform, typeof(RectTransform), typeof(Image));
        Slot(item);
        InventoryDraggable drag = item.AddComponent<InventoryDraggable>();
        drag.canvas = canvas.GetComponent<RectTransform>();
        drag.click = item.GetComponent<Image>();
        drag.hatDropZone = hat;
        drag.clothDropZone = cloth;
        drag.weaponDropZone = weapon;

        // The Image gives the sell area a UI graphic, so it can take pointer events when an item
        // is dropped on it.
        Obj("Sell", c, typeof(Image)).AddComponent<SellItem>();
        // These listeners are bound to the customization component's methods while the scene is
        // being built.
        Btn(c, "Buy", pc.Buy);
        Btn(c, "Reset", pc.Reset);
    }

    public static GameObject ShopPopUp()
    {
        GameObject root = Obj("Shop", null, typeof(RectTransform), typeof(Canvas));
        Shop shop = root.AddComponent<Shop>();
        shop.hatItem = ShopItem(root.transform, "Hats", "Hat");
        shop.clothItem = ShopItem(root.transform, "Cloths", "Cloth");
        shop.weaponItem = ShopItem(root.transform, "Weapons", "Weapon");
        Btn(root.transform, "Buy", shop.Buy);
        shop.error = Label(root.transform, "Error");
        return root;
    }

    // An inactive item template in its list: child 0 holds the slot, and the price text sits two
    // levels below the item (Price/Crystal/Value), as ShopItem looks for the item's Outline.
    static GameObject ShopItem(Transform parent, string list, string name)
    {
        // Each call makes a new list parent (Hats, Cloths or Weapons), so each item template sits
        // alone in its own list.
        GameObject item = Obj(name, Obj(list, parent, typeof(RectTransform)).transform, typeof(Image), typeof(Outline));
        item.SetActive(false);
        Slot(Obj("Slot", item.transform, typeof(RectTransform)));
        GameObject crystal = Obj("Crystal", Obj("Price", item.transform, typeof(RectTransform)).transform, typeof(Image));
        // The price label is found through the chain Price, then Crystal, then Value, and the
        // item's ShopItem component points to it.
        item.AddComponent<ShopItem>().priceText = Label(crystal.transform, "Value");
        return item;
    }

    // An InventorySlot with an icon a level for each type, the type ribbons and the level text.
    static void Slot(GameObject go)
    {
        InventorySlot slot = go.AddComponent<InventorySlot>();
        slot.hats = Levels(go.transform, "Hats", typeof(Image));
        slot.cloths = Levels(go.transform, "Cloths", typeof(Image));
        slot.weapons = Levels(go.transform, "Weapons", typeof(Image));
        slot.ribbons = Obj("Ribbons", go.transform);
        // Each ribbon is a hidden label whose name and text are both the type word, for example
        // "Hat".
        foreach (string type in new[] { "Hat", "Cloth", "Weapon" })
            Label(slot.ribbons.transform, type, type).gameObject.SetActive(false);
        GameObject level = Obj("Level", go.transform, typeof(Image));
        // The level badge starts hidden. Its Value label still exists, so the slot can fill it in
        // before showing the badge.
        level.SetActive(false);
        slot.itemValue = Label(level.transform, "Value");
    }

    static InventoryDropZone Zone(Transform parent, string name, InventoryItem.ItemType type, GameObject player, GameObject canvas)
    {
        GameObject go = Obj(name, parent, typeof(Image), typeof(Outline));
        InventoryDropZone zone = go.AddComponent<InventoryDropZone>();
        zone.type = type;
        zone.player = player;
        zone.canvas = canvas;
        return zone;
    }

    // A child for each item level 1 to 15, all hidden.
    static GameObject Levels(Transform parent, string name, System.Type shows)
    {
        // The children are named from their 1-based index: i = 0 gives "1", and i = 14 gives "15".
        string[] levels = new string[15];
        for (int i = 0; i < 15; i++)
            levels[i] = (i + 1).ToString();
        return Children(parent, name, levels, shows);
    }

    /// <summary>
    /// This overload falls back to MeshRenderer, which suits the 3D avatar parts such as the faces.
    /// </summary>
    static GameObject Children(Transform parent, string name, params string[] children) => Children(parent, name, children, typeof(MeshRenderer));

    static GameObject Children(Transform parent, string name, string[] children, System.Type shows)
    {
        GameObject go = Obj(name, parent);
        foreach (string child in children)
            Obj(child, go.transform, shows).SetActive(false);
        return go;
    }
}
