/*
 * Character equipment record: three equipped slots plus a list of owned items. The constructor
 * fills these with the same starter set every time an Inventory is built, including each new
 * Student.
 */
using System;
using System.Collections.Generic;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class Inventory
    {
        public List<InventoryItem> Items;

        public InventoryItem Hat;
        public InventoryItem Cloth;
        public InventoryItem Weapon;

        /// <summary>
        /// Prepare the standard items in the inventory when a new character is created
        /// </summary>
        public Inventory()
        {
            // Arguments are damage, health, speed, type and level. The starter hat gives speed 1,
            // the cloth health 1 and the weapon damage 1, each at level 1. With no crystals given,
            // each is priced at 100.
            this.Hat = new InventoryItem(0, 0, 1, InventoryItem.ItemType.Hat, 1);
            this.Cloth = new InventoryItem(0, 1, 0, InventoryItem.ItemType.Cloth, 1);
            this.Weapon = new InventoryItem(1, 0, 0, InventoryItem.ItemType.Weapon, 1);
            // With no crystals given, each item's price is its level times 100: the two clothes
            // are 200 and 400, and the weapon and hat are 300 each.
            this.Items = new List<InventoryItem>
            {
                new InventoryItem(0, 1, 0, InventoryItem.ItemType.Cloth, 2),
                new InventoryItem(0, 1, 0, InventoryItem.ItemType.Cloth, 4),
                new InventoryItem(1, 0, 0, InventoryItem.ItemType.Weapon, 3),
                new InventoryItem(0, 0, 1, InventoryItem.ItemType.Hat, 3)
            };
        }

        public void PrepareCloths()
        {

        }
    }
}
