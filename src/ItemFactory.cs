/*
 * Holds a static catalogue of item definitions. CreateItems appends six fixed items with ids 1 to
 * 6, and GetItem hands out copies, so callers can change fields without touching the catalogue.
 * The English texts set here can later be overwritten in place by localization, which writes
 * straight into the shared list.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class ItemFactory{

    /// <summary>
    /// Searched linearly by id, and the entries are shared, so edits to them show up in every later
    /// GetItem copy.
    /// </summary>
    public static List<Item> items = new List<Item>();
    
    /// <summary>
    /// Returns null for an unknown id, including 0, which the inventory uses for an empty slot.
    /// </summary>
    public static Item GetItem(int id)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].id == id)
            {
                return items[i].GetCopy();
            }
        }
        return null;
    }

    public static void SaveItemDataToResource()
    {
    }

    public static void ReadItemDataFromResource()
    {
    }

    /// <summary>
    /// These ids form the localization keys, such as "item1name", and the index into the inventory
    /// sprite array. Each call appends all six entries again, and GetItem returns the first match
    /// for an id.
    /// </summary>
    public static void CreateItems()
    {
        Item itm1 = new Item()
        {
            id = 1,
            name = "One Life",
            shortname = "Revival",
            intro = "Get an extra life after death",
            intro_add = "What else is more important than life?",
            func = Item.Func._REJUV,
            price = 200
        };
        items.Add(itm1);

        Item itm2 = new Item()
        {
            id = 2,
            name = "Grenade",
            shortname = "Grenade",
            intro = "Blasting a barrier in front",
            intro_add = "Legend has it that someone has killed a team of  people with a grenade in PUBG.",
            func = Item.Func._EXPLO,
            price = 25
        };
        items.Add(itm2);

        Item itm3 = new Item()
        {
            id = 3,
            name = "Excavator",
            shortname = "Excavator",
            intro = "Destroy  all obstacles visible on the current line.",
            intro_add = "In fact, he is a decepticoncon.",
            func = Item.Func._BULDZ,
            price = 100
        };
        items.Add(itm3);

        Item itm4 = new Item()
        {
            id = 4,
            name = "Magnet",
            shortname = "Magnet",
            intro = "Automatically draws gold coins from 4 nearby cells for 10 seconds",
            intro_add = "More and more ，i need more",
            func = Item.Func._CLCOI,
            price = 100,
        };
        items.Add(itm4);

        Item itm5 = new Item()
        {
            id = 5,
            name = "Pan",
            shortname = "Pan",
            intro = "Prevents the damage caused by the  obstacle of rotation for 10 seconds",
            intro_add = "Don't you know that the pan is equal to the level 4 bulletproof vest?",
            func = Item.Func._STRONG,
            price = 100,
        };
        items.Add(itm5);

        Item itm6 = new Item()
        {
            id = 6,
            name = "Ghost",
            shortname = "Ghost",
            intro = "Become a ghost, you can directly pass the obstacle for 5 seconds",
            intro_add = "The wall can't stop me.",
            func = Item.Func._AVDWL,
            price = 100,
        };
        items.Add(itm6);
    }
}
