using UnityEngine;

public class BtnMsgConfirm : MonoBehaviour {
    public delegate void CallBack();
    private CallBack IsComfirm;

    public CallBack Reg;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        // The registered callback is added to the invocation list before it is invoked.
        IsComfirm += Reg;
        if ( IsComfirm != null )
        {
            IsComfirm();
        }
    }
}
