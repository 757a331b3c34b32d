using UnityEngine;

[AddComponentMenu("MM/ShareUI/Spoof")]
public class UISpoof : MonoBehaviour
{
    public UISprite SptIcon;        // 伪装图标

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    // 设置伪装
    public void SetSpoof(string name)
    {
        if (SptIcon != null) {
            SptIcon.spriteName = name;
            SptIcon.MakePixelPerfect();
        }
    }

    private void OnClick()
    {
        // The icon is removed from the owner's list first, so the list never holds a destroyed
        // entry.
        UIPVPSystemInfo.Instance.SpoofList.Remove(this);

        // The object is deactivated so it vanishes this frame, since Destroy only takes effect at
        // the end of the frame.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
