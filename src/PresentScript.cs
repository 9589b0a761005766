using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The present panel's parts, filled by GameControl.OnPresClick.
/// </summary>
public class PresentScript : MonoBehaviour
{
    public Button doubleBtn;
    public GameObject skipBtn;
    public Image presItem;
    public Text presNum;
}
