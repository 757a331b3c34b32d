using UnityEngine;

public class InstPlayerDate : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        //强制限定单点触控
        Input.multiTouchEnabled = false;
        // Recreating GameDate resets all static settings and the shop list at scene start.
        GameDate.NewInstance();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
