/*
 * Runs lobby tutorial steps keyed on Date.playProgress, only when a current stage exists. Start
 * shows the sprite mask and reveals the element for the current step. At progress 27 it shows
 * "play02" and enables this object's collider; at 30, 32 and 41 it reveals the resource, cure and
 * underground room buttons. Clicking during step 27 reveals the main room button, hides play02 and
 * advances progress to 28.
 */
using UnityEngine;

public class LobbyControl : MonoBehaviour
{
    private GameObject play;
    // Use this for initialization
    void Start()
    {
        if (Date.CurStage != null)
        {
            GameObject spriteMask = GameObject.Find("Panel").transform.FindChild("LobbyControl").FindChild("SpriteMask").gameObject;
            spriteMask.SetActive(true);

            if (Date.playProgress == 27)
            {
                play = GameObject.Find("Panel_up").transform.FindChild("play02").gameObject;
                play.SetActive(true);
                GetComponentInChildren<BoxCollider>().enabled = true;
            }
            else if(Date.playProgress == 30)
            {
                GameObject.Find("Panel_up").transform.FindChild("Button_ResourceRoom").gameObject.SetActive(true); 
            }
            else if(Date.playProgress == 32)
            {
                GameObject.Find("Panel_up").transform.FindChild("Button_CureRoom").gameObject.SetActive(true); 
            }
            else if(Date.playProgress == 41)
            {
                GameObject.Find("Panel_up").transform.FindChild("Button_UnderGroundRoom").gameObject.SetActive(true); 
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnClick()
    {
        if (Date.CurStage != null && Date.playProgress == 27)
        {
            GameObject.Find("Panel_up").transform.FindChild("Button_MainRoom").gameObject.SetActive(true);  
            // play is assigned in Start only at progress 27, the same condition checked here.
            play.SetActive(false);
            Date.playProgress++;

           
        }
    }
}
