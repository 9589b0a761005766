using UnityEngine;

public class DizzRotate : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // 4 degrees per frame, so the spin speed follows the frame rate.
        transform.Rotate(0,4,0,Space.Self);
    }
}
