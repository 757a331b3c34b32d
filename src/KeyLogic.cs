using UnityEngine;

/// <summary>
/// Clicking asks the Room on "assignLogic" to run CheckIsClear.
/// </summary>
public class KeyLogic : MonoBehaviour
{
    Room m_Room;
	// Use this for initialization
	void Start ()
    {
        // This is null when "assignLogic" has no Room; OnClick then does nothing.
        m_Room = GameObject.Find("assignLogic").GetComponent<Room>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnClick()
    {
        if (m_Room != null)
        {
            m_Room.SendMessage("CheckIsClear");
        }
    }
}
