/*
 * Localizes a Text component each time it is enabled. It looks up its key, turns literal \n
 * sequences into line breaks, and picks the font and optional size by the current language index.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroText : MonoBehaviour {

    public string name;
    public int[] ftsz = new int[2];

    void OnEnable()
    {
        LocalizeText();
    }

    public void LocalizeText()
    {
        if (name != "")
            GetComponent<Text>().text = LocalizationManager.GetInstance.GetValue(name).Replace("\\n", "\n");

        GetComponent<Text>().font = GameControl.instance.fonts[(int)LocalizationManager.lan];
        // A size of 0 keeps the font size set on the component.
        if (ftsz[(int)LocalizationManager.lan] > 0)
            GetComponent<Text>().fontSize = ftsz[(int)LocalizationManager.lan];
    }




}
