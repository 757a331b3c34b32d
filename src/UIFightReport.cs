/*
 * Shows the result of a battle in panels loaded from the Report scene. Show loads that scene
 * additively and stores the battle type and report in statics. Each panel's Start keeps the panel
 * active only when its own type matches. It then fills in rewards, grade marks, heroes and pickups
 * from the report, or the defeat view when the report is null. A countdown later sends OnClick to
 * the panel's own object, and level-up effects for characters in the report play one after
 * another, each tween end starting the next.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/FightReport")]
public class UIFightReport : MonoBehaviour
{
    /// <summary>
    /// The battle type this panel handles; Start compares it with ShowType.
    /// </summary>
    public BaseStage.BATTLE_TYPE type;

    public UILabel LbExp;
    public UILabel LbMoney;
    public UILabel LbPill;
    public UILabel LbToken;
    public UILabel LbGold;
    public UILabel LbLevel;

    public UIGrid Grid;
    /// <summary>
    /// Grade marks, which UpdateUI switches on or off from CurReport.mark.
    /// </summary>
    public UISprite[] SptMarks = new UISprite[3];

    public UIItem PrefabPickup;
    public UIHeroSoul PrefabHeroSoul;

    public GameObject SuccessfulObject;
    public GameObject FaildObject;
    public GameObject DeathObject;

    public UICharacter[] Heros = new UICharacter[3];
    public UICharacter MM;

    /// <summary>
    /// Exps[0] to Exps[2] pair with the Heros cards, and Exps[3] pairs with MM.
    /// </summary>
    public UILabel[] Exps = new UILabel[4];

    public Transform LvUpAnchor;
    /// <summary>
    /// Seconds before the automatic OnClick. This is applied only on the panel whose type matches
    /// ShowType.
    /// </summary>
    public float AutoClosedTime = 10f;
    public GameObject ItemList;
    private float mCurTime;
    private bool bShowLvUp;

    /// <summary>
    /// Index of the lvUpNpces entry currently shown; it is -1 before the first effect.
    /// </summary>
    private int curNum = -1;

    /// <summary>
    /// These are static so that Show can set them before the Report scene's panels run Start.
    /// </summary>
    public static FightReport CurReport {get;set;}
    public static BaseStage.BATTLE_TYPE ShowType {get;set;}
    private void Start()
    {
        // Start runs to its end even on a panel it has just deactivated, so UpdateUI fills every
        // panel. Only the matching panel starts a countdown, because mCurTime stays 0 on the
        // others.
        if (type == ShowType)
        {
            mCurTime = AutoClosedTime;
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
        UpdateUI();
    }
    private void OnDestroy()
    {
        
    }

    private void Update()
    {
        // Counts down only while positive. Once the value falls below zero, OnClick is sent a
        // single time and the countdown stops, since mCurTime is now negative. A value that lands
        // exactly on zero stops without sending.
        if (mCurTime > 0f)
        {
            mCurTime -= Time.deltaTime;
            if (mCurTime < 0f)
            {
                UICamera.Notify(gameObject, "OnClick", true);
            }
        }
    }
    private void UpdateUI()
    {

        // A null report means the defeat view. If the hero in the first formation slot is found,
        // the death panel is shown; if not, OnClick is sent at once.
        if (CurReport == null)
        {
            string heroId = Mansion.Main.Formation[0];
            InstCharacter lead = Mansion.Main.GetHero(heroId);
            if (lead != null)
            {
                if (DeathObject != null && !DeathObject.activeInHierarchy)
                {
                    DeathObject.SetActive(true);
                }
                if (FaildObject != null && FaildObject.activeInHierarchy)
                {
                    FaildObject.SetActive(false);
                }
            }
            else
            {
                UICamera.Notify(gameObject, "OnClick", true);
            }
            if (SuccessfulObject != null && SuccessfulObject.activeInHierarchy)
            {
                SuccessfulObject.SetActive(false);
            }
        }
        else
        {
            if (DeathObject != null && DeathObject.activeInHierarchy)
            {
                DeathObject.SetActive(false);
            }
            if (FaildObject != null && FaildObject.activeInHierarchy)
            {
                FaildObject.SetActive(false);
            }
            if (SuccessfulObject != null && !SuccessfulObject.activeInHierarchy)
            {
                SuccessfulObject.SetActive(true);
            }

            for (int i = 0; i < SptMarks.Length; ++i)
            {
                if (SptMarks[i] != null)
                {
                    // Marks light from index 0 up to Length minus mark. With three marks, mark 0
                    // lights all three, mark 1 lights indices 0 and 1, mark 2 lights index 0 only,
                    // and 3 or more lights none.
                    if ((int)CurReport.mark < SptMarks.Length - i)
                    {//显示
                        if (!SptMarks[i].enabled)
                        {
                            SptMarks[i].enabled = true;
                        }
                    }
                    else
                    {//隐藏
                        if (SptMarks[i].enabled)
                        {
                            SptMarks[i].enabled = false;
                        }
                    }
                }
            }

            if (LbExp != null)
            {
                LbExp.text = CurReport.expHost.ToString();
            }
            if (LbMoney != null)
            {
                LbMoney.text = CurReport.money.ToString();
            }
            if (LbPill != null)
            {
                LbPill.text = CurReport.pill.ToString();
            }
            if (LbToken != null)
            {
                LbToken.text = CurReport.token.ToString();
            }
            if (LbGold != null)
            {
                LbGold.text = CurReport.gold.ToString();
            }
            if (LbLevel != null)
            {
                // The level label shows CurReport.level minus one, so a level of 5 is shown as 4.
                LbLevel.text = (CurReport.level - 1).ToString();
            }

            // Hero cards are packed: empty formation slots are skipped and each filled slot takes
            // the next free card. For a formation of a, empty, c, card 0 shows a, card 1 shows c
            // and card 2 stays hidden. Card i is hidden on pass i, never after it has been filled,
            // so cards once shown stay shown. Every hero gets the same exp text.
            int number = 0;
            for (int i = 0; i < Heros.Length; ++i)
            {
                if (Heros[i] != null)
                {
                    Heros[i].gameObject.SetActive(false);
                }
                if (string.IsNullOrEmpty(Mansion.Main.Formation[i]))
                {
                    continue;
                }

                InstCharacter inst = Mansion.Main.GetHero(Mansion.Main.Formation[i]);
                if (Heros[number] != null)
                {
                    Heros[number].InstChar = inst;
                    Heros[number].gameObject.SetActive(true);
                }

                if (Exps[number] != null)
                {
                    Exps[number].text = "+" + CurReport.exp.ToString();
                }

                ++number;
            }
            // MM shows the first entry of MMFormation and uses Exps[3]. An empty list or a null
            // first entry hides it.
            if (MM != null)
            { 
                if(Mansion.Main.MMFormation.Count >0 && Mansion.Main.MMFormation[0]!=null)
                {
                     MM.InstChar = Mansion.Main.MMFormation[0];
                     MM.gameObject.SetActive(true);
                     if(Exps[3] !=null)
                     { 
                        Exps[3].text = "+" + CurReport.exp.ToString();
                     }
                 }
                 else
                 {
                     MM.gameObject.SetActive(false);
                 }
            }
            ShowPickupItems();
        }
    }

    /// <summary>
    /// 清空物品栏
    /// </summary>
    private void ClearGrid()
    {
        // Destroy is deferred to the end of the frame, so the children stay in place and the index
        // loop visits each one. DetachChildren then unparents them all at once, so the following
        // Reposition does not include them.
        for (int i = 0; i < Grid.transform.childCount; ++i)
        {
            Object.DestroyObject(Grid.transform.GetChild(i).gameObject);
        }
        Grid.transform.DetachChildren();
    }
    /// <summary>
    /// 过场动画迟后，显示物品栏
    /// </summary>
    private void ShowItem()
    {
        // With no pickups, the item list is hidden. If any characters levelled up, the countdown
        // is reset to two seconds per character before their effects start, so three entries give
        // six seconds; with no level-ups, OnClick is sent at once. With pickups, the list is
        // simply shown.
        if (CurReport.pickupItems.Count == 0)
        {
            if (ItemList != null && ItemList.activeInHierarchy)
            {
                ItemList.SetActive(false);
            }
            if (CurReport.lvUpNpces.Count > 0)
            {
                mCurTime = 2 * CurReport.lvUpNpces.Count;
                ShowLvUp();
            }
            else
            {
                //发送关闭消息
                UICamera.Notify(gameObject, "OnClick", true);
            }

        }
        else
        {
            if (ItemList != null && !ItemList.activeInHierarchy)
            {
                ItemList.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Rebuilds the pickup grid from CurReport.pickupItems, skipping rewards whose name is not in
    /// BaseItem.ItemList. Both prefabs need a child named NUMBER that carries a UILabel.
    /// </summary>
    private void ShowPickupItems()
    {
        if (Grid == null || PrefabPickup == null)
        {
            return;
        }

        ClearGrid();

        foreach (FightReport.RewardInfo reward in CurReport.pickupItems)
        {
            BaseItem item = null;
            if (!BaseItem.ItemList.TryGetValue(reward.name, out item)) continue;

            if (item.itemType == BaseItem.ITEM_TYPE.将魂)
            {
                GameObject itemObj = Instantiate(PrefabHeroSoul.gameObject) as GameObject;
                itemObj.name = reward.name;
                itemObj.transform.parent = Grid.transform;
                itemObj.transform.localPosition = new Vector3(0f, 0f, 0f);
                itemObj.transform.localScale = new Vector3(1f, 1f, 1f);
                UIHeroSoul instSoul = itemObj.GetComponent<UIHeroSoul>();
                instSoul.baseItem = item;
                UILabel lbNumber = itemObj.transform.Find("NUMBER").GetComponent<UILabel>();
                // The count label is written only for counts above one: 3 gives X3, while 1 leaves
                // the label blank.
                if (reward.count > 1)
                {
                    lbNumber.text = "X" + reward.count.ToString();
                }
                else
                {
                    lbNumber.text = string.Empty;
                }
            }
            else
            {
                GameObject itemObj = Instantiate(PrefabPickup.gameObject) as GameObject;
                itemObj.name = reward.name;
                itemObj.transform.parent = Grid.transform;
                itemObj.transform.localPosition = new Vector3(0f, 0f, 0f);
                itemObj.transform.localScale = new Vector3(1f, 1f, 1f);
                UIItem instItem = itemObj.GetComponent<UIItem>();
                instItem.baseItem = item;
                UILabel lbNumber = itemObj.transform.Find("NUMBER").GetComponent<UILabel>();
                if (reward.count > 1)
                {
                    lbNumber.text = "X" + reward.count.ToString();
                }
                else
                {
                    lbNumber.text = string.Empty;
                }
                // Any UICharacter on the pickup row is switched off; only the UIItem is given
                // data.
                UICharacter c = itemObj.GetComponent<UICharacter>();
                if (c != null)
                {
                    c.enabled = false;
                }
            }
        }
        Grid.Reposition();
    }

    /// <summary>
    /// Starts the chain at the first entry. Without LvUpAnchor, no effect plays.
    /// </summary>
    private void ShowLvUp()
    {
        if (LvUpAnchor == null)
        { return; }
        curNum = -1;
        PlayLvUpFx();
    }


    /// <summary>
    /// Advances curNum and plays one effect for the first non-empty entry from curNum on. The id is
    /// looked up as a hero and, failing that, as a servant, whose model is shown at 0.8 scale. The
    /// first TweenPosition in group 10 is set to call this method again when it ends, so entries
    /// play one at a time. With two entries, ShowLvUp plays entry 0, its tween plays entry 1, and
    /// the next call finds curNum 2 and stops; without such a tween, the chain ends after one
    /// effect.
    /// </summary>
    private void PlayLvUpFx()
    {
        curNum++;
        if (curNum >= CurReport.lvUpNpces.Count)
        {
            return;
        }

        for (int tempNum = curNum; tempNum < CurReport.lvUpNpces.Count; tempNum++)
        {
            if (string.IsNullOrEmpty(CurReport.lvUpNpces[tempNum])) continue;
            InstCharacter inst = Mansion.Main.GetHero(CurReport.lvUpNpces[tempNum]);
            bool isServant = false;
            if (inst == null)
            {
                inst = Mansion.Main.GetServant(CurReport.lvUpNpces[tempNum]);
                isServant = true;
            }

            GameObject fxStars = GameDate.Instance().InitGameObjWithZ("JiangLingLvUp", GameDate.ResType.特效, LvUpAnchor);
            fxStars.SetActive(true);
            Transform anchor = fxStars.transform.FindChild("Anchor");
            GameObject hero = GameDate.Instance().InitGameObjWithZ(inst.bsc.name, GameDate.ResType.角色, anchor);
            if (isServant)
            {
                hero.transform.localScale = new Vector3(0.8f, 0.8f, hero.transform.localScale.z);
            }
            anchor.FindChild("Lv").GetComponent<UILabel>().text = "LV  " + inst.Lv.ToString();

            UITweener[] animations = fxStars.GetComponentsInChildren<TweenPosition>();
            for (int i = 0; i < animations.Length; ++i)
            {
                if (animations[i].tweenGroup != 10)
                {
                    continue;
                }
                animations[i].eventReceiver = gameObject;
                animations[i].callWhenFinished = "PlayLvUpFx";
                break;
            }
            break;
        }
    }
    /// <summary>
    /// The statics are set right after the load call. The panels read them in Start, so they must
    /// be in place before the Report scene's objects start.
    /// </summary>
    public static void Show(BaseStage.BATTLE_TYPE type, FightReport report)
    {
        Application.LoadLevelAdditive("Report");
        ShowType = type;
        CurReport = report;
    }
}
