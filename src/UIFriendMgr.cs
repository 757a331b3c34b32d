/*
 * Builds two NGUI grids of UIFriend rows from a prefab: Grid for Mansion.Main.FriendsList and
 * GridRand for the RandFriendsList set. AddFriend instantiates a row and parents it according to
 * the hasFriend flag. Adding a known friend also drops that name from the random set and hides its
 * random row. Instance is set in Awake and cleared in OnDestroy, which lets UIFriend rows reach
 * this manager. Random, search and email requests go out through CommunicationMsg or
 * SendEmailUser.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/FriendMgr")]
public class UIFriendMgr : MonoBehaviour
{
    public static UIFriendMgr Instance;
    public HashSet<string> RandFriendsList { get; set; }
    public UIGrid Grid;
    public UIGrid GridRand;
    public UIFriend PrefabFriend;
    public UILabel LbFindFriend;
    public UIEmail SendEmailUser;
    public string CurFindFriend { get; set; }

    /// <summary>
    /// Set whenever a friend row is added. Update repositions Grid only once it is active in the
    /// hierarchy, then clears the flag.
    /// </summary>
    bool rfreshGrid = false;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {

        UpdateFriendList();
    }

    // Update is called once per frame
    void Update()
    {
        if (rfreshGrid && Grid != null && Grid.gameObject.activeInHierarchy)
        {
            Grid.sorted = true;
            Grid.Reposition();
            rfreshGrid = false;
        }
    }


    void UpdateFriendList()
    {
        // Skips the rebuild when the grid child count already matches FriendsList.Count.
        if (Mansion.Main.FriendsList.Count == Grid.transform.childCount)
        {
            return;
        }
        ClearGrid();
        foreach (string name in Mansion.Main.FriendsList)
        {
            AddFriend(name, true);
        }


        Grid.sorted = true;
        Grid.Reposition();
    }

    public void UpdateRandList()
    {
        ClearGridRand();

        // RandFriendsList must be assigned before this runs, because foreach over null throws. The
        // random rows are rebuilt from scratch each time.
        foreach (string name in RandFriendsList)
        {
            AddFriend(name, false);
        }

        GridRand.sorted = true;
        GridRand.Reposition();
    }

    void ClearGrid()
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same while looping.
        // DetachChildren then empties the transform at once, so later counts and FindChild see
        // only new rows.
        for (int i = 0; i < Grid.transform.childCount; ++i)
        {
            Object.DestroyObject(Grid.transform.GetChild(i).gameObject);
        }
        Grid.transform.DetachChildren();
    }

    void ClearGridRand()
    {
        for (int i = 0; i < GridRand.transform.childCount; ++i)
        {
            Object.DestroyObject(GridRand.transform.GetChild(i).gameObject);
        }
        GridRand.transform.DetachChildren();
    }

    public void AddFriend(string name,bool hasFriend)
    {
        GameObject go = Instantiate(PrefabFriend.gameObject) as GameObject;
        // The row is named after the friend so that GridRand.transform.FindChild(name) can locate
        // it later.
        go.name = name;
        if(hasFriend)
        {
            go.transform.parent = Grid.transform;
        }
        else
        {
            go.transform.parent = GridRand.transform;
        }
        go.transform.localPosition = new Vector3(0f, 0f, 0f);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        UIFriend comFriend = go.GetComponent<UIFriend>();
        if(comFriend!=null)
        {
            comFriend.SetFriend(name,hasFriend);
        }

        if(hasFriend)
        {
            rfreshGrid = true;
            // A name that becomes a friend is removed from the random set, and its random row is
            // hidden rather than destroyed.
            if(RandFriendsList!=null&&RandFriendsList.Contains(name))
            {
                RandFriendsList.Remove(name);
                Transform trans = GridRand.transform.FindChild(name);
                if(trans!=null)
                {
                    trans.gameObject.SetActive(false);
                }
                GridRand.sorted = true;
                GridRand.Reposition();
            }
        }
        else
        {
            GridRand.sorted = true;
            GridRand.Reposition();
        }
    }
    void RandFriends()
    {
        CommunicationMsg.Instance().SubmitRandFriends();
    }

    void FindFriend()
    {
        if (LbFindFriend == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(LbFindFriend.text))
        {
            return;
        }

        CommunicationMsg.Instance().SubmitFindFriend(LbFindFriend.text);
    }

    public void Email(string friendName)
    {
        if(SendEmailUser == null)
        {
            return;
        }

        EmailData newData = new EmailData();
        // Builds an EmailData of type 玩家 with the friend as senderName and hands it to
        // SendEmailUser.
        newData.emailType = EmailData.EMAIL_TYPE.玩家;
        newData.senderName = friendName;
        SendEmailUser.InstData = newData;

    }
}
