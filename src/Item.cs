/*
 * Plain data for a shop item: id, display texts, effect kind and price, with GetCopy returning a
 * field-by-field copy.
 */
using UnityEngine;

public class Item{

    public enum Func:int
    {
        _REJUV,
        _EXPLO,
        _BULDZ,
        _CLCOI,
        _STRONG,
        _AVDWL,
        _AVDTP,
    }

    public int id;
    public string name;
    public string shortname;
    public string intro;
    public string intro_add;

    public Func func;
    public int price;

    public Item GetCopy()
    {
        return (Item)this.MemberwiseClone();
    }

}
