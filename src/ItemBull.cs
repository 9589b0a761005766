/*
 * A charging projectile launched along +z. It destroys any wall, door or "Trap"-tagged object it
 * touches and keeps moving, then removes itself after passing the right edge of the screen.
 */
using UnityEngine;

public class ItemBull : MonoBehaviour {

    // Use this for initialization
    void Start () {
        this.gameObject.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
    }
	
	// Update is called once per frame
	void Update () {
        if (Camera.main.WorldToScreenPoint(transform.position).x > Screen.width)
            Destroy(this.gameObject);
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.GetComponent<WallScript>() != null)
            Destroy(other.gameObject);
        else if (other.gameObject.GetComponent<DoorScript>()  != null)
            Destroy(other.gameObject);
        else if (other.tag == "Trap")
            Destroy(other.gameObject);
    }
}
