/*
 * Drives one pickable or interactive map object. Start sets it up by its NPC type. A click or a
 * direct Collect call applies the type's effect through NpcWork and flies a pick-up effect toward
 * a HUD target with a TweenPosition. The tween's finish message calls DestoryNpc, which settles
 * quest and item results. The work and canbedestory flags carry this sequence across frames, and
 * Update removes the parent once both are set and the spawned effect is gone. Orbs listen to the
 * room's EnemyDieEvent, so one broadcast recolours every live orb, steered by the static
 * changeSameColor flag.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class NpcLogic : MonoBehaviour
{
    /// <summary>
    /// Effect spawned under the parent when collected; if it has a TweenPosition, that tween
    /// carries the fly animation instead of the parent's.
    /// </summary>
    public GameObject FxObjPick;
    /// <summary>
    /// Effect spawned under the parent in Start; orb colouring also sets the TweenColor children of
    /// this object.
    /// </summary>
    public GameObject FxSelf;
    /// <summary>
    /// Instance spawned by Collect; Update waits for it to be gone before destroying the parent.
    /// </summary>
    private GameObject FxInst;
    private GuarderLogic hero;

    public bool AutoCollectAtLeave = false;
    public enum FlyTarget
    {
        /// <summary>
        /// Where the pick-up effect flies; Collect turns most of these into a scene position, and
        /// NpcWork overrides it for 血值 and the coin types.
        /// </summary>
        主将, 副将栏, 道具栏, 姿态栏, 大门, 盒子
    }
    public FlyTarget FxFlyTarget = FlyTarget.主将;
    /// <summary>
    /// Set by Collect after NpcWork has run; it then blocks further clicks and any second NpcWork
    /// pass.
    /// </summary>
    private bool work = false;
    /// <summary>
    /// Set at the end of DestoryNpc, or at once by Collect when no tween exists; Update needs it
    /// before removing the parent.
    /// </summary>
    private bool canbedestory = false;
    private bool m_IsBorn = false;
    private TweenPosition twps = null;
    private TweenPosition twpsParent = null;
    /// <summary>
    /// End point of the flight in the local space of the object it was read from; PlayPickUpFx
    /// reuses its x and y.
    /// </summary>
    private Vector3 FlyTargetPos;
    public bool Islock = false;
    /// <summary>
    /// Data of the NPC this object shows; when it is null, Start returns before any type-specific
    /// setup.
    /// </summary>
    public AssignLiving InstNpc
    {
        get;
        set;
    }
    private void Awake()
    {
        m_IsBorn = true;
    }
    // Use this for initialization
    void Start()
    {
        work = false;
        canbedestory = false;
        // FxSelf is spawned before the null check, so it appears even when InstNpc is unset.
        if (FxSelf != null)
            GameDate.Instance().InitGameObjWithZ(FxSelf, transform.parent);
        if (InstNpc == null)
            return;
        GameObject obj = GameObject.Find("ObjHero");
        if (obj != null)
        {
            hero = obj.GetComponent<GuarderLogic>();
        }
        // Orbs start in the colour of their name and re-roll on each EnemyDieEvent; DestoryNpc
        // removes this handler again.
        if (InstNpc.type == BaseStage.NPC_TYPE.宝珠 && FxSelf!=null)
        {
            initBaoZhuColor();
            Room.Instance().EnemyDieEvent += RandomSwitchBaoZhuColor;
        }
        else if (InstNpc.type == BaseStage.NPC_TYPE.机关 && !Room.Instance().assignMode)
        {
            // A trap fires its item effect on the parent right away, shows a hit effect if UseItem
            // succeeds, and hides this object; DestoryNpc then runs when the skill raises
            // CastFinishNull, so the trap is never clicked.
            itemLogic logic = new itemLogic();
            logic.item = InstNpc;
            if (logic.UseItem(transform.parent.gameObject))
            {
                GameDate.Instance().InitGameObjWithZ("FX_ZhongXianJing", GameDate.ResType.特效, transform.parent);
            }
            logic.skill.CastFinishNull += DestoryNpc;
            gameObject.SetActive(false);
        }
        else if (InstNpc.type == BaseStage.NPC_TYPE.障碍)
        {
            // Obstacles stay visible but lose their collider, so OnClick never reaches them.
            GetComponent<Collider>().enabled = false;
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        // Unity compares a destroyed object equal to null, so this fires only after the spawned
        // effect is gone and both flags are set.
        if (FxInst == null && work && canbedestory)
        {
            PlayPickUpFx();
            Destroy(transform.parent.gameObject);
        }
    }
    void PlayPickUpFx()
    {
        // Only the 姿态栏 and 盒子 targets get an arrival effect; it is placed under Panel_bg at the
        // target's x and y and keeps its own z.
        if (FxFlyTarget == FlyTarget.姿态栏 || FxFlyTarget == FlyTarget.盒子)
        {
            GameObject Fx = GameDate.Instance().InitGameObjWithZ("UI-FX_PickUpOver01", GameDate.ResType.特效, GameObject.Find("Panel_bg").transform);
            Fx.transform.localPosition = new Vector3(FlyTargetPos.x, FlyTargetPos.y, Fx.transform.localPosition.z);
        }
    }
    /// <summary>
    /// Locking hides every UISprite on this object and disables the collider so it cannot be
    /// clicked; unlocking restores both.
    /// </summary>
    public void SetLock(bool enable){
        UISprite[] sprs = GetComponents<UISprite>();
        foreach (UISprite spr in sprs)
        {
            if (enable)
                spr.enabled = false;
            else
                spr.enabled = true;
        }
        Islock = enable;
        GetComponent<Collider>().enabled = !enable;
    }
    public void Collect()
    {
        // The effect is spawned before NpcWork because the 宝珠 case recolours FxInst.
        FxInst = GameDate.Instance().InitGameObjWithZ(FxObjPick, transform.parent);
        // NpcWork must run while work is still false, or its guard would return at once.
        NpcWork();
        if (FxInst != null)
            twps = FxInst.GetComponent<TweenPosition>();
        // With no tween on the effect, the parent's own TweenPosition moves the whole object using
        // absolute from and to values; in either case NGUI sends the DestoryNpc message to this
        // object when the tween finishes.
        if (twps == null)
        {
            twpsParent = transform.parent.GetComponent<TweenPosition>();
            if (twpsParent != null)
            {
                twpsParent.callWhenFinished = "DestoryNpc";
                twpsParent.eventReceiver = gameObject;
            }
        }
        else
        {
            twps.callWhenFinished = "DestoryNpc";
            twps.eventReceiver = gameObject;
            // The separate effect now carries the visual, so this object's sprites are hidden.
            UISprite[] sprs = GetComponents<UISprite>();
            for (int i = 0; i < sprs.Length; i++)
            {
                sprs[i].enabled = false;
            }
        }
        work = true;
        if (twps != null || twpsParent != null)
        {
            List<GuarderLogic> tmps = new List<GuarderLogic>();
            switch (FxFlyTarget)
            {
                // The target is the first hero returned by GetAvalibleHero; with none, the tween
                // keeps its previous end point.
                case FlyTarget.主将:
                    tmps = Room.Instance().GetAvalibleHero(1, true, false, false);
                    if (tmps.Count > 0)
                    {
                        FlyTargetPos = tmps[0].transform.localPosition;
                        // The effect is a child of the parent, so its end point is the target
                        // minus the parent's position: a target at (100, 50) with the parent at
                        // (30, 20) gives (70, 30).
                        if (twps != null)
                            twps.to = FlyTargetPos - transform.parent.localPosition;
                        else if (twpsParent != null)
                        {
                            twpsParent.from = transform.parent.localPosition;
                            twpsParent.to = FlyTargetPos;
                        }
                    }
                    break;
                case FlyTarget.姿态栏:
                    // Only the effect tween is redirected here; a parent tween keeps its
                    // configured end point.
                    FlyTargetPos = GameObject.Find("BattleStateAnchor").transform.localPosition;
                    if (twps != null)
                        twps.to = FlyTargetPos - transform.parent.localPosition;
                    break;
                case FlyTarget.道具栏:
                    FlyTargetPos = GameObject.Find("ItemTable").transform.localPosition;
                    if (twps != null)
                        twps.to = FlyTargetPos - transform.parent.localPosition;
                    else if (twpsParent != null)
                    {
                        twpsParent.from = transform.parent.localPosition;
                        twpsParent.to = FlyTargetPos;
                    }
                    break;
                case FlyTarget.大门:
                    FlyTargetPos = GameObject.Find("入口").transform.localPosition;
                    if (twps != null)
                        twps.to = FlyTargetPos - transform.parent.localPosition;
                    else if (twpsParent != null)
                    {
                        twpsParent.from = transform.parent.localPosition;
                        twpsParent.to = FlyTargetPos;
                    }
                    break;
                case FlyTarget.盒子:
                    // The box's position is taken one level up by adding its parent's offset; if
                    // the box is not found, FlyTargetPos keeps its last value.
                    var box = GameObject.Find("Down-BOX");
                    if(box!=null)
                        FlyTargetPos = box.transform.localPosition + box.transform.parent.localPosition;
                    if (twps != null)
                        twps.to = FlyTargetPos - transform.parent.localPosition;
                    else if (twpsParent != null)
                    {
                        twpsParent.from = transform.parent.localPosition;
                        twpsParent.to = FlyTargetPos;
                    }
                    break;
            }
            // After the target is set, either tween path adds -200 to the end point's z; x and y
            // are unchanged.
            Vector3 offset = new Vector3(0f,0f,-200f);
            if (twps != null)
            {
                twps.enabled = true;
                twps.to = twps.to + offset;
            }
            else if (twpsParent != null)
            {
                twpsParent.enabled = true;
                twpsParent.to = twpsParent.to + offset;
            }
        }
        else
            canbedestory = true;

        // The parent's scale tween runs whether or not a position tween was found.
        TweenScale ts = transform.parent.GetComponent<TweenScale>();
        if (ts != null)
            ts.enabled = true;
    }
    //触碰并拾取Npc时
    void OnClick()
    {
        // OnClick is NGUI's click message; once work is set, repeated clicks do nothing.
        if (work)
            return;
        // When CheckItemFull reports true for this pick-up's name, error 9086 is shown and nothing
        // is collected.
        if (InstNpc.actType == BaseStage.ACTION_TYPE.拾取 && Room.Instance().CheckItemFull(InstNpc.StructionName))
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9086);
            return;
        }
        switch (InstNpc.actType)
        {
            case BaseStage.ACTION_TYPE.拾取:
                // 魂魄 and 宝珠 are added later in DestoryNpc, after the quest has decided the
                // outcome.
                if (InstNpc.type != BaseStage.NPC_TYPE.魂魄 && InstNpc.type != BaseStage.NPC_TYPE.宝珠)
                    Room.Instance().AddItem(InstNpc);
                break;
            case BaseStage.ACTION_TYPE.交互:
                break;
        }
        Collect();
    }
    /// <summary>
    /// Applies the NPC's effect once; any call made after Collect has set work returns at once.
    /// </summary>
    void NpcWork()
    {
        if (InstNpc == null || work)
            return;
        ushort value = 0;
        ushort value2 = 0;
        ushort effTime = 5;
        //金币掉落数量根据关卡不同调整
        value2 = (ushort)BaseStage.GetMoney(Assign.Instance().CurStagte.stage.lv);
        switch (InstNpc.type)
        {
            case BaseStage.NPC_TYPE.血值:
                var tmps = Room.Instance().GetAvalibleHero(1, true, false, false);
                if (tmps.Count > 0)
                {
                    // Heals the first hero by a tenth of max life, truncated: max 1234 heals 123.
                    tmps[0].Recover((ushort)(tmps[0].attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) * 0.1));
                }
                FxFlyTarget = FlyTarget.主将;
                break;
            case BaseStage.NPC_TYPE.金币:
            case BaseStage.NPC_TYPE.大金币:
                // GainGold returns the amount actually used; a 大金币 is worth five times that, and
                // the compound multiply narrows back to ushort, so a product over 65535 wraps.
                value2 = (ushort)Room.Instance().GainGold(value2);
                if (InstNpc.type == BaseStage.NPC_TYPE.大金币)
                    value2 *= 5;
                Room.Instance().FightResult.money += value2;
                var fxmoney = GameDate.Instance().InitGameObjWithZ("fx_coin", GameDate.ResType.特效, transform.parent);
                // The coin effect's first child shows the amount in its label.
                fxmoney.transform.GetChild(0).GetComponentInChildren<UILabel>().text = value2.ToString(); ;
                FxFlyTarget = FlyTarget.盒子;
                break;
            case BaseStage.NPC_TYPE.机关:
                var tmps2 = Room.Instance().GetAvalibleHero(1, true, false, false);
                if (tmps2.Count > 0)
                {
                    // A trap deals 5% of the first hero's max life as 真实 damage, truncated: max
                    // 1234 deals 61.
                    tmps2[0].Hurt((ushort)(tmps2[0].attribute.attribute.GetMaxValue(BaseCharacter.ATTI_TYPE.生命) * 0.05),BaseEquip.TYPE.真实,string.Empty, false, null);
                    GameDate.Instance().InitGameObjWithZ("FXLunPan_PickupSkull01Hit", GameDate.ResType.特效, tmps2[0].transform.FindChild("Fx_Anchor"));
                }
                break;
            case BaseStage.NPC_TYPE.轮盘:
                transform.parent.GetComponent<ObjRandom>().StopRandom();
                transform.parent.FindChild("bg").gameObject.SetActive(false);
                // The nested call still sees work as false, so the guard does not stop it.
                NpcWork();
                break;
            case BaseStage.NPC_TYPE.妹子:
                // With no existing entry the count starts at 0, so the first pick adds an entry
                // with count 1; the byte cast wraps 255 plus one to 0.
                byte count2 = 0;

                foreach(var tmpp in Room.Instance().PickItems)
                {
                    if (tmpp.name == "妹子")
                    {
                        count2 = tmpp.count;
                        // The break right after Remove keeps the foreach from advancing over a
                        // changed list. The entry is then added back with the count raised by
                        // one.
                        Room.Instance().PickItems.Remove(tmpp);
                        break;
                    }
                }
                FightResult.PickInfo value4;
                value4 = new FightResult.PickInfo();
                value4.count = (byte)(count2 + 1);
                value4.name = "妹子";
                Room.Instance().PickItems.Add(value4);
                break;

            case BaseStage.NPC_TYPE.令牌:
              byte count_ = 0;

                foreach (var tmpp in Room.Instance().PickItems)
                {
                    if (tmpp.name == "令牌")
                    {
                        count_ = tmpp.count;
                        // The same remove-and-break rule applies here, and the token count is
                        // raised by one.
                        Room.Instance().PickItems.Remove(tmpp);
                        break;
                    }
                }
                FightResult.PickInfo value5;
                value5 = new FightResult.PickInfo();
                value5.count = (byte)(count_ + 1);
                value5.name = "令牌";
                Room.Instance().PickItems.Add(value5);
                break;

            case BaseStage.NPC_TYPE.宝珠:
                // The fade starts from these tints, which differ from the base colours in
                // initBaoZhuColor except for blue; an unlisted name keeps white, and
                // SwitchBaoZhuColor then leaves the tweens alone.
                Color dstColor = Color.white;
                switch (InstNpc.StructionName)
                {
                    case "红宝珠":
                        dstColor = new Color((float)249 / 255, (float)81 / 255, (float)81 / 255);
                        break;
                    case "蓝宝珠":
                        dstColor = new Color((float)22 / 255, (float)97 / 255, (float)246 / 255);
                        break;
                    case "绿宝珠":
                        dstColor = new Color((float)81 / 255, (float)249 / 255, (float)81 / 255);
                        break;
                    case "黄宝珠":
                        dstColor = new Color((float)209 / 255, (float)219 / 255, (float)81 / 255);
                        break;
                }
                SwitchBaoZhuColor(FxInst, dstColor);
                break;
            case BaseStage.NPC_TYPE.万能宝珠:
                // Spawns a new orb at this NPC's index, typed 宝珠 and collected by picking, and
                // plays an appearance effect on it.
                BaseStage.NpcInfo info = new BaseStage.NpcInfo();
                info.name = "万能宝珠";
                info.type = BaseStage.NPC_TYPE.宝珠;
                info.action = BaseStage.ACTION_TYPE.拾取;
                AssignLiving living = Assign.Instance().CreatNpc(info);
                living.index = InstNpc.index;
                GameObject npc = Room.Instance().CreateNpc(living,true);
                GameDate.Instance().InitGameObjWithZ("FX_DaoJuChuXian", GameDate.ResType.特效, npc.transform);
                break;
            case BaseStage.NPC_TYPE.重置宝珠:
                // Fires the event that every live orb subscribed to in Start, so each one re-rolls
                // its colour.
                if (Room.Instance().EnemyDieEvent != null)
                {
                    Room.Instance().EnemyDieEvent();
                }
                break;
            case BaseStage.NPC_TYPE.同色宝珠:
                // Every orb handler in this one broadcast reads the static flag as true and takes
                // the same colour; it is cleared right after the call.
                changeSameColor = true;
                if (Room.Instance().EnemyDieEvent != null)
                {
                    Room.Instance().EnemyDieEvent();
                }
                changeSameColor = false;
                break;
            case BaseStage.NPC_TYPE.装备:
            case BaseStage.NPC_TYPE.将魂:
            case BaseStage.NPC_TYPE.护符:
            case BaseStage.NPC_TYPE.饰品:
            case BaseStage.NPC_TYPE.靴子:
            case BaseStage.NPC_TYPE.碎片:
                {    
                     // Gear merges into a PickItems entry of the same name with its count raised
                     // by one, or else gets a new entry with count 1; the return inside the loop
                     // leaves before the changed list is enumerated again.
                     FightResult.PickInfo item;
                    item = new FightResult.PickInfo();
                    item.name = InstNpc.StructionName;
                    item.count = 1;
                    foreach (FightResult.PickInfo tmp in Room.Instance().PickItems)
                    {
                        if (tmp.name == InstNpc.StructionName)
                        {
                            item.count = (byte)(tmp.count + 1);
                            Room.Instance().PickItems.Remove(tmp);
                            Room.Instance().PickItems.Add(item);
                            return;
                        }
                    }
                    Room.Instance().PickItems.Add(item);
                    return;
                }
            case BaseStage.NPC_TYPE.宝箱:
                // A chest takes its drop from the stage table by its own dropIndex; with no drop
                // nothing changes. Otherwise the chest sprite changes, the drop spawns at the
                // chest's index with its collider on, and its fall tween runs only in the 掉落物
                // group.
                GuarderLogic master = transform.parent.GetComponent<GuarderLogic>();
                BaseStage.NpcInfo dropItem = Assign.Instance().CurStagte.stage.GetDropInfo(master.attribute.dropIndex);
                if (dropItem != null)
                {
                    master.GetComponentInChildren<UISprite>().spriteName = "FX_BaoXiang02";
                    AssignLiving dropLiving = Assign.Instance().CreatNpc(dropItem);
                    dropLiving.index = master.attribute.index;
                    GameObject drop = Room.Instance().CreateNpc(dropLiving, true);
                    if (drop != null)
                    {
                        BoxCollider col = drop.GetComponentInChildren<BoxCollider>();
                        if (col != null)
                        {
                            col.enabled = true;
                        }
                        GameDate.Instance().InitGameObjWithZ("FX_DaoJuChuXian", GameDate.ResType.特效, drop.transform);
                        TweenPosition tp = drop.transform.FindChild("Sprite").GetComponent<TweenPosition>();
                        if (tp.tweenGroup == (int)TweenGroup.掉落物)
                        {
                            tp.enabled = true;
                        }
                        TweenScale ts = drop.GetComponentInChildren<TweenScale>();
                        ts.enabled = true;
                    }  
                }
                break;
        }
    }
    
    /// <summary>
    /// Reached through the tween finish message set up by Collect, or through the trap skill's
    /// CastFinishNull.
    /// </summary>
    void DestoryNpc()
    {
        PlayPickUpFx();
        switch (InstNpc.actType)
        {
            case BaseStage.ACTION_TYPE.拾取:
                if (InstNpc.type == BaseStage.NPC_TYPE.魂魄)
                {
                    QuestLogic.QuestItem quest_items = new QuestLogic.QuestItem();
                    // StructionName holds a quest name and a marker separated by '#'; the marker's
                    // first character code minus 8544, plus one, becomes the value, so code 8546
                    // gives 3. Both Split calls need a '#' followed by at least one character.
                    quest_items.name = InstNpc.StructionName.Split('#')[0];
                    char ch = InstNpc.StructionName.Split('#')[1][0];
                    quest_items.Value = (ch-8544)+1;
                    QuestLogic.Result result_item = QuestLogic.Instance().AddQuistItem(quest_items);
                    // On 完成 the item is added, the bar is cleared and the parent destroyed, then
                    // the method returns without setting canbedestory because the object is
                    // already going away.
                    switch (result_item)
                    {

                        case QuestLogic.Result.成功:
                            Room.Instance().AddItem(InstNpc);
                            break;
                        case QuestLogic.Result.失败:
                            Room.Instance().ClearItem(true);
                            Room.Instance().AddItem(InstNpc);
                            break;
                        case QuestLogic.Result.完成:
                            GameDate.Instance().InitGameObjWithZ("FX_ZhengFuDaCheng", GameDate.ResType.特效, GameObject.Find("Panel1").transform);
                            Room.Instance().AddItem(InstNpc);
                            Room.Instance().ClearItem(true);
                            Destroy(transform.parent.gameObject);
                            return;  
                    }
                }
                if (InstNpc.type == BaseStage.NPC_TYPE.宝珠)
                {
                    //Task 总计拾取宝珠数量、
                    Room.Instance().EnemyDieEvent -= RandomSwitchBaoZhuColor;
                    QuestLogic.QuestItem quest = new QuestLogic.QuestItem();
                    quest.name = InstNpc.StructionName;
                    // Each colour adds its own weight to the quest: 1, 10, 100 or 1000; an
                    // unlisted name leaves Value at its default.
                    switch (InstNpc.StructionName)
                    {
                        case "红宝珠":
                            quest.Value = 1;
                            break;
                        case "蓝宝珠":
                            quest.Value = 10;
                            break;
                        case "绿宝珠":
                            quest.Value = 100;
                            break;
                        case "黄宝珠":
                            quest.Value = 1000;
                            break;
                    }
                    QuestLogic.Result result_ = QuestLogic.Instance().AddQuistItem(quest);
                    // On completion the gift is shown as a dropping number, the bar is cleared
                    // with false, and the parent is destroyed at once.
                    if (result_ == QuestLogic.Result.完成)
                    {
                        Transform p = GameObject.Find("Panel1").transform;
                        GameObject fxbz = GameDate.Instance().InitGameObjWithZ("FX_BaoXiang", GameDate.ResType.特效, p);
                        GameDate.Instance().DropNumber(p, QuestLogic.Instance().gift, "+", string.Empty, 0.5f, 1.0f, Color.yellow);
                        //加了一个通关是清空拾取物品栏功能
                        Room.Instance().ClearItem(false);
                        Destroy(transform.parent.gameObject);
                        return;
                    }
                    else if (result_ == QuestLogic.Result.进行中)
                    {
                        Room.Instance().AddItem(InstNpc);
                    }
                    else if (result_ == QuestLogic.Result.失败)
                    {
                        Room.Instance().ClearItem(true);
                    }
                }
                break;
        }
        // A collected key clears the room after the quest step.
        switch (InstNpc.type)
        {
            case BaseStage.NPC_TYPE.钥匙:
                Room.Instance().RoomClear();
                break;
        }
        // Update can now remove the parent once the effect is gone.
        canbedestory = true;
    }

    /// <summary>
    /// For each listed name the base colour equals the colour SwitchBaoZhuColor targets, so the
    /// orb's tweens hold one steady colour; an unlisted name passes white and changes nothing.
    /// </summary>
    void initBaoZhuColor()
    {
        Color base_color = Color.white;
        switch (InstNpc.StructionName)
        {
            case "红宝珠":
                base_color = Color.red;
                break;
            case "蓝宝珠":
                base_color = new Color((float)22 / 255, (float)97 / 255, (float)246 / 255);
                break;
            case "绿宝珠":
                base_color = Color.green;
                break;
            case "黄宝珠":
                base_color = Color.yellow;
                break;
        }
        SwitchBaoZhuColor(FxSelf, base_color);
    }
    /// <summary>
    /// Sets each child TweenColor to run from form to the colour of the current StructionName; an
    /// unlisted name leaves the tweens untouched.
    /// </summary>
    void SwitchBaoZhuColor(GameObject obj, Color form)
    {
        Color dst = Color.white;
        switch (InstNpc.StructionName)
        {
            case "红宝珠":
                TweenColor[] tcs = obj.GetComponentsInChildren<TweenColor>();
                foreach (TweenColor tc in tcs)
                {
                    tc.from = form;
                    tc.to = Color.red;
                }
                break;
            case "蓝宝珠":
                tcs = obj.GetComponentsInChildren<TweenColor>();
                foreach (TweenColor tc in tcs)
                {
                    tc.from = form;
                    dst = new Color((float)22 / 255, (float)97 / 255, (float)246 / 255);
                    tc.to = dst;
                }
                break;
            case "绿宝珠":
                tcs = obj.GetComponentsInChildren<TweenColor>();
                foreach (TweenColor tc in tcs)
                {
                    tc.from = form;
                    tc.to = Color.green;
                }
                break;
            case "黄宝珠":
                tcs = obj.GetComponentsInChildren<TweenColor>();
                foreach (TweenColor tc in tcs)
                {
                    tc.from = form;
                    tc.to = Color.yellow;
                }
                break;
        }
    }

    /// <summary>
    /// Shared by all instances; it is true only during the EnemyDieEvent call made by the 同色宝珠
    /// case.
    /// </summary>
    static bool changeSameColor = false;
    void RandomSwitchBaoZhuColor()
    {
        // Unity treats a destroyed component as null, so a handler still subscribed after its
        // object was destroyed returns here.
        if (this == null)
            return;
        int dst = UnityEngine.Random.Range(0,3);
        UISprite spr = GetComponent<UISprite>();
        if (spr != null)
        {
            // Each chained assignment sets the sprite and the NPC's name together, so the later
            // colour and quest lookups match what is shown.
            string spr_tmp;
            if (changeSameColor)
            {
                // 万能宝珠 orbs keep their name in both modes.
                if(InstNpc.StructionName == "万能宝珠")
                    return;
                // With an empty compareName every orb turns 红宝珠; otherwise all of them take
                // compareName.
                if (QuestLogic.Instance().compareName == string.Empty)
                    spr_tmp = InstNpc.StructionName = spr.spriteName = "红宝珠";
                else
                {
                    spr_tmp = InstNpc.StructionName = spr.spriteName = QuestLogic.Instance().compareName;
                }
                
            }
            else
                switch (dst)
                {
                    // Each case moves to its own colour unless the orb already has it, and then to
                    // the next one, so a listed orb never keeps its colour: dst 1 on a 蓝宝珠 gives
                    // 绿宝珠.
                    case 0:
                        if (InstNpc.StructionName == "万能宝珠")
                            return;
                        if (InstNpc.StructionName != "红宝珠")
                            spr_tmp = InstNpc.StructionName = spr.spriteName = "红宝珠";
                        else
                            spr_tmp = InstNpc.StructionName = spr.spriteName = "蓝宝珠";
                        break;
                    case 1:
                        if (InstNpc.StructionName == "万能宝珠")
                            return;
                        if (InstNpc.StructionName != "蓝宝珠")
                            spr_tmp = InstNpc.StructionName = spr.spriteName = "蓝宝珠";
                        else
                            spr_tmp = InstNpc.StructionName = spr.spriteName = "绿宝珠";
                        break;
                    case 2:
                        if (InstNpc.StructionName == "万能宝珠")
                            return;
                        if (InstNpc.StructionName != "绿宝珠")
                            spr_tmp = InstNpc.StructionName = spr.spriteName = "绿宝珠";
                        else
                            spr_tmp = InstNpc.StructionName = spr.spriteName = "黄宝珠";
                        break;
                    case 3:
                        if (InstNpc.StructionName == "万能宝珠")
                            return;
                        if (InstNpc.StructionName != "黄宝珠")
                            spr_tmp = InstNpc.StructionName = spr.spriteName = "黄宝珠";
                        else
                            spr_tmp = InstNpc.StructionName = spr.spriteName = "红宝珠";
                        break;
                }
        }
        // Also reached without a UISprite, in which case the colour tweens and change effect
        // replay under the old name.
        initBaoZhuColor();
        GameDate.Instance().InitGameObjWithZ("FX_BaoZhuBianSe", GameDate.ResType.特效, transform.parent);
    }
}
