/*
 * Runs the panel for a PvP match against one defender. It shows the defender's stats from the
 * static instDefendInfo, adds up the money and gold of the items chosen in two store lists, and
 * keeps a revenge list built from Mansion.Main.pvpSystemInfo. Labels are refreshed on every frame,
 * and the revenge rows are rebuilt whenever the enemy count changes. A fight start needs both
 * guard and hero data, so StartFight either submits at once or sets mbWaitStartPVP, and Update
 * finishes the start later. AddSpoof and RemoveSpoof keep at most one GridSpoof row per item name,
 * and AddBet swaps the thief marker under AnchorThief.
 */
using System;
using UnityEngine;

[AddComponentMenu("MM/ShareUI/PvPDefendInfo")]
public class UIPvPDefendInfo : MonoBehaviour
{
    public static UIPvPDefendInfo Instance;

    public UILabel LbName;
    public UILabel LbDefendLv;
    public UILabel LbDefendCount;
    public UILabel LbFloorCount;
    public UILabel LbPill;
    public UILabel LbMoney;
    public UILabel LbTime;
    public UILabel LbChangeSpend;

    /// <summary>
    /// Static, so it outlives the panel; Start requests a list only while it is still null, and
    /// UpdateUI draws nothing until it is set.
    /// </summary>
    public static PvPDefendInfo instDefendInfo { get; set; }

    // pvp/revenge
    public UIStoreList SpoofItemList;
    public UIStoreList BetItemList;
    public UILabel LbDefenderName;
    public UILabel LbTotalMoney;
    public UILabel LbTotalGold;
    public UIGrid GridSpoof;
    public UIPvPShowSpoof PrefabSpoof;
    public Transform AnchorThief;
    public GameObject PrefabThiefSelect;
    public GameObject PrefabThiefUnselect;

    /// <summary>
    /// Chooses which of SearchObject and RevengeObject UpdateUI keeps active.
    /// </summary>
    public static bool IsRevenge { get; set; }
    public GameObject SearchObject;
    public GameObject RevengeObject;

    public UIGrid GridRegevenge;
    public UIRevengeInfo PrefabRegevenge;

