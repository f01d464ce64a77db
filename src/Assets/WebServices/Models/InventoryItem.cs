/*
 * Single equipment item with stat bonuses. Its type is stored as the enum member's name, and its
 * price is worked out in the constructor.
 */
using System;

namespace Assets.WebServices.Models
{
    [Serializable]
    public class InventoryItem
    {
        public int Damage;
        public int Health;
        public int Speed;
        public string Type;
        public int Level;
        public int Price;
        public int Crystalls;

        public enum ItemType : int { Hat, Cloth, Weapon }

        public InventoryItem(int damage, int health, int speed, ItemType type, int level, int crystalls = 0)
        {
            Damage = damage;
            Health = health;
            Speed = speed;
            this.Level = level;
            Type = type.ToString();
            Crystalls = crystalls;
            // The price comes from the level only when crystalls is 0, so level 3 gives 300. Any
            // nonzero crystalls value, even a negative one, gives a price of 0.
            if (crystalls == 0)
            {
                Price = level * 100;
            }
            else
            {
                Price = 0;
            }
        }
    }
}
