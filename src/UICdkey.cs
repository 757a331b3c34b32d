/*
 * Sends the gift code typed into the label as a redemption request when clicked, then clears the
 * label. Empty input is ignored.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/Cdkey")]
public class UICdkey : MonoBehaviour
{
    public UILabel LbCdkey;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnClick()
    {
        if (LbCdkey == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(LbCdkey.text))
        {
            return;
        }

        CommunicationMsg.Instance().SubmitGetGiftCdkey(LbCdkey.text);
        LbCdkey.text = string.Empty;
    }
}