    /// <summary>
    // 下列对象仅用于存放加载过的数据
    /// </summary>
    private GameObject mThiefSelect;
    /// <summary>
    /// Holds, with mThiefSelect, the marker made by AddBet, so a later call can destroy the marker
    /// of the opposite kind.
    /// </summary>
    private GameObject mThiefUnselect;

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
        if (instDefendInfo == null)
        {
            UpdateDefendInfo();
        }
	}

    /// <summary>
    /// Set by StartFight when guard or hero data is missing, and cleared once Update has submitted
    /// the start.
    /// </summary>
    private bool mbWaitStartPVP = false;
	void Update()
    {
        if (instDefendInfo != null && LbName != null && !instDefendInfo.mansionName.Equals(LbName.text))
        {
            UpdateUI();
        }

        // Guards must arrive first; while guards exist but the hero list is empty, the hero
        // request is sent again on each frame until CharacterList fills.
        if (mbWaitStartPVP && BaseCharacter.GuardList.Count > 0)
        {
            if (BaseCharacter.CharacterList.Count > 0)
            {
                FightMsg.Instance().SubmitPVPStart(GetPvPAttackerInfo());
                mbWaitStartPVP = false;
            }
            else 
            {
                CharacterMsg.Instance().SubmitGetNpcHero();
            }
        }

        UpdateUI();
        UpdateRevenge();
    }

    private void UpdateUI()
    {
        if (instDefendInfo == null)
        {
            return;
        }
        if (LbName != null)
        {
            LbName.text = instDefendInfo.mansionName;
        }

        if (LbDefendLv != null)
        {
            LbDefendLv.text = instDefendInfo.defendLv.ToString();
        }

        if (LbFloorCount != null)
        {
            LbFloorCount.text = instDefendInfo.floorCount.ToString();
        }

        if (LbDefendCount != null)
        {
            LbDefendCount.text = instDefendInfo.defendCount.ToString();
        }

        if (LbPill != null)
        {
            LbPill.text = instDefendInfo.pill.ToString();
        }

        if (LbMoney != null)
        {
            LbMoney.text = instDefendInfo.money.ToString();
        }
        if (LbTime != null)
        {
            // The duration is shown followed by the minutes suffix.
            LbTime.text = instDefendInfo.duration.ToString() + "分钟";
        }

        if (LbChangeSpend != null)
        {
            LbChangeSpend.text = instDefendInfo.changeGold.ToString();
        }

        // pvp/revenge
        if (IsRevenge)
        {
            if (SearchObject != null && SearchObject.activeInHierarchy)
            {
                SearchObject.SetActive(false);
            }

            if (RevengeObject != null && !RevengeObject.activeInHierarchy)
            {
                RevengeObject.SetActive(true);
            }
        }
        else 
        {
            if (SearchObject != null && !SearchObject.activeInHierarchy)
            {
                SearchObject.SetActive(true);
            }

            if (RevengeObject != null && RevengeObject.activeInHierarchy)
            {
                RevengeObject.SetActive(false);
            }
        }
        
        if (LbDefenderName != null)
        {
            LbDefenderName.text = instDefendInfo.mansionName;
        }
        
        if (LbTotalMoney != null)
        {
            // Both totals are uint sums in which a missing list counts as zero; for example, spoof
            // money 300 plus bet money 200 shows 500.
            uint money = 0;
            if (SpoofItemList != null)
            {
                money += SpoofItemList.TotalMoney;
            }

            if (BetItemList != null)
            {
                money += BetItemList.TotalMoney;
            }

            LbTotalMoney.text = money.ToString();
        }
        
        if (LbTotalGold != null)
        {
            uint gold = 0;
            if (SpoofItemList != null)
            {
                gold += SpoofItemList.TotalGold;
            }

            if (BetItemList != null)
            {
                gold += BetItemList.TotalGold;
            }

            LbTotalGold.text = gold.ToString();
        }
    }

    private void UpdateRevenge()
    {
        // Nothing is built until pvpSystemInfo has arrived.
        if (Mansion.Main.pvpSystemInfo == null || GridRegevenge == null)
        {
            return;
        }
        // The revenge list rebuilds only when the enemy count differs from the child count, and
        // old rows are removed first, so a change in count leaves one full set.
        if (Mansion.Main.pvpSystemInfo.enemies.Count == GridRegevenge.transform.childCount)
        {
            return;
        }

        for (int i = GridRegevenge.transform.childCount - 1; i >= 0; i--)
        {
            Transform oldRow = GridRegevenge.transform.GetChild(i);
            // Detached before the deferred Destroy, so Reposition at the end of this method sees
            // only the new rows.
            oldRow.parent = null;
            GameObject.Destroy(oldRow.gameObject);
        }

        int index = 0;
        foreach (string str in Mansion.Main.pvpSystemInfo.enemies)
        {
            GameObject obj = GameObject.Instantiate(PrefabRegevenge.gameObject) as GameObject;
            // "D2" pads the index to two digits, so enemy 3 named "abc" becomes "03abc", and the
            // name sort keeps enemy order for up to 100 rows.
            obj.name = index.ToString("D2") + str;
            index++;
            obj.transform.parent = GridRegevenge.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);

            UIRevengeInfo revengeInfo = obj.GetComponent<UIRevengeInfo>();
            if (revengeInfo != null && revengeInfo.LbName != null)
            {
                revengeInfo.LbName.text = str;
            }
        }
        GridRegevenge.sorted = true;
        GridRegevenge.Reposition();
    }

    /// <summary>
    /// Builds the start request from the defender's name, each spoof item's name with its current
    /// buy count, and each bet item's name only.
    /// </summary>
    private PvPAttackerInfo GetPvPAttackerInfo()
    {
        PvPAttackerInfo info = new PvPAttackerInfo();

        // Reached only after StartFight has checked instDefendInfo, because mbWaitStartPVP is set
        // only past that check.
        info.defenderName = instDefendInfo.mansionName;
        if (SpoofItemList != null)
        {
            foreach (UIStoreItem item in SpoofItemList.mStoreItemList)
            {
                FightResult.PickInfo pick;
                pick = new FightResult.PickInfo();
                pick.name = item.InstItem.name;
                // The count is narrowed to a byte, so only the low 8 bits are sent: a count of 300
                // becomes 44.
                pick.count = (byte)item.CurBuyCount;
                info.spoofItems.Add(pick);
            }
        }

        if (BetItemList != null)
        {
            foreach (UIStoreItem item in BetItemList.mStoreItemList)
            {
                info.betItems.Add(item.InstItem.name);
            }
        }

        return info;
    }

    private void StartFight()
    {
        if (instDefendInfo == null)
        {
            return;
        }

        // Without guard or hero data the start is deferred, and Update completes it once the guard and
        // hero requests have filled in.
        if (BaseCharacter.GuardList.Count > 0 && BaseCharacter.CharacterList.Count > 0)
        {
            FightMsg.Instance().SubmitPVPStart(GetPvPAttackerInfo());
        }
        else
        {
            mbWaitStartPVP = true;
            // Only the guard request is sent here; Update asks for heroes once guards are present.
            if (BaseCharacter.GuardList.Count == 0)
            {
                CharacterMsg.Instance().SubmitGetNpcGuard();
            }
        }
    }

    private void ChangePVP()
    {
        FightMsg.Instance().SubmitPVPGetList();
    }

    private void UpdateDefendInfo()
    {
        FightMsg.Instance().SubmitPVPUpdateList();
    }

    private void FightReady()
    {
        // The PvP store list is requested only while StoreData.PvPList is empty, so repeated calls
        // send nothing more.
        if (StoreData.PvPList.Count == 0)
        {
            // 上架逻辑
            PurchasetMsg.Instance().SubmitStoreListPVP();
        }
    }

    // 防守策略/押注
    public void AddSpoof(UIPvPStoreItem item)
    {
        if (GridSpoof == null || PrefabSpoof == null)
        {
            return;
        }

        if (item.StoreItem.LbName == null)
        {
            return;
        }

        // The row is looked up by the item's label text and also named with it, so adding the same
        // item twice leaves a single row.
        Transform tempTrans = GridSpoof.transform.FindChild(item.StoreItem.LbName.text);
        if (tempTrans == null)
        {
            GameObject obj = GameObject.Instantiate(PrefabSpoof.gameObject) as GameObject;
            obj.name = item.StoreItem.LbName.text;
            obj.transform.parent = GridSpoof.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);
            UIPvPShowSpoof spoof = obj.GetComponent<UIPvPShowSpoof>();
            if (spoof != null)
            {
                spoof.StoreItem = item.StoreItem;
            }

            GridSpoof.sorted = true;
            GridSpoof.Reposition();
        }
    }

    public void RemoveSpoof(string name)
    {
        if (GridSpoof == null || PrefabSpoof == null)
        {
            return;
        }

        // An empty name is ignored; otherwise the grid is laid out again whether or not a row was
        // found.
        if (name.Equals(string.Empty))
        {
            return;
        }

        Transform tempTrans = GridSpoof.transform.FindChild(name);
        if (tempTrans != null)
        {
            GameObject.DestroyObject(tempTrans.gameObject);
        }
        GridSpoof.sorted = true;
        GridSpoof.Reposition();
    }

    public void AddBet(bool bSelected)
    {
        if (AnchorThief == null || PrefabThiefSelect == null)
        {
            return;
        }

        // A selected bet destroys the unselected marker and adds a selected one under AnchorThief,
        // and a deselected bet does the reverse; only the scale is reset, not the position.
        if (bSelected)
        {
            if (mThiefUnselect != null)
            {
                mThiefUnselect.SetActive(false);
                GameObject.DestroyObject(mThiefUnselect);
            }

            GameObject obj = GameObject.Instantiate(PrefabThiefSelect) as GameObject;
            obj.transform.parent = AnchorThief;
            obj.transform.localScale = new Vector3(1, 1, 1);
            mThiefSelect = obj;
        }
        else 
        {
            if (mThiefSelect != null)
            {
                mThiefSelect.SetActive(false);
                GameObject.DestroyObject(mThiefSelect);
            }

            GameObject obj = GameObject.Instantiate(PrefabThiefUnselect) as GameObject;
            obj.transform.parent = AnchorThief;
            obj.transform.localScale = new Vector3(1, 1, 1);
            mThiefUnselect = obj;
        }
    }
}
