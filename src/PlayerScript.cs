using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The runner. It moves forward at speed while _Normal, with the camera following, and acts on
/// what it touches: walls, trick walls, doors, traps and the finish row tagged "over". It falls
/// when the floor under it has dropped.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    public enum PlayerState
    {
        _Normal,
        _Stop,
        _Trans,
        _Dead,
        _Win,
    }

    /// <summary>
    /// Flags: _Freeze, _Frame and _Burning come from traps and block taps; _Strong and _Ghost come
    /// from items and protect from walls.
    /// </summary>
    [System.Flags]
    public enum PlayerBuffState
    {
        _None = 0,
        _Freeze = 1,
        _Frame = 2,
        _Burning = 4,
        _Strong = 8,
        _Ghost = 16,
    }

    public PlayerState state;
    public PlayerBuffState buffState;
    public float speed_normal = 5;
    public float speed;
    public float diePosZ;
    public List<WallScript> trickNumWalls = new List<WallScript>();
    public bool bStartPlayTrick;
    public Animation anim;
    public Image itemImg;
    public Text itemNum;

    void Update()
    {
        // Rows drop from the back, oldest first; once the row under the player is gone, it falls.
        GameControl gc = GameControl.instance;
        if (gc.state == GameControl.GameState._Playing && (state == PlayerState._Normal || state == PlayerState._Stop))
        {
            Transform bases = gc.raceTrack.GetChild(0);
            if (bases.childCount == 0 || bases.GetChild(0).position.z > transform.position.z + 0.5f)
            {
                Die();
            }
        }
        // The camera moves with the player, so it stops whenever the player does.
        Vector3 v = state == PlayerState._Normal ? new Vector3(0, 0, speed) : Vector3.zero;
        GetComponent<Rigidbody>().velocity = v;
        Camera.main.GetComponent<Rigidbody>().velocity = v;
        // A trick row holds the player until OnGamingTouch has counted it down.
        if (state == PlayerState._Stop && !bStartPlayTrick)
        {
            state = PlayerState._Normal;
        }
    }

    /// <summary>
    /// Puts the player back at the start of the track; RetryLevel moves it to the death point after.
    /// </summary>
    public void Reset()
    {
        transform.position = new Vector3(0, 0.5f, 0);
        state = PlayerState._Normal;
        bStartPlayTrick = false;
        trickNumWalls.Clear();
        CleanBuff();
        ResetEquipment();
    }

    public void CleanBuff()
    {
        StopAllCoroutines();
        buffState = PlayerBuffState._None;
        speed = speed_normal;
        GameControl.instance.StartCoroutine(GameControl.instance.MistOff());
    }

    /// <summary>
    /// Shows the equipped item ("eqpitem") and how many are held on the play screen's item button.
    /// </summary>
    public void ResetEquipment()
    {
        int eqp = PlayerPrefs.GetInt("eqpitem", -1);
        List<Slot> list = GameControl.instance.inventroy.FindItemSlots(eqp);
        int num = 0;
        for (int i = 0; i < list.Count; i++)
        {
            num += list[i].num;
        }
        itemImg.enabled = eqp > 0 && num > 0;
        itemImg.sprite = itemImg.enabled ? GameControl.instance.inventroy.itemimgs[eqp] : null;
        itemNum.text = itemImg.enabled ? num.ToString() : "";
    }

    /// <summary>
    /// The play screen's item button: uses one equipped item. The revive item only works on death.
    /// </summary>
    public void OnItemClick()
    {
        int eqp = PlayerPrefs.GetInt("eqpitem", -1);
        Item itm = ItemFactory.GetItem(eqp);
        if (state != PlayerState._Normal || itm == null || itm.func == Item.Func._REJUV || GameControl.instance.inventroy.FindFirstItem(eqp) == null)
        {
            return;
        }
        GameControl.instance.inventroy.UseItem(eqp);
        switch (itm.func)
        {
            case Item.Func._EXPLO:
                Instantiate(Resources.Load<GameObject>("ItemBomb"), transform.position + new Vector3(0, -2, 0), Quaternion.identity);
                break;
            case Item.Func._BULDZ:
                Instantiate(Resources.Load<GameObject>("ItemBull"), transform.position, Quaternion.identity);
                break;
            case Item.Func._CLCOI:
                StartCoroutine(Magnet());
                break;
            case Item.Func._STRONG:
                StartCoroutine(Buff(PlayerBuffState._Strong, 10));
                break;
            case Item.Func._AVDWL:
                StartCoroutine(Buff(PlayerBuffState._Ghost, 5));
                break;
        }
        ResetEquipment();
    }

    public void OnDoorAniEnd()
    {
        state = PlayerState._Normal;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (state != PlayerState._Normal)
        {
            return;
        }
        if (other.tag == "over")
        {
            Win();
            return;
        }
        WallScript wall = other.GetComponent<WallScript>();
        if (wall != null)
        {
            if (wall.type == WallScript.WallType._Trick)
            {
                StartTrick(wall.transform.parent.parent);
            }
            else if ((buffState & (PlayerBuffState._Strong | PlayerBuffState._Ghost)) == 0)
            {
                Die();
            }
        }
        else if (other.GetComponent<DoorScript>() != null)
        {
            // The door's clip sends OnAniEnd when it is open and OnFaceHitTrans as the player passes.
            state = PlayerState._Trans;
            other.GetComponent<Animation>().Play();
        }
        else if (other.GetComponent<TrapScript>() != null)
        {
            // A trap acts once, though a backward trap is run over again.
            other.enabled = false;
            OnTrap(other.GetComponent<TrapScript>().type);
        }
    }

    /// <summary>
    /// Stops at a row of trick walls and shows their number; each tap counts the four down.
    /// </summary>
    void StartTrick(Transform row)
    {
        state = PlayerState._Stop;
        trickNumWalls.Clear();
        for (int j = 0; j < 4; j++)
        {
            WallScript w = row.GetChild(j).GetChild(0).GetComponent<WallScript>();
            w.showTrickNum.SetActive(true);
            trickNumWalls.Add(w);
        }
        bStartPlayTrick = true;
    }

    void OnTrap(TrapScript.TrapType type)
    {
        switch (type)
        {
            case TrapScript.TrapType._Forward:
            case TrapScript.TrapType._Backward:
                Vector3 shift = new Vector3(0, 0, type == TrapScript.TrapType._Forward ? 3 : -3);
                transform.position += shift;
                Camera.main.transform.position += shift;
                StartCoroutine(Buff(PlayerBuffState._Frame, 0.5f));
                break;
            case TrapScript.TrapType._Dead:
                if ((buffState & PlayerBuffState._Strong) == 0)
                {
                    Die();
                }
                break;
            case TrapScript.TrapType._Freeze:
                StartCoroutine(Buff(PlayerBuffState._Freeze, 2));
                break;
            case TrapScript.TrapType._Mist:
                StartCoroutine(Mist());
                break;
            case TrapScript.TrapType._Speed:
                speed = speed_normal * 2;
                StartCoroutine(Buff(PlayerBuffState._Burning, 2));
                break;
        }
    }

    IEnumerator Buff(PlayerBuffState buff, float time)
    {
        buffState |= buff;
        yield return new WaitForSeconds(time);
        buffState &= ~buff;
        if ((buffState & PlayerBuffState._Burning) == 0)
        {
            speed = speed_normal;
        }
    }

    IEnumerator Mist()
    {
        yield return StartCoroutine(GameControl.instance.MistOn());
        yield return new WaitForSeconds(3);
        yield return StartCoroutine(GameControl.instance.MistOff());
    }

    /// <summary>
    /// For 10 seconds, draws in the coins of the rows up to 4 ahead.
    /// </summary>
    IEnumerator Magnet()
    {
        for (float t = 0; t < 10; t += Time.deltaTime)
        {
            Transform bases = GameControl.instance.raceTrack.GetChild(0);
            for (int i = 0; i < bases.childCount; i++)
            {
                Transform row = bases.GetChild(i);
                if (row.position.z < transform.position.z || row.position.z > transform.position.z + 4)
                {
                    continue;
                }
                for (int j = 0; j < 4; j++)
                {
                    if (row.GetChild(j).childCount > 0 && row.GetChild(j).GetChild(0).GetComponent<CoinScr>() != null)
                    {
                        row.GetChild(j).GetChild(0).GetComponent<CoinScr>().bAttract = true;
                    }
                }
            }
            yield return null;
        }
    }

    void Die()
    {
        GameControl gc = GameControl.instance;
        state = PlayerState._Dead;
        diePosZ = transform.position.z;
        gc.cameraDiePos = Camera.main.transform.position;
        gc.bShowReju = gc.inventroy.FindFirstItem(1) != null;
        Camera.main.GetComponent<Rigidbody>().velocity = Vector3.zero;
        gc.PlayLoseAu();
        gc.state = GameControl.GameState._DyingPre;
        gc.SetGObyState();
    }

    /// <summary>
    /// Saves the next level; winning level index 1 at the tutorial's step 2 opens its page 2 on the
    /// result screen.
    /// </summary>
    void Win()
    {
        GameControl gc = GameControl.instance;
        state = PlayerState._Win;
        // After the last level, the last level is played again.
        if (gc.curLv + 1 < JsonWorker.levels.Count)
        {
            gc.curLv++;
        }
        PlayerPrefs.SetInt("level", gc.curLv);
        gc.PlayVictoryAu();
        gc.state = GameControl.GameState._Wining;
        gc.SetGObyState();
        if (gc.curLv == 2 && PlayerPrefs.GetInt("intro") == 2)
        {
            gc.uiIntro.SetActive(true);
        }
    }
}
