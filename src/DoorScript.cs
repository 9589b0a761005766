/*
 * A door is either a transition or the ending, and its light is tinted by type. Hitting a
 * transition door turns the camera to a neighbouring preset and removes grid rows before the base
 * grid. It then empties the contents of the remaining rows and hands over to GameControl's
 * transition stage.
 */
using UnityEngine;

public class DoorScript : MonoBehaviour
{
    public enum DoorType{
        _Trans,
        _Ending,
    }
    Transform baseGrid;

    public Light selflight;

    public DoorType type;


    public void SetBase(Transform bs){
        baseGrid = bs;
        type=DoorType._Trans;
        selflight.color = new Color(201f/255,178f/255,255f/255);
    }

    public void SetEnd()
    {
        type=DoorType._Ending;
        selflight.color = new Color(255f/255,192f/255,101f/255);
    }

    public void OnAniEnd(){
        GameControl.instance.player.GetComponent<PlayerScript>().OnDoorAniEnd();
    }

    public void OnFaceHitTrans()
    {
        if(Random.Range(0,2)==0)
        {
            GameControl.instance.curCRindex = (GameControl.instance.curCRindex+1)%(GameControl.instance.cameraRotations.Count);
        }else{
            // Adding Count before the modulo keeps the index non-negative: index 0 of 4 becomes
            // (0-1+4)%4 = 3.
            GameControl.instance.curCRindex = (GameControl.instance.curCRindex-1+(GameControl.instance.cameraRotations.Count))%(GameControl.instance.cameraRotations.Count);
        }
        GameControl.instance.curCR = GameControl.instance.cameraRotations[GameControl.instance.curCRindex];
        Camera.main.transform.rotation = GameControl.instance.curCR;
        // Places the camera cameraDistance behind the player along its new facing.
        Camera.main.transform.position = GameControl.instance.player.position - Camera.main.transform.forward * GameControl.instance.cameraDistance;

        int count = baseGrid.GetSiblingIndex();
        
        Transform testbin =GameObject.Find("Testbin").transform;

        // Destroy is deferred to the end of the frame, so each child is moved to Testbin first;
        // otherwise GetChild(0) would return it again. One row before baseGrid is kept, so
        // baseGrid at index 3 removes two rows.
        for (int j = 0; j < count-1; j++)
        {
            Transform t = baseGrid.parent.GetChild(0);
            t.parent = testbin;
            Destroy(t.gameObject);
        }

        GameControl.instance.dropTimeCount = -1;

        for(int i=0;i<7;i++){
            if(i==baseGrid.parent.childCount){
                break;
            }
            for(int j=0;j<4;j++)
            {
                for(int k=0;k<baseGrid.parent.GetChild(i).GetChild(j).childCount;k++)
                {
                    Destroy(baseGrid.parent.GetChild(i).GetChild(j).GetChild(k).gameObject);
                }
            }
        }
        GameControl.instance.HideTestbin();
        GameControl.instance.SetTransStageOn();
    }
}
