using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prize wheel of eight sectors, each an Image with a DisplayNumber child; prize id 0 means coins.
/// </summary>
public class Turntable : MonoBehaviour
{
    public int drawTimesToday;
    public GameObject panel;
    public GameObject but;
    public Transform wheel;
    public GetItem getItem;
    int[] ids = new int[8];
    int[] nums = new int[8];

    public void RandData()
    {
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = Random.Range(0, 7);
            nums[i] = ids[i] == 0 ? Random.Range(1, 6) * 20 : Random.Range(1, 4);
        }
    }

    public void BuildGOByData()
    {
        for (int i = 0; i < ids.Length; i++)
        {
            wheel.GetChild(i).GetComponent<Image>().sprite = GameControl.instance.inventroy.itemimgs[ids[i]];
            wheel.GetChild(i).GetChild(0).GetComponent<DisplayNumber>().SetNumberDisplay(nums[i]);
        }
    }

    /// <summary>
    /// Stops the wheel on a random sector; its icon flies to the menu button and then the prize is
    /// given.
    /// </summary>
    public void OnDrawClick()
    {
        GameControl gc = GameControl.instance;
        int r = Random.Range(0, ids.Length);
        int id = ids[r];
        int num = nums[r];
        wheel.localEulerAngles = new Vector3(0, 0, r * 45);
        drawTimesToday++;
        PlayerPrefs.SetInt("dttoday", drawTimesToday);
        if (drawTimesToday == 5)
        {
            gc.menuDrawImg.color = new Color(0.3019608f, 0.3019608f, 0.3019608f);
        }
        gc.StartCoroutine(gc.StartDrawCountdown());
        getItem.Init(gc.inventroy.itemimgs[id], gc.menuDrawImg.transform, () =>
        {
            if (id == 0)
                gc.GetCoins(num);
            else
                gc.inventroy.AddItem(id, num);
        });
        getItem.gameObject.SetActive(true);
    }

    public void OnCloseClick()
    {
        panel.SetActive(false);
    }
}
