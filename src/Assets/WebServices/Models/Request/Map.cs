/*
 * Map width, height and seed sent with a theory answer, all as text, and Item, a timestamped item
 * event with a position and a type.
 */
using System;

namespace Assets.WebServices.Models.Request
{
    [Serializable]
    public class Map
    {
        public string Width;
        public string Height;
        public string Seed;
    }

    [Serializable]
    public class Item
    {
        public string Time;
        public string Position;
        public string Type;
    }
}
