/*
 * Drives a soul-selling panel. Awake publishes the component as the static Instance, and OnDestroy
 * clears it. Each frame, the sale count is recomputed from the slider position and the selected
 * soul's owned count. A total price is then derived from that count and the matching hero's star
 * rating. Choosing a grid cell copies that soul's item into CurSelectObject. SaleSoul sends the
 * item name and the current sale count to CharacterMsg. PlayFx is a static helper that spawns a
 * floating "+amount" effect with a second effect attached.
 */
using System;
using UnityEngine;


// 将魂屋界面逻辑控制类
[AddComponentMenu("MM/ShareUI/SoulHouse")]
public class UISoulHouse : MonoBehaviour
{
    // 全局获取实例变量
    public static UISoulHouse Instance;

    // 当前选中binglingsoul对象
    public UIHeroSoul CurSelectObject;

    // 显示当前显示UI界面的物体(为空时代表该界面一个物体制作完成)
    public GameObject CurShowObject;

    // 显示当前选中binglingsoul出售数量      
    public UILabel LbSaleCount;

    // 显示当前选中binglingsoul出售价格
    public UILabel TotalPrice;

    // 显示当前选中binglingsoul出售数量滚动条
    public UISlider SldCurSelectCount;

    /// <summary>
    /// Rewritten by UpdateUI every frame, and read by SaleSoul when the sale is submitted.
    /// </summary>
    private int saleCount = 0;       // 当前选中binglingsoul出售数量  


    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        // 如果当前界UI面物体不为空说明还没制作完成隐藏掉
        if (CurShowObject != null) {
            // Keeps the detail panel hidden until the first soul is chosen in SelectSoul.
            CurShowObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateUI();
    }

    // 更新界面
    private void UpdateUI()
    {
        // Nothing is shown or computed until a soul item has been assigned.
        if (CurSelectObject == null || CurSelectObject.baseItem == null) {
            return;
        }

        // 更新出售信息
        if (SldCurSelectCount != null && CurSelectObject.LbCount != null) {
            int count = 0;
            // If the label text does not parse, count stays 0, so saleCount becomes 0 and SaleSoul
            // will not submit anything.
            int.TryParse(CurSelectObject.LbCount.text, out count);
            // The slider fraction is scaled by the owned count and truncated toward zero; for
            // example, 0.5 × 7 = 3.5 gives 3.
            saleCount = (int)(SldCurSelectCount.sliderValue * count);

            // The hero key is the item name with every occurrence of that marker text removed.
            BaseCharacter hero = BaseCharacter.CharacterList[CurSelectObject.baseItem.name.Replace("将魂", string.Empty)];

            if (hero != null) {
                // Price is per-sale unit × star count × sale count in uint; for example, 10 × 2 ×
                // 3 = 60.
                uint temp = (uint)PurchasetMsg.Instance().SoulSale * (uint)hero.starNum * (uint)saleCount;
                TotalPrice.text = temp.ToString();
            }
            if (LbSaleCount != null) {
                LbSaleCount.text = saleCount.ToString();
            }
        }
    }

    // 选中格子回调事件
    private void OnSelectGrid()
    {
        SelectSoul(UICorpsGrid.CurGrid.UISoul);
    }

    // 选中将魂回调函数
    public void SelectSoul(UIHeroSoul uisoul)
    {
        // The panel is revealed only when no item was selected before, which in practice is the
        // first selection.
        if (CurSelectObject.baseItem == null && CurShowObject != null) {
            CurShowObject.SetActive(true);
        }

        // Only the item reference is replaced, so the same display component is reused for each
        // selection.
        CurSelectObject.baseItem = uisoul.baseItem;
    }

    // 出售将魂
    private void SaleSoul()
    {
        if (CurSelectObject == null || CurSelectObject.baseItem == null) {
            return;
        }

        // A zero count, such as one from an empty slider or an unparsable label, sends no request.
        if (saleCount <= 0) {
            return;
        }

        CharacterMsg.Instance().SubmitSaleSoul(CurSelectObject.baseItem.name, (ushort)saleCount);
    }

    // 将魂出售成功
    public void OnSaleSoul(string soulName)
    {
    }

    // 金币变化效果
    public static void PlayFx(uint pill)
    {
        GameObject rew = GameDate.Instance().InitGameObjWithZ("fx_dropNumber", GameDate.ResType.特效);
        // Writes the amount into the child named "number", wrapped in NGUI colour markup.
        rew.transform.FindChild("number").GetComponent<UILabel>().text = "[01941A]+" + pill + "[-]";
        GameObject fx = GameDate.Instance().InitGameObjWithZ("UI-FX_DanLuShouQu", GameDate.ResType.特效, rew.transform);
        // The second effect is parented to the first, then shifted 50 units left of it.
        fx.transform.localPosition += new Vector3(-50, 0, 0);
    }
}
