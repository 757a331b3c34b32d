/*
 * Turns network error codes into message boxes instantiated under this object, using the
 * dispatcher's error callback subscribed in Start. Both handlers also submit a leave request for
 * ret_code 9004 and spawn an extra MsgMoney panel for ret_code 9049. Text comes from the supplied
 * message when it is non-empty, otherwise from NetMsgError's lookup for the code.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/ShowMsgError")]
public class UIShowMsgError : MonoBehaviour {

    public static UIShowMsgError Instance;

    public GameObject MsgBox;

    public GameObject MsgMoney;

    public GameObject MsgMansion;

	// Use this for initialization
	void Awake () {
        Instance = this;
	}

    void OnDestroy()
    {
        // Clears the whole callback rather than removing only this handler, so other subscribers
        // are dropped too.
        NetworkDispatcher.Instance.OnShowErrorInfo = null;
        Instance = null;
    }

    void Start()
    {
        NetworkDispatcher.Instance.OnShowErrorInfo += OnShowErrorInfoEx;
    }

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Differs from OnShowErrorInfo only in preferring the caller's message over the code lookup.
    /// When the lookup returns null, no box appears, but the 9004 and 9049 handling still runs.
    /// </summary>
    public void OnShowErrorInfoEx(uint ret_code, string msg)
    {
        if (ret_code == 9004)
        {
            CharacterMsg.Instance().SubmitLeaveMansion();
        }

        if (!string.IsNullOrEmpty(msg))
        {
            ShowErrorInfo(msg);
        }
        else
        {
            string error = NetMsgError.Instance().GetError(ret_code);
            if (error != null)
            {
                ShowErrorInfo(error);
            }
        }

        if (ret_code == 9049 && MsgMoney != null)
        {
            GameObject go = Instantiate(MsgMoney) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.layer = this.transform.gameObject.layer;
        }
    }

    public void OnShowErrorInfo(uint ret_code)
    {
        if (ret_code == 9004)
        {
            CharacterMsg.Instance().SubmitLeaveMansion();
        }

        string error = NetMsgError.Instance().GetError(ret_code);
        if (error != null)
        {
            ShowErrorInfo(error);
        }

        if (ret_code == 9049 && MsgMoney != null)
        {
            GameObject go = Instantiate(MsgMoney) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localPosition = new Vector3(0, 0, 0);
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.layer = this.transform.gameObject.layer;
        }
    }

    public void ShowErrorInfo(string error)
    {
        if (MsgBox == null)
        {
            return;
        }

        // Each call creates a new box at the local origin with unit scale. The prefab must carry
        // SelfDestory and Msgbx components, which are enabled and filled here.
        GameObject go = Instantiate(MsgBox) as GameObject;
        go.transform.parent = this.transform;
        go.transform.localPosition = new Vector3(0f, 0f, 0f);
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        go.GetComponent<SelfDestory>().enabled = true;

        Msgbx box = go.GetComponent<Msgbx>();
        box.Msg.text = error;
    }

    public void ShowMansionUpdate()
    {
        // Placement is left to GameDate's helper, and the returned object is not used further.
        GameObject go = GameDate.Instance().InitGameObjWithZ(MsgMansion, this.transform);
    }
}
