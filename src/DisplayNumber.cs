/*
 * Shows an integer as up to three digit sprites on the first three children: ones, tens and
 * hundreds, in that order. With bSwitch set, it also hides leading digits and moves the remaining
 * ones to the configured x offsets.
 */
using UnityEngine;
using UnityEngine.UI;


public class DisplayNumber : MonoBehaviour
{
    public bool bSwitch;
    public int x3l;
    public int x3m;
    public int x3r;

    public int x2l;
    public int x2r;
    
    public void SetNumberDisplay(int n)
    {
        // Only the last three digits are shown, so 1234 renders as 234.
        transform.GetChild(0).GetComponent<Image>().sprite = GameControl.instance.numberSp[n % 10];
        transform.GetChild(1).GetComponent<Image>().sprite = GameControl.instance.numberSp[(n / 10) % 10];
        transform.GetChild(2).GetComponent<Image>().sprite = GameControl.instance.numberSp[(n / 100) % 10];
        if(bSwitch)
        {           
            // For n=47, 47/10 is 4, so this branch is skipped; 47/100 is 0, so the two-digit
            // layout applies, with ones at x2r and tens at x2l.
            if((n/10)<1)
            {
                // A single digit moves to x3m; the two-argument Vector3 sets z to 0.
                transform.GetChild(0).localPosition = new Vector3(x3m, transform.GetChild(0).localPosition.y);
                transform.GetChild(1).gameObject.SetActive(false);
                transform.GetChild(2).gameObject.SetActive(false);
            }
            else if((n/100)<1)
            {
                transform.GetChild(0).localPosition = new Vector3(x2r, transform.GetChild(0).localPosition.y);
                transform.GetChild(1).localPosition = new Vector3(x2l, transform.GetChild(1).localPosition.y);
                transform.GetChild(1).gameObject.SetActive(true);
                transform.GetChild(2).gameObject.SetActive(false);
            }
            else{
                transform.GetChild(0).localPosition = new Vector3(x3r, transform.GetChild(0).localPosition.y);
                transform.GetChild(1).localPosition = new Vector3(x3m, transform.GetChild(1).localPosition.y);
                transform.GetChild(2).localPosition = new Vector3(x3l, transform.GetChild(2).localPosition.y);
                transform.GetChild(1).gameObject.SetActive(true);
                transform.GetChild(2).gameObject.SetActive(true);
            }
        }
        
    }
}
