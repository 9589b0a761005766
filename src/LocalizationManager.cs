/*
 * Loads the "Localization" text resource into a static table from keys to their translations and
 * serves lookups for the language held in the static lan field. The table is built only in Awake,
 * so lookups depend on Awake having run. DoLocalization then rewrites item texts, model names and
 * descriptions, and pictures for the current language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : MonoBehaviour {

    public enum Language
    {
        cn,
        en
    }
    /// <summary>
    /// Used as an index into each entry's translation list and into per-language font and size
    /// arrays, so the enum order must match the column order of the resource.
    /// </summary>
    public static  Language lan;

    private static LocalizationManager _instance;
    public static LocalizationManager GetInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalizationManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Each key maps to two texts, taken from the second and third '='-separated columns. Further
    /// pieces are dropped, so a text containing '=' is cut off at that sign.
    /// </summary>
    private static Dictionary<string, List<String>> dic;

    /// <summary>
    /// Blank lines are skipped. Any other line with fewer than two '=' signs throws, and a
    /// repeated key makes Add throw, so the table must be well formed.
    /// </summary>
    void Awake()
    {
        dic = new Dictionary<string, List<string>>();
        // Splitting on '\n' alone leaves any '\r' at the end of the last column.
        string[] lines = Resources.Load<TextAsset>("Localization").text.Split('\n');

        foreach (string str in lines)
        {
            if (!string.IsNullOrWhiteSpace(str))
            {
                string[] columns = str.Split('=');
                List<String> list = new List<string>
                {
                    columns[1],
                    columns[2]
                };

                dic.Add(columns[0], list);
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown key, not the key itself.
    /// </summary>
    public string GetValue(string key)
    {
        if (!dic.ContainsKey(key))
        {
            return null;
        }
        List<String> list;
        dic.TryGetValue(key, out list);
        return list[(int)lan];
    }

    /// <summary>
    /// Builds keys from each item's id; for id 3 it reads "item3name", "item3shortn", "item3intro"
    /// and "item3introadd", overwriting the shared catalogue entries in place.
    /// </summary>
    public void TransTextItems() 
    {
        for (int i = 0; i < ItemFactory.items.Count; i++)
        {
            ItemFactory.items[i].name = GetValue("item" + ItemFactory.items[i].id.ToString() + "name");
            ItemFactory.items[i].shortname = GetValue("item" + ItemFactory.items[i].id.ToString() + "shortn");
            ItemFactory.items[i].intro = GetValue("item" + ItemFactory.items[i].id.ToString() + "intro");
            ItemFactory.items[i].intro_add = GetValue("item" + ItemFactory.items[i].id.ToString() + "introadd");
        }
    }

    /// <summary>
    /// Walks a fixed grid of 5 sets by 6 models. The name key is "mod" plus both digits, so set 2,
    /// index 4 reads "mod24name". The description joins the model's ConCtrl number with localized
    /// fragments chosen by its unlock condition.
    /// </summary>
    public void TransTextMods()
    {
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                JsonWorker.GetModelBySetId(i, j).Name = GetValue("mod" + i.ToString() + j.ToString() + "name");

                switch (JsonWorker.GetModelBySetId(i, j).Condition)
                {
                    case JsonWorker.UlCondition._Coin:
                        JsonWorker.GetModelBySetId(i, j).Description = JsonWorker.GetModelBySetId(i, j).ConCtrl.ToString() + GetValue("moddes0");
                        break;
                    case JsonWorker.UlCondition._Level:
                        JsonWorker.GetModelBySetId(i, j).Description = GetValue("moddes1") + JsonWorker.GetModelBySetId(i, j).ConCtrl.ToString();
                        // A level requirement of 0 uses the default description instead.
                        if (JsonWorker.GetModelBySetId(i, j).ConCtrl == 0)
                        {
                            JsonWorker.GetModelBySetId(i, j).Description = GetValue("moddesdefault");
                        }
                        break;
                    case JsonWorker.UlCondition._Sign:
                        JsonWorker.GetModelBySetId(i, j).Description = GetValue("moddes30") + JsonWorker.GetModelBySetId(i, j).ConCtrl.ToString() + GetValue("moddes31");
                        break;
                    case JsonWorker.UlCondition._Video:
                        JsonWorker.GetModelBySetId(i, j).Description = GetValue("moddes20") + JsonWorker.GetModelBySetId(i, j).ConCtrl.ToString() + GetValue("moddes21");
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public void TransPics()
    {
        GameControl.instance.TransPics();
    }

    /// <summary>
    /// Items are updated first, then models, then pictures, each rewritten in place for the current
    /// lan.
    /// </summary>
    public void DoLocalization()
    {
        TransTextItems();
        TransTextMods();
        TransPics();
    }
}
