/*
 * Runs a step-by-step tutorial whose progress is a counter saved in PlayerPrefs under "intro". On
 * enable, only the page for the saved step is shown. Each tap or button handler increments the
 * counter and saves it. Some handlers then set the time scale to 1 and hide the tutorial; others
 * trigger a game action and keep it active, or swap pages directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroScript : MonoBehaviour {

    public int introState;
    public Transform[] introPages;
    public GameObject finger;
    public BannerScript bs;
    public ChooseScript cs;
    public Transform cho;
    public Transform ulc;
   
    void OnEnable () {
        // With no saved key, GetInt returns 0, so a first run starts at page 0; a step at or
        // beyond introPages.Length leaves every page hidden.
        introState = PlayerPrefs.GetInt("intro");
        
        for (int i = 0; i < introPages.Length; i++)
        {
            if (i == introState)
            {
                introPages[i].gameObject.SetActive(true);
            }
            else
            {
                introPages[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnClickAnywhere() {
        // Only steps 0, 1 and 8 react to a general tap; every other step waits for its own button
        // handler.
        switch (introState)
        {
            case 0:

                finger.SetActive(false);
                introState++;
                PlayerPrefs.SetInt("intro", introState);
                Time.timeScale = 1;
                this.gameObject.SetActive(false);
                break;
            case 1:
                introState++;
                PlayerPrefs.SetInt("intro", introState);
                Time.timeScale = 1;
                this.gameObject.SetActive(false);
                break;
            case 8:
                introState++;
                PlayerPrefs.SetInt("intro", introState);
                // Step 8 also raises the game's first-sign flag before closing.
                GameControl.instance.bFirstSign = true;
                Time.timeScale = 1;
                this.gameObject.SetActive(false);
                break;
            default:
                break;
        }
    }

    public void OnClickChange1()
    {
        GameControl.instance.OnBackClickSimple();
        introState++;
        PlayerPrefs.SetInt("intro", introState);
        this.gameObject.SetActive(true);
    }
     
    public void OnClickChange2()
    {
        GameControl.instance.OnChooseClick(cho);
        introState++;
        PlayerPrefs.SetInt("intro", introState);
        this.gameObject.SetActive(true);
    }

    public void OnClickChange3()
    {  
        cs.OnInfoClick(ulc);
        introState++;
        PlayerPrefs.SetInt("intro", introState); 
        // Steps for the info handlers switch from page 4 to 5, and from 5 to 6, by hand instead of
        // going through OnEnable.
        introPages[4].gameObject.SetActive(false);
        introPages[5].gameObject.SetActive(true);
    }

    public void OnClickChange4()
    {
        cs.OnInfoClick(ulc);
        introState++;
        PlayerPrefs.SetInt("intro", introState);
        introPages[5].gameObject.SetActive(false);
        introPages[6].gameObject.SetActive(true);
    }

    public void OnClickChange5()
    {
        GameControl.instance.OnBackClickSimple();
        introState++;
        PlayerPrefs.SetInt("intro", introState);
        this.gameObject.SetActive(true);
    }

    public void OnClickChange6()
    {
        // Only the saved counter records this step; no page is changed here.
        GameControl.instance.OnBeginClick();
        introState++;
        PlayerPrefs.SetInt("intro", introState);
    }
    
}
