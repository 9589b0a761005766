/*
 * A thrown bomb. On start it launches along +z, then spins every frame and removes itself once it
 * passes the right edge of the screen. Touching a wall destroys both the wall and the bomb.
 */
using UnityEngine;

public class ItemBomb : MonoBehaviour {

	// Use this for initialization
	void Start () {
        this.gameObject.GetComponent<Rigidbody>().velocity = new Vector3(0,0,10);
    }
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(20, 0, 0, Space.Self);
        if (Camera.main.WorldToScreenPoint(transform.position).x > Screen.width)        
            Destroy(this.gameObject);        
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.GetComponent<WallScript>() != null)
        {
            Destroy(other.gameObject);
            Destroy(this.gameObject);
        }
    }
}
