using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Six-item shop. Each slot holds an item ID and its price in num; buying spends coins into the
/// inventory.
/// </summary>
public class Shop : MonoBehaviour
{
    public List<Slot> slots;
    public Text shopcoin;
    public Image shop_img;
    public Text shop_name;
    public Text shop_des;

    public void InitializeSlots()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].itemID = i + 1;
            slots[i].num = ItemFactory.GetItem(i + 1).price;
        }
    }

    /// <summary>
    /// Keeps the chosen slot, or chooses slot 0 when none is.
    /// </summary>
    public void ChooseTest()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].bChosen)
                return;
        }
        slots[0].bChosen = true;
    }

    public void ReFreshSlotShow()
    {
        shopcoin.text = GameControl.instance.coinNum.ToString();
        for (int i = 0; i < slots.Count; i++)
        {
            Item itm = ItemFactory.GetItem(slots[i].itemID);
            slots[i].img.sprite = GameControl.instance.inventroy.itemimgs[itm.id];
            slots[i].nameTxt.text = itm.shortname;
            slots[i].numTxt.text = itm.price.ToString();
            if (slots[i].bChosen)
            {
                shop_img.sprite = slots[i].img.sprite;
                shop_name.text = itm.name;
                shop_des.text = itm.intro;
            }
        }
    }

    /// <summary>
    /// Buys one of the chosen item when the coins cover its price and the inventory has room; the
    /// inventory is saved at once, as the coins are.
    /// </summary>
    public void OnBuyClick()
    {
        GameControl gc = GameControl.instance;
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].bChosen && gc.coinNum >= slots[i].num && (gc.inventroy.FindFirstItemWithSpace(slots[i].itemID) != null || gc.inventroy.FindEmptySlot() != null))
            {
                gc.GetCoins(-slots[i].num);
                gc.inventroy.AddItem(slots[i].itemID);
                gc.inventroy.SaveDataToJW();
                JsonWorker.SaveInventroy();
            }
        }
        ReFreshSlotShow();
    }

    public void OnBackClick()
    {
        gameObject.SetActive(false);
    }
}
