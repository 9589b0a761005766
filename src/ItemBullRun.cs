using UnityEngine;

/// <summary>
/// Spins every wheel 5 degrees each frame, so the spin speed depends on the frame rate.
/// </summary>
public class ItemBullRun : MonoBehaviour {

    public Transform[] wheels;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].Rotate(0, 5, 0, Space.Self);
        }
    }
}
