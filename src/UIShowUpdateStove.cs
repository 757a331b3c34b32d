using UnityEngine;

[AddComponentMenu("MM/ShareUI/ShowUpdateStove")]
public class UIShowUpdateStove : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// NGUI click handler; the request is sent with no local checks.
    /// </summary>
    void OnClick()
    {
        CharacterMsg.Instance().SubmitUpdateStove();
    }
}
