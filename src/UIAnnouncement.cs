using UnityEngine;

[AddComponentMenu("MM/ShareUI/Announcement")]
public class UIAnnouncement : MonoBehaviour
{
    public string InstData { get; set; }

    public UILabel LbText;

    // Use this for initialization
    void Start()
    {
        // The text is applied once at start, so InstData must be set before this object's first
        // frame.
        UpdateUI();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void UpdateUI()
    {
        if (InstData == null)
        {
            return;
        }

        if (LbText != null)
        {
            LbText.text = InstData;

        }
    }
}
