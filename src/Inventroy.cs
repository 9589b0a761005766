/*
 * Manages a six-slot inventory whose stacks cap at 99, where item id 0 marks an empty slot. It
 * loads and saves slot contents through JsonWorker.invData, and it adds and removes items across
 * several stacks. It also moves stacks between slots with pick and drop, and redraws each slot
 * along with the detail panel of the chosen item. PickItem must come before DropItem, because the
 * drop reads the copy and index that the pick stored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Inventroy : MonoBehaviour {

    public GameObject panel;
   
    public List<Slot> slots;
    public Sprite[] itemimgs;
    public Text cointxt; 

    public GameObject ui_chosen;
    public Image chosen_img;
    public Text chosen_name;
    public Text chosen_des;
    public Text chosen_des_a;

    private const int maxStack = 99;
    private const int maxSlots = 6;

    /// <summary>
    /// Set by PickItem and cleared to null and -1 by DropItem.
    /// </summary>
    Slot pickedup;
    int pickedIndex;

    public void InitFromJson()
    {
        // Defaults to -1 when nothing is saved, so no slot toggle is switched on unless an id
        // matches.
        int eqp = PlayerPrefs.GetInt("eqpitem", -1);
        for (int i = 0; i < maxSlots; i++)
        {
            slots[i].itemID = JsonWorker.invData[i].itemID;
            slots[i].num = JsonWorker.invData[i].num;
            if (slots[i].itemID == eqp)
                slots[i].equipTxt.transform.parent.GetComponent<Toggle>().isOn = true;
        }
    }

    public void ChooseTest()
    {
        // When a saved equipped id above 0 exists, the chosen flag follows that id alone, and if
        // no slot holds it, none is chosen. Otherwise the current choice is kept, and slot 0 is
        // chosen only when no slot is.
        int eqp = PlayerPrefs.GetInt("eqpitem", -1);
        if (eqp > 0)
        {
            for (int i = 0; i < maxSlots; i++) 
            {
                slots[i].bChosen = false;
                if (slots[i].itemID == eqp)
                    slots[i].bChosen = true;
            }
        }
        else
        {
            int index;
            for (index = 0; index < maxSlots; index++)
            {
                if (slots[index].bChosen)
                    break;
            }

            if (index == maxSlots)
                slots[0].bChosen = true;
        }

    }

    public void SaveDataToJW()
    {
        for (int i = 0; i < maxSlots; i++) 
        {
            JsonWorker.invData[i].itemID = slots[i].itemID;
            JsonWorker.invData[i].num = slots[i].num;
        }
    }

    public List<Slot> FindItemSlots(int id)
    {
        List<Slot> list = new List<Slot>();
        for (int i = 0; i < maxSlots; i++)
        {
            if (slots[i].itemID == id)
                list.Add(slots[i]);
        }
        return list;
    }

    public Slot FindFirstItem(int id)
    {
        for (int i = 0; i < maxSlots; i++) 
        {
            if (slots[i].itemID == id)
                return slots[i];
        }
        return null;
    }

    /// <summary>
    /// Skips full stacks, so AddItem tops up partial stacks before it opens a new slot.
    /// </summary>
    public Slot FindFirstItemWithSpace(int id)
    {
        for (int i = 0; i < maxSlots; i++)
        {
            if (slots[i].itemID == id && slots[i].num != maxStack)
                return slots[i];
        }
        return null;
    }

    /// <summary>
    /// Returns null when all six slots hold items.
    /// </summary>
    public Slot FindEmptySlot()
    {
        for (int i = 0; i < maxSlots; i++)
        {
            if (slots[i].itemID == 0)
                return slots[i];
        }
        return null;
    }

    /// <summary>
    /// Each call places what fits into one slot and recurses with the remainder until it is zero or
    /// less. For example, adding 150 when a stack holds 80 puts 19 there (131 left), then 99 into
    /// an empty slot (32 left), then 32 into the next empty slot. When no partial stack or empty
    /// slot remains, the rest is not stored.
    /// </summary>
    public void AddItem(int id, int num = 1)
    {
        if (num <= 0)
            return;
        Slot slot = FindFirstItemWithSpace(id);
        if (slot == null)
        {
            Slot empslot = FindEmptySlot();
            if (empslot != null)
            {
                empslot.itemID = id;
                empslot.num = System.Math.Min(num, maxStack);
                AddItem(id, num - maxStack);
            }
        }
        else
        {
            var left = num - (maxStack - slot.num);
            slot.num += num;
            if (slot.num > maxStack)
                slot.num = maxStack;
            AddItem(id, left);
        }
    }

    /// <summary>
    /// Takes from the first stack of the id and carries any shortfall to the next one. For example,
    /// deleting 30 when the first slot holds 20 and a later slot holds 50 empties the first (10
    /// left) and leaves 40. If the id runs out, the remainder is ignored.
    /// </summary>
    public void DeleteItem(int id, int num = 1)
    {
        if (num == 0)
            return;
        Slot slot = FindFirstItem(id);
        if (slot != null)
        {
            slot.num -= num;
            if (slot.num <= 0)
            {
                int left = - slot.num;
                slot.num = 0;
                slot.itemID = 0;
                DeleteItem(id, left);
            }
        }
    }

    /// <summary>
    /// When the last unit is used, the slot is cleared, and an equipped slot also has its toggle
    /// switched off.
    /// </summary>
    public void UseItem(int id)
    {
        Slot slot = FindFirstItem(id);
        if (slot != null) 
        {
            slot.num--;
            if (slot.num == 0)
            {
                slot.itemID = 0;
                if (slot.bEquipped)
                    slot.equipTxt.transform.parent.GetComponent<Toggle>().isOn = false;
            }
        }
    }
    
    /// <summary>
    /// The source slot is emptied at once, so DropItem can use it as free space for a swap or an
    /// overflow.
    /// </summary>
    public void PickItem(int index)
    {
        pickedup = slots[index].GetCopy();
        pickedIndex = index;

        slots[index].itemID = 0;
        slots[index].num = 0;
    }

    /// <summary>
    /// Dropping onto an empty slot places the stack whole. Dropping onto a different item swaps the
    /// two, sending the target's contents to the picked slot. Dropping onto the same item merges
    /// them and returns anything over 99. For example, 60 dropped onto 70 leaves 99 and puts 31
    /// back. Emptiness is judged by num alone.
    /// </summary>
    public void DropItem(int index)
    {
        if (slots[index].num == 0)
        {
            slots[index].itemID = pickedup.itemID;
            slots[index].num = pickedup.num;
        }
        else
        {
            if (slots[index].itemID != pickedup.itemID)
            {
                slots[pickedIndex].itemID = slots[index].itemID;
                slots[pickedIndex].num = slots[index].num;
                slots[index].itemID = pickedup.itemID;
                slots[index].num = pickedup.num;
            }
            else
            {
                slots[index].num += pickedup.num;
                if (slots[index].num > maxStack)
                {
                    int left = slots[index].num - maxStack;
                    slots[index].num = maxStack;
                    slots[pickedIndex].itemID = pickedup.itemID;
                    slots[pickedIndex].num = left;
                }
            }
        }

        pickedup = null;
        pickedIndex = -1;
    }

    /// <summary>
    /// Rebuilds each slot's visuals from itemID, num and the equip and chosen flags; itemimgs is
    /// indexed directly by item id, so it needs an entry for each id in use.
    /// </summary>
    public void ReFreshSlotShow()
    {
        cointxt.text = GameControl.instance.coinNum.ToString();
        int num = 0;
        for (int i = 0; i < maxSlots; i++)
        {
            if (slots[i].itemID > 0)
            {
                slots[i].img.enabled = true;
                slots[i].img.sprite = itemimgs[slots[i].itemID];
                slots[i].numTxt.text = slots[i].num.ToString();
                slots[i].nameTxt.text = ItemFactory.GetItem(slots[i].itemID).shortname;
                slots[i].equipTxt.transform.parent.GetComponent<Toggle>().interactable = true;

                // Equipped slots show the "invbut1" label in a reddish tint, and others show
                // "invbut0" in white, with the font size set per language.
                if (slots[i].bEquipped)
                {
                    slots[i].equipTxt.text = LocalizationManager.GetInstance.GetValue("invbut1");
                    slots[i].equipTxt.color = new Color(1f, 0.4f, 0.4f);
                    if (LocalizationManager.lan == LocalizationManager.Language.cn)
                        slots[i].equipTxt.fontSize = 31;
                    else if (LocalizationManager.lan == LocalizationManager.Language.en)
                        slots[i].equipTxt.fontSize = 27;
                }
                else
                {
                    slots[i].equipTxt.text = LocalizationManager.GetInstance.GetValue("invbut0");
                    slots[i].equipTxt.color = Color.white;
                    if (LocalizationManager.lan == LocalizationManager.Language.cn)
                        slots[i].equipTxt.fontSize = 31;
                    else if (LocalizationManager.lan == LocalizationManager.Language.en)
                        slots[i].equipTxt.fontSize = 27;
                }

                // The first child of the slot's grandparent acts as its selection highlight; if
                // several slots are chosen, the last one's details fill the panel.
                if (slots[i].bChosen)
                {
                    num++;
                    slots[i].transform.parent.parent.GetChild(0).gameObject.SetActive(true);
                    Item itm = ItemFactory.GetItem(slots[i].itemID);
                    chosen_img.sprite = slots[i].img.sprite;
                    chosen_name.text = itm.name;
                    chosen_des.text = itm.intro;
                    chosen_des_a.text = itm.intro_add;
                    ui_chosen.SetActive(true);
                }
                else
                {
                    slots[i].transform.parent.parent.GetChild(0).gameObject.SetActive(false);
                }
            }
            else
            {
                slots[i].img.enabled = false;
                slots[i].img.sprite = null;
                slots[i].numTxt.text = "";
                slots[i].nameTxt.text = "";
                slots[i].equipTxt.text = "";
                slots[i].equipTxt.color = Color.white;
                slots[i].equipTxt.transform.parent.GetComponent<Toggle>().interactable = false;
                slots[i].transform.parent.parent.GetChild(0).gameObject.SetActive(false);
            }
        }
        // Hides the detail panel when no filled slot is chosen.
        if (num == 0)
            ui_chosen.SetActive(false);
    }
    /// <summary>
    /// The slots are copied into invData first, so JsonWorker saves the current contents.
    /// </summary>
    public void OnBackClick()
    {
        SaveDataToJW();
        JsonWorker.SaveInventroy();
        panel.SetActive(false);
    }
}
