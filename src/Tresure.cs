using UnityEngine;

/// <summary>
/// Treasure standing in for a coin: touching it gives 10 coins or one random item.
/// </summary>
public class Tresure : MonoBehaviour
{
    Transform baseGrid;

    public void SetBase(Transform bs)
    {
        baseGrid = bs;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            int id = Random.Range(0, 7);
            if (id == 0)
            {
                GameControl.instance.GetCoins(10);
            }
            else
            {
                GameControl.instance.inventroy.AddItem(id);
            }
            GameControl.instance.PlayCoinAu();
            Destroy(gameObject);
        }
    }
}
