/*
 * One row in a friend list. SetFriend stores the name and shows either the add button or the race
 * and email buttons. The three actions pass that name to CommunicationMsg or UIFriendMgr.Instance,
 * and Start writes the name into the label once.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/Friend")]
public class UIFriend : MonoBehaviour
{
    public UILabel LbName;
    public GameObject BtnAddFriend;
    public GameObject BtnRace;
    public GameObject BtnEmail;

    private string mfriendName = null;

    // Use this for initialization
    void Start()
    {
        // UpdateUI runs only here, so the label shows a name only if SetFriend was called before
        // Start. UIFriendMgr.AddFriend calls it right after Instantiate.
        UpdateUI();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetFriend(string name,bool hasFriend)
    {
        mfriendName = name;
        // Known friends get the race and email buttons, and everyone else gets only the add
        // button.
        if(hasFriend)
        {
            if(BtnAddFriend != null)
            {
                BtnAddFriend.SetActive(false);
            }
            if (BtnRace != null)
            {
                BtnRace.SetActive(true);
            }
            if (BtnEmail != null)
            {
                BtnEmail.SetActive(true);
            }
        }
        else
        {
            if (BtnAddFriend != null)
            {
                BtnAddFriend.SetActive(true);
            }
            if (BtnRace != null)
            {
                BtnRace.SetActive(false);
            }
            if (BtnEmail != null)
            {
                BtnEmail.SetActive(false);
            }
        }
    }

    void UpdateUI()
    {
        if (string.IsNullOrEmpty(mfriendName))
        {
            return;
        }

        if(LbName != null)
        {
            LbName.text = mfriendName;
        }


    }

    void AddFriend()
    {
        // Each action does nothing until a non-empty name has been set.
        if (string.IsNullOrEmpty(mfriendName))
        {
            return;
        }
        CommunicationMsg.Instance().SubmitAddFriend(mfriendName);
    }

    void Race()
    {
        if (string.IsNullOrEmpty(mfriendName))
        {
            return;
        }
        CommunicationMsg.Instance().SubmitShowFriendCorps(mfriendName);
    }

    public void Email()
    {
        if (string.IsNullOrEmpty(mfriendName))
        {
            return;
        }
        UIFriendMgr.Instance.Email(mfriendName);
    }


}
