/*
 * A floor tile that can slide away along its local -z, fall under gravity, or be frozen in place
 * again. Both ways of leaving destroy it after a fixed delay.
 */
using UnityEngine;

public class FloorScript : MonoBehaviour
{
    float speed;
    bool fly;
    Rigidbody rig;
    public int zPos;
    void Awake(){
        speed = 0.1f;
        rig = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if(fly){
            // Speed is per frame, so the slide covers 0.1 units each Update.
            transform.Translate(new Vector3(0,0,-speed));
        }
        
    }

    public void FlyAway()
    {
        fly = true;
        Destroy(gameObject,3);
        
    }

    public void DropDown()
    {

        Transform testbin =GameObject.Find("Testbin").transform;
        // Reparenting to Testbin frees the tile from its row before physics takes over.
        transform.SetParent(testbin);
        rig.constraints = RigidbodyConstraints.None;
        rig.isKinematic = false;
        rig.useGravity = true;

        Destroy(gameObject,2);
    }

    public void Retry()
    {
        rig.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        rig.isKinematic = true;
        rig.useGravity = false;
    }


}
