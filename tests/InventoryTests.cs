/*
 * Checks the inventory and the shop through the scene: the printed slots and chosen item,
 * equipping and its saved pref, dragging between slots, stacking rules and buying. Slots prints
 * each slot as item id x count in order, with 0x0 for an empty slot, so a whole inventory compares
 * as one string.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    static Inventroy Inv => Play.Gc.inventroy;
    static string Slots() => string.Join(" ", Inv.slots.Select(s => s.itemID + "x" + s.num));

    [Fact]
    public void InventoryShowsSlotsAndTheChosenItem()
    {
        Play.Start();
        // Item 2 goes to slot 0 and item 4 to slot 1, the slot clicked below.
        Inv.AddItem(2, 3);
        Inv.AddItem(4, 1);
        Play.Gc.GetCoins(40);
        string s = Play.Run("GameControl OnMenuInventroyClick invimg\nslot1 OnClick\nshow");
        Assert.Contains("cointxt: 40\n", s);
        Assert.Contains("slot0img [itemimgs2]\n          slot0num: 3\n          slot0name: 手雷\n", s);
        Assert.Contains("cell1chosen", s);
        Assert.Contains("chosen_name: 磁铁\n      chosen_des: 10秒内自动吸取附近4格内的金币\n      chosen_des_a: 越多越好", s);
        // An empty slot prints blank texts and an off equip toggle, and clicking it closes the
        // chosen panel.
        Assert.Contains("slot2img\n          slot2num: \n          slot2name: \n          slot2equip [ ] (off)", s);
        Assert.DoesNotContain("ui_chosen", Play.Run("slot2 OnClick\nshow"));
    }

    [Fact]
    public void EquipIsSavedChosenOnOpenAndClearedWhenOffOrUsedUp()
    {
        Play.Start();
        // All rows are empty, so the run meets nothing while the item is used.
        Play.Track("0000.0");
        Inv.AddItem(1, 2);
        Inv.AddItem(2, 1);
        // Slot 1 holds item 2, and ticking its toggle saves eqpitem 2.
        string s = Play.Run("GameControl OnMenuInventroyClick invimg\nslot1equip isOn true\nshow");
        Assert.Contains("slot1equip [x]\n            slot1equiptxt: 已装备", s);
        Assert.Equal(2, PlayerPrefs.GetInt("eqpitem"));
        s = Play.Run("inventroy OnBackClick\nGameControl OnMenuInventroyClick invimg\nshow");
        Assert.Contains("chosen_name: 手雷", s);
        // Unticking clears the pref to -1.
        Play.Run("slot1equip isOn false");
        Assert.Equal(-1, PlayerPrefs.GetInt("eqpitem"));
        // Using the single equipped item 2 empties slot 1 and clears both the equip mark and its
        // pref.
        Play.Run("slot1equip isOn true\ninventroy OnBackClick\nGameControl OnBeginClick\nwait 5\nplayer OnItemClick");
        Assert.Equal("1x2 0x0 0x0 0x0 0x0 0x0", Slots());
        Assert.Equal(-1, PlayerPrefs.GetInt("eqpitem"));
        Assert.False(Inv.slots[1].bEquipped);
    }

    [Fact]
    public void DragMovesSwapsAndMergesAndBackSavesIt()
    {
        string dir = Play.Start();
        Inv.AddItem(2, 60);
        Inv.AddItem(3, 5);
        // 2x60 goes to slot 0 and 3x5 to slot 1; then 39 of the 89 fill slot 0 to 99, and the
        // other 50 go to slot 2.
        Inv.AddItem(2, 89);
        // Slot 1 moves to empty slot 4; slot 4 then swaps with slot 0 because the items differ;
        // last, 2x99 dropped on slot 2's 2x50 fills slot 2 to 99, and slot 4 keeps 50. The equip
        // mark follows item 3 to slot 0.
        string s = Play.Run("GameControl OnMenuInventroyClick invimg\nslot1equip isOn true\nslot1 OnPick\nslot4 OnDrop\nslot4 OnPick\nslot0 OnDrop\nslot4 OnPick\nslot2 OnDrop\nshow\ninventroy OnBackClick");
        Assert.Equal("3x5 0x0 2x99 0x0 2x50 0x0", Slots());
        Assert.Contains("slot0img [itemimgs3]\n          slot0num: 5\n          slot0name: 挖掘机\n          slot0equip [x]\n            slot0equiptxt: 已装备", s);
        Assert.Contains("slot4img [itemimgs2]\n          slot4num: 50\n          slot4name: 手雷\n          slot4equip [ ]", s);
        Assert.Equal(3, PlayerPrefs.GetInt("eqpitem"));
        Play.Start(dir);
        Assert.Equal("3x5 0x0 2x99 0x0 2x50 0x0", Slots());
    }

    [Fact]
    public void AddFillsStacksThenEmptySlotsAndDeleteCarriesOn()
    {
        Play.Start();
        // 95 + 10 fills slot 0 to 99 and puts the other 6 in the first empty slot, slot 2, after
        // item 3.
        Inv.AddItem(2, 95);
        Inv.AddItem(3, 3);
        Inv.AddItem(2, 10);
        Assert.Equal("2x99 3x3 2x6 0x0 0x0 0x0", Slots());
        // Deleting 100 takes 99 from slot 0 and 1 from slot 2, leaving 2x5.
        Inv.DeleteItem(2, 100);
        for (int i = 0; i < 4; i++)
            Inv.AddItem(6, 99);
        // 96 of the 100 fill slot 1 from 3 to 99; the 4 left find no empty slot and are dropped.
        Inv.AddItem(3, 100);
        Assert.Equal("6x99 3x99 2x5 6x99 6x99 6x99", Slots());
        Assert.Contains("slot2num: 5\n", Play.Run("GameControl OnMenuInventroyClick invimg\nshow"));
    }

    [Fact]
    public void ShopListsItemsAndBuysOnlyWithEnoughCoins()
    {
        string dir = Play.Start();
        Play.Gc.GetCoins(30);
        // Each shop slot i lists item i+1 with its price and short name.
        string s = Play.Run("GameControl OnMenuShopClick shopimg\nshow");
        for (int i = 0; i < 6; i++)
            Assert.Contains($"shopslot{i}img [itemimgs{i + 1}]\n      shopslot{i}num: {ItemFactory.GetItem(i + 1).price}\n      shopslot{i}name: {ItemFactory.GetItem(i + 1).shortname}\n", s);
        // The first buy of item 2 takes 25 of the 30 coins; the second cannot be paid from the 5
        // left, so only one is bought.
        s = Play.Run("shopslot1 OnClick\nshop OnBuyClick\nshop OnBuyClick\nshow");
        Assert.Contains("shopcoin: 5\n    shop_img [itemimgs2]\n    shop_name: 手雷", s);
        Assert.Equal("2x1 0x0 0x0 0x0 0x0 0x0", Slots());
        // Coins and the bought item survive a restart.
        Play.Start(dir);
        Assert.Equal(5, Play.Gc.coinNum);
        Assert.Equal("2x1 0x0 0x0 0x0 0x0 0x0", Slots());
    }
}
