/*
 * Moves a collectible coin through an idle spin, a pull toward the player, a five-frame lift and a
 * flight to a screen target, with flags choosing each Update. Touching the player while idle
 * starts the lift. The flight ends by crediting GameControl's coin count and destroying the coin.
 */
using UnityEngine;

public class CoinScr : MonoBehaviour
{
    public Transform dest;
    Vector3 endPos;
    public bool bFly;
    public bool bLift;
    public bool bAttract;
    int liftcount;
    TrailRenderer tr;
    // Start is called before the first frame update
    void Start()
    {
        // dest stays unset when no object carries the coindest tag.
        if (GameObject.FindWithTag("coindest") != null)
        {
            dest = GameObject.FindWithTag("coindest").transform;
        }
        tr = GetComponent<TrailRenderer>();

    }

    // Update is called once per frame
    void Update()
    {
        if (bAttract)
        {
            Attracted();
        }
        if (bFly)
        {
            Fly();
        }
        else if (bLift)
        {
            Lift();
        }else{
            transform.Rotate(0,5,0,Space.Self);
        }
        
    }
    private void OnTriggerEnter(Collider other)
    {
        // Ignoring triggers during lift or flight keeps a coin from being collected twice.
        if (!bFly && !bLift)
        {
            if (other.tag == "Player")
            {
                bAttract = false;
                GetCoin();
            }

        }
    }

    public void GetCoin()
    {
        GameControl.instance.PlayCoinAu();

        Transform testbin =GameObject.Find("Testbin").transform;
        transform.SetParent(testbin);
        bLift = true;
        tr.enabled = true;
    }

    public void Fly()
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
        // Uses dest's x and y as screen coordinates at the coin's current screen depth.
        endPos = new Vector3(dest.transform.position.x, dest.transform.position.y, pos.z);

        // Each frame covers a quarter of the remaining distance, so 4 units away becomes 3, then
        // 2.25.
        transform.position = Vector3.Lerp(transform.position, Camera.main.ScreenToWorldPoint(endPos), 0.25f);

        if (Vector3.Distance(transform.position, Camera.main.ScreenToWorldPoint(endPos)) < 0.8f)
        {
            
            GameControl.instance.coinNum += 1;
            PlayerPrefs.SetInt("coin", GameControl.instance.coinNum);
            GameControl.instance.coinTxt.text = GameControl.instance.coinNum.ToString();
            GameControl.instance.coinTxt_cho.text = GameControl.instance.coinNum.ToString();
            bFly = false;
            Destroy(gameObject);
        }
    }
    public void Lift()
    {
        transform.rotation = Camera.main.transform.rotation;
        // Moves along local down after facing the camera, 0.1 per frame, so five frames cover 0.5
        // units.
        transform.Translate(new Vector3(0, -0.1f, 0));
        liftcount++;
        if (liftcount == 5)
        {
            bLift = false;
            bFly = true;
        }

    }

    public void Attracted()
    {
        transform.rotation = Quaternion.Euler(150, 125, 0);
        // Halves the distance to the player every frame.
        transform.position = Vector3.Lerp(transform.position, GameControl.instance.player.position, 0.5f);
    }
}
