using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the inventory or the shop. The UI parts show what itemID and num hold.
/// </summary>
public class Slot : MonoBehaviour
{
    public int itemID;
    public int num;
    public bool bChosen;
    public bool bEquipped;
    public Image img;
    public Text numTxt;
    public Text nameTxt;
    public Text equipTxt;

    public Slot GetCopy()
    {
        return (Slot)MemberwiseClone();
    }

    /// <summary>
    /// Chooses this slot for the detail view of its panel.
    /// </summary>
    public void OnClick()
    {
        List<Slot> list = GameControl.instance.inventroy.slots.Contains(this) ? GameControl.instance.inventroy.slots : GameControl.instance.shop.slots;
        for (int i = 0; i < list.Count; i++)
        {
            list[i].bChosen = list[i] == this;
        }
        GameControl.instance.inventroy.ReFreshSlotShow();
        GameControl.instance.shop.ReFreshSlotShow();
    }

    /// <summary>
    /// The equip toggle: one item is equipped at a time, saved as "eqpitem".
    /// </summary>
    public void OnEquipToggle(bool on)
    {
        bEquipped = on;
        if (on)
        {
            List<Slot> slots = GameControl.instance.inventroy.slots;
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i] != this && slots[i].bEquipped)
                    slots[i].equipTxt.transform.parent.GetComponent<Toggle>().isOn = false;
            }
            PlayerPrefs.SetInt("eqpitem", itemID);
        }
        else
        {
            PlayerPrefs.SetInt("eqpitem", -1);
        }
        GameControl.instance.inventroy.ReFreshSlotShow();
    }

    /// <summary>
    /// Dragging: picked from this slot, dropped on another.
    /// </summary>
    public void OnPick()
    {
        GameControl.instance.inventroy.PickItem(GameControl.instance.inventroy.slots.IndexOf(this));
        GameControl.instance.inventroy.ReFreshSlotShow();
    }

    /// <summary>
    /// The equip toggle then follows the equipped item ("eqpitem") to the slot it now lies in.
    /// </summary>
    public void OnDrop()
    {
        Inventroy inv = GameControl.instance.inventroy;
        inv.DropItem(inv.slots.IndexOf(this));
        int eqp = PlayerPrefs.GetInt("eqpitem", -1);
        Slot on = inv.slots.Find(s => s.bEquipped);
        if (on != null && on.itemID != eqp)
        {
            on.equipTxt.transform.parent.GetComponent<Toggle>().isOn = false;
            inv.FindFirstItem(eqp).equipTxt.transform.parent.GetComponent<Toggle>().isOn = true;
        }
        inv.ReFreshSlotShow();
    }
}
