/*
 * Builds two lists of email rows from Mansion.Main.EmailList and keeps the row widgets, two
 * per-list counters and the shared list in step. One list holds the 公会 type, and the other holds
 * every other type. Start fills both grids through AddEmail and lays each out once, and
 * AddNewEmail does the same for a single arrival. DeleteEmail removes an email from the shared
 * list and hides its row, which it finds by matching the send date inside the row name. Other UI
 * reaches these methods through the static Instance, which is set only between Awake and
 * OnDestroy.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/EmailList")]
public class UIEmailList : MonoBehaviour
{
    public GameObject ObjEmailNone;

    public UIGrid GridSystem;

    public UIEmail PrefabEmailSystem;

    public UIEmail ShowEmailSystem;

    public UIGrid GridUser;

    public UIEmail PrefabEmailUser;

    public UIEmail ShowEmailUser;

    public UIEmail SendEmailUser;

    /// <summary>
    /// Number of 公会 rows added and not yet deleted. It also feeds the numeric prefix of new row
    /// names and decides whether ObjEmailNone is shown.
    /// </summary>
    private int systemEmailCount;

    private int userEmailCount;

    public static UIEmailList Instance = null;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        systemEmailCount = 0;
        userEmailCount = 0;

        // AddEmail does not reposition, so the grids are sorted and laid out once after the whole
        // list is in, rather than once per email.
        for (int i = 0; i < Mansion.Main.EmailList.Count; ++i)
        {
            AddEmail(Mansion.Main.EmailList[i]);
        }

        if (GridSystem != null)
        {
            GridSystem.sorted = true;
            GridSystem.Reposition();
        }
        if (GridUser != null)
        {
            GridUser.sorted = true;
            GridUser.Reposition();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The placeholder follows only the 公会 count: it is shown while systemEmailCount is zero
        // and hidden otherwise. SetActive is called only when the state actually has to change.
        if (ObjEmailNone != null)
        {
            if (systemEmailCount == 0 && !ObjEmailNone.activeInHierarchy)
            {
                ObjEmailNone.SetActive(true);
            }
            else if (systemEmailCount != 0 && ObjEmailNone.activeInHierarchy)
            {
                ObjEmailNone.SetActive(false);
            }
        }
    }

    public void AddEmail(EmailData email)
    {
        // Any type other than 公会 goes to the user grid. The new row is parented to the grid with
        // zero local position and unit scale, so it sits at the grid origin until the next
        // Reposition places it.
        if (email.emailType == EmailData.EMAIL_TYPE.公会)
        {
            GameObject instObject = Instantiate(PrefabEmailSystem.gameObject) as GameObject;
            // The row name is a counter followed by the send date. Sorting runs by name, and
            // DeleteEmail finds a row by the date part. For example, the third system email is
            // named "0000000003" followed by its date text.
            instObject.name = (++systemEmailCount).ToString("D10") + email.sendDate.ToString();
            instObject.transform.parent = GridSystem.transform;
            instObject.transform.localPosition = new Vector3(0, 0, 0);
            instObject.transform.localScale = new Vector3(1, 1, 1);
            UIEmail instEmail = instObject.GetComponent<UIEmail>();
            if (instEmail != null)
            {
                instEmail.InstData = email;
            }
        }
        else
        {
            GameObject instObject = Instantiate(PrefabEmailUser.gameObject) as GameObject;
            // Uses the same naming scheme as the 公会 branch but with the user counter, so the first
            // user email gets the prefix 0000000001.
            instObject.name = (++userEmailCount).ToString("D10") + email.sendDate.ToString();
            instObject.transform.parent = GridUser.transform;
            instObject.transform.localPosition = new Vector3(0, 0, 0);
            instObject.transform.localScale = new Vector3(1, 1, 1);
            UIEmail instEmail = instObject.GetComponent<UIEmail>();
            if (instEmail != null)
            {
                instEmail.InstData = email;
            }
        }
    }

    /// <summary>
    /// Adds one email and re-sorts only the grid that received it, so the new row lands in name
    /// order without touching the other list.
    /// </summary>
    public void AddNewEmail(EmailData email)
    {
        AddEmail(email);

        if (email.emailType == EmailData.EMAIL_TYPE.公会)
        {
            if (GridSystem != null)
            {
                GridSystem.sorted = true;
                GridSystem.Reposition();
            }
        }
        else
        {
            if (GridUser != null)
            {
                GridUser.sorted = true;
                GridUser.Reposition();
            }
        }
    }

    /// <summary>
    /// Shows the email in the detail view for its type. If that view is not assigned, the call does
    /// nothing.
    /// </summary>
    public void ShowEmailContext(EmailData email)
    {
        if (email.emailType == EmailData.EMAIL_TYPE.公会)
        {
            if (ShowEmailSystem != null)
            {
                ShowEmailSystem.InstData = email;
            }
        }
        else
        {
            if (ShowEmailUser != null)
            {
                ShowEmailUser.InstData = email;
            }
        }
    }

    /// <summary>
    /// Deletes the first email whose sendDate equals date, removing it from Mansion.Main.EmailList
    /// before touching the UI. If no email matches, nothing in the UI changes.
    /// </summary>
    public void DeleteEmail(System.DateTime date)
    {
        EmailData email = null;
        for (int i = 0; i < Mansion.Main.EmailList.Count; ++i)
        {
            EmailData subEmail = Mansion.Main.EmailList[i];
            if (subEmail.sendDate.Equals(date))
            {
                email = subEmail;
                Mansion.Main.EmailList.RemoveAt(i);
                break;
            }
        }

        if (email == null)
        {
            return;
        }

        // The first row whose name contains the date text is deactivated rather than destroyed, so
        // it stays a child of the grid. The counter is lowered and kept at zero or above.
        if (email.emailType == EmailData.EMAIL_TYPE.公会 && GridSystem != null)
        {
            for (int i = 0; i < GridSystem.transform.childCount; ++i)
            {
                GameObject goEmail = GridSystem.transform.GetChild(i).gameObject;
                if (goEmail.name.Contains(email.sendDate.ToString()))
                {
                    goEmail.SetActive(false);
                    --systemEmailCount;
                    if(systemEmailCount < 0)
                    { systemEmailCount = 0; }
                    break;
                }
            }
            GridSystem.sorted = true;
            GridSystem.Reposition();
        }

        // User rows are searched only when the type is 玩家.
        if (email.emailType == EmailData.EMAIL_TYPE.玩家 )
        {
            if (GridUser != null)
            {
                for (int i = 0; i < GridUser.transform.childCount; ++i)
                {
                    GameObject goEmail = GridUser.transform.GetChild(i).gameObject;
                    if (goEmail.name.Contains(email.sendDate.ToString()))
                    {
                        goEmail.SetActive(false);
                        --userEmailCount;
                        if (userEmailCount < 0)
                        { userEmailCount = 0; }
                        break;
                    }
                }
                GridUser.sorted = true;
                GridUser.Reposition();
            }
        }
    }

    /// <summary>
    /// Finds the email by send date without removing it and drops the first gift whose key equals
    /// giftId. It then asks the detail view for that email's type to remove the same gift, even
    /// when no gift in the data matched.
    /// </summary>
    public void DeleteEmailGift(System.DateTime date, string giftId)
    {
        EmailData email = null;
        for (int i = 0; i < Mansion.Main.EmailList.Count; ++i)
        {
            EmailData subEmail = Mansion.Main.EmailList[i];
            if (subEmail.sendDate.Equals(date))
            {
                email = subEmail;
                break;
            }
        }

        if (email == null)
        {
            return;
        }

        for (int i = 0; i < email.giftList.Count; ++i)
        {
            if (email.giftList[i].key.Equals(giftId))
            {
                email.giftList.RemoveAt(i);
                break;
            }
        }


        if (email.emailType == EmailData.EMAIL_TYPE.公会)
        {
            if (ShowEmailSystem != null)
            {
                ShowEmailSystem.DeleteGift(giftId);
            }
        }
        else if (email.emailType == EmailData.EMAIL_TYPE.玩家)
        {
            if (ShowEmailUser != null)
            {
                ShowEmailUser.DeleteGift(giftId);
            }
        }
    }

    /// <summary>
    /// Prepares the compose view by clearing InstData first. When an email is given, its sender
    /// name goes into the name label, and its title, after a reply prefix, goes into the title
    /// label. With null, as from WriteEmail, the labels keep whatever text they had.
    /// </summary>
    public void ReplayEmail(EmailData email)
    {
        if (SendEmailUser == null)
        { return; }

        SendEmailUser.InstData = null;

        if (email != null)
        {
            if (SendEmailUser.LbSenderName != null)
            {
                SendEmailUser.LbSenderName.text = email.senderName;
            }
            if (SendEmailUser.LbTitle != null)
            {
                SendEmailUser.LbTitle.text = "回复: " + email.title;
            }
        }
    }

    public void WriteEmail()
    {
        ReplayEmail(null);
    }
}
