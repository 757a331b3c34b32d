/*
 * Shows one gold-priced purchase entry and submits it through PurchasetMsg when Purchase runs. The
 * labels are filled once in Start, so instPurchaseData must be set before then. The name label
 * shows the item count, and the icon uses the entry's name as its sprite.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PurchaseGoldGoods")]
public class UIPurchaseGoldGoods : MonoBehaviour
{
    public UILabel LbName;
    public UILabel LbGold;
    public UISprite Icon;

    public PurchaseData instPurchaseData { get; set; }

    public int Index { get; set; }

	// Use this for initialization
	void Start ()
    {
        UpdateUI();
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    void UpdateUI()
    {
        if (instPurchaseData == null)
        {
            return;
        }

        if (LbName != null)
        {
            LbName.text = instPurchaseData.count.ToString();
        }
        if (LbGold != null)
        {
            LbGold.text = instPurchaseData.gold.ToString();
        }
        if (Icon!=null)
        {
            Icon.spriteName = instPurchaseData.name;
            Icon.MakePixelPerfect();
        }
    }

    void Purchase()
    {
        if (instPurchaseData == null)
        {
            return;
        }

        PurchasetMsg.Instance().SubmitSpendGold(instPurchaseData);
    }
}
