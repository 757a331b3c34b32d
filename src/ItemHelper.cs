/*
 * Serializes two item kinds and a stage description to and from MxNwkPacket, and builds a stage's
 * board content from compact text specs. Each class pairs a static method named Read, which writes
 * fields into the packet, with a factory that reads them back in the same order, so the two must
 * change together. BaseStage fills NpcInfos, FormGroups and DropInfos from strings. Placement
 * methods pick random free cells on a grid of rows 1–6 and columns 1–5, encoded by GetIndex and
 * skipping cells already held in NpcInfos. Drop methods then attach DropInfos entries to placed
 * NPCs through dropIndex, so the order of the Set calls decides which cells and hosts are still
 * free.
 */
using System;
using System.Collections.Generic;
using MxNetwork;

/// <summary>
/// 兵种
/// </summary>
public class RaceForm : BaseItem
{
    public BaseItem.WEAPON_TYPE adapterWeapon1 = BaseItem.WEAPON_TYPE.未知;     // 专长武器1
    public BaseItem.WEAPON_TYPE adapterWeapon2 = BaseItem.WEAPON_TYPE.未知;     // 专长武器2
    /// <summary>
    /// Writes the item into pkt in the order key, name, description, itemType, icon,
    /// adapterWeapon1, adapterWeapon2, with enums sent as uint; WriteRaceForm must read this exact
    /// order.
    /// </summary>
    public static void Read(RaceForm item, ref MxNwkPacket pkt)
    {
        pkt.Write(item.key);
        pkt.Write(item.name);
        pkt.Write(item.description);
        pkt.Write((uint)item.itemType);
        pkt.Write(item.icon);
        pkt.Write((uint)item.adapterWeapon1);
        pkt.Write((uint)item.adapterWeapon2);
    }

    /// <summary>
    /// Object initializer members are assigned top to bottom, so the listing order here is the
    /// order fields are taken from the packet and must match Read.
    /// </summary>
    public static RaceForm WriteRaceForm(ref MxNwkPacket pkt)
    {
        return new RaceForm()
        {
            key = pkt.ReadString(),
            name = pkt.ReadString(),
            description = pkt.ReadString(),
            itemType = (BaseItem.ITEM_TYPE)pkt.ReadUInt32(),
            icon = pkt.ReadString(),
            adapterWeapon1 = (BaseItem.WEAPON_TYPE)pkt.ReadUInt32(),
            adapterWeapon2 = (BaseItem.WEAPON_TYPE)pkt.ReadUInt32()
        };
    }
    /// <summary>
    /// inst 不为空时,inst 和 this 通用属性复制
    /// </summary>
    /// <param name="item"></param>
    public override void CloneTo(BaseItem item)
    {
        // The shared BaseItem fields are copied first; the cast then throws InvalidCastException
        // unless item is a RaceForm, so the target must be of this type.
        base.CloneTo(item);
        RaceForm copy = (RaceForm)item;
        copy.adapterWeapon1 = this.adapterWeapon1;
        copy.adapterWeapon2 = this.adapterWeapon2;
    }
}

/// <summary>
/// 宝盒
///  BaseItem.ITEM_TYPE.宝盒
///  玩家领取关卡奖励类型
///  rewardInfo['奖励名称','奖励条件','概率',....] // 1%,3%,7%
///  一个关卡关卡奖励对应一个宝盒实例
/// </summary>
public class RewardBox : BaseItem
{
    public int lvOffset; // 创建宝盒时，等级上下浮动范围
    public string rewardInfo = string.Empty;     // 奖励
    /// <summary>
    /// Writes in the order key, name, description, icon, itemType, rewardInfo, lvOffset; icon comes
    /// before itemType here, unlike RaceForm, and WriteRewardBox mirrors this order.
    /// </summary>
    public static void Read(RewardBox item, ref MxNwkPacket pkt)
    {
        pkt.Write(item.key);
        pkt.Write(item.name);
        pkt.Write(item.description);
        pkt.Write(item.icon);
        pkt.Write((uint)item.itemType);
        pkt.Write(item.rewardInfo);
        pkt.Write(item.lvOffset);
    }

    /// <summary>
    /// Reads fields in the same order Read wrote them; lvOffset is taken as a 32-bit int to match
    /// the int that Read writes.
    /// </summary>
    public static RewardBox WriteRewardBox(ref MxNwkPacket pkt)
    {
        return new RewardBox()
        {
            key = pkt.ReadString(),
            name = pkt.ReadString(),
            description = pkt.ReadString(),
            icon = pkt.ReadString(),
            itemType = (ITEM_TYPE)pkt.ReadUInt32(),
            rewardInfo = pkt.ReadString(),
            lvOffset = pkt.ReadInt32(),
        };
    }
    public override void CloneTo(BaseItem item)
    {
        base.CloneTo(item);
        // Throws InvalidCastException unless item is a RewardBox, after the base fields are
        // already copied.
        RewardBox copy = (RewardBox)item;
        copy.rewardInfo = this.rewardInfo;
        copy.lvOffset = this.lvOffset;
    }
}



/// <summary>
/// 关卡
///  数据按一行次序
///  玩家打败目标NPC 得到关卡奖励
///  结束条件由 wincondition 决定
/// </summary>
public class BaseStage
{
    public static HashSet<string> mShowChar = new HashSet<string>();
    /// <summary>
    /// Values travel as uint in Read and Write and are cast back without checks, so renumbering
    /// members changes the meaning of stages already stored or sent.
    /// </summary>
    public enum BATTLE_TYPE
    {
        UNKOWN = 0x0,

        PVE = 0x1,              // 攻城战, [PVE] 仅有三场，对标三国历史
        PVP = 0x2,              // 排位战， [PVP] 最多108场， 水浒108将识别

        排行榜 = 0x3,           // 关卡打排行榜竞技，[登临古塔排行榜] 【107】场
        智勇夺金 = 0x4,     //玩家选择队伍，这里可看做是发生在玩家自有土地上的各种事件	【61】
        新手教程 = 0x5,     // 新手教程主线流程控制	【251】
        征募卫兵 = 0x6,     //征募卫兵，衣服搭配	【8】

        测试布防 = 0x7,
    };
    /// <summary>
    /// Members without explicit values number from 0 in declaration order, so inserting one shifts
    /// every later value; 英雄 and NULL are aliases with the same values as 将领 and 未知.
    /// </summary>
    public enum NPC_TYPE
    {
        将领,           //274011 【0】
        妹子,           //270402【1】
        护卫,           //270048【2】
        怪物,           //1688360  【3】
        机关,           //没有     【4】

        装备,           //22636  【5】
        道具,           //135      【6】
        宝物,           //11  【7】

        钥匙,           //40【8】
        血值,           //9【9】
        金币,           //12【10】
        大金币,         // 【11】
        令牌,           //3【12】

        入口,            //4【13】
        出口,            //4【14】


        轮盘,           //3【15】
        暴击姿态,               //250【16】
        格挡姿态,               //【17】

        障碍,           //没有【18】

        魂魄,           //没有【19】
        宝珠,           //4【20】
        万能宝珠,       //1【21】
        重置宝珠,       //1【22】
        同色宝珠,       //【23】


        将魂,           //6【24】
        礼物,           //【25】
        护符,           //【26】
        饰品,           //1【27】
        靴子,           //1 【28】
        宝箱,           //3【29】
        碎片,           //【30】
        坟墓,           //【31】
        设施,           //【32】
        未知,
        英雄 = 将领,
        NULL = 未知,
    }

    /// <summary>
    /// Also sent as uint, so member order is part of the packet layout.
    /// </summary>
    public enum ACTION_TYPE
    {
        普通,
        拾取,       //触发指向自己的事件，立刻执行这个
        拾取奖励,   //触发指向自己的事件，得到一个奖励包
        资源,        //这种地图块只能被经过一次

        未知,
        交互,
    }


    /// <summary>
    /// 战胜负或战败
    /// </summary>
    public enum WIN_CONDITION
    {
        时间,               // 队伍到达时间上限 (sec)
        总时间,             // 社区战总时间上限 (sec)
        回合,              // 队伍到达回合上限
        总回合,            // 到达回合上限
        MAX,
    }

    /// <summary>
    /// 战斗完结条件
    /// </summary>
    public struct ConditionInfo
    {
        public string name;
        public byte count;              //  0 代表任意个数
    }
    /// <summary>
    /// One formation placed by SetRandForm: groupId is the group's position in the '$'-separated
    /// spec and gridIndex holds GetIndex cells.
    /// </summary>
    public class FormGroup
    {
        public byte groupId;
        public byte[] gridIndex;
    }
    /// <summary>
    /// Template parsed by GetFormDef; each NpcPos is an offset added to a randomly chosen anchor
    /// cell, not an absolute cell.
    /// </summary>
    public class FormDef
    {
        public string name;
        public List<NpcPos> npcs = new List<NpcPos>();

        public struct NpcPos
        {
            public int r;
            public int c;
            public string npcName;
        }
    }
    /// <summary>
    /// index is a GetIndex cell and dropIndex a position in DropInfos; byte.MaxValue in either
    /// means unset, so GetDropInfo returns null for it while DropInfos has fewer than 256 entries.
    /// </summary>
    public class NpcInfo
    {
        public byte index = byte.MaxValue;
        public string name = string.Empty;
        public NPC_TYPE type = NPC_TYPE.未知;
        public ACTION_TYPE action = ACTION_TYPE.未知;
        public byte dropIndex = byte.MaxValue;

        public NpcInfo()
        {
        }
        public NpcInfo(byte idx, string name, NPC_TYPE type)
        {
            this.index = idx;
            this.name = name;
            this.type = type;
            this.action = ACTION_TYPE.未知;
            this.dropIndex = byte.MaxValue;
        }
    }
    public string key = string.Empty;   // 关卡唯一规则,各客户端自己摘出来用的
    public string name = string.Empty;
    public string description = string.Empty;
    public BATTLE_TYPE battleType = BaseStage.BATTLE_TYPE.UNKOWN;
    public int id16 = 0;        // 关卡 16 位编码, 战斗系统根据此 ID 确定本关卡的事件
    public byte lv = 1;             // 适应级别
    public byte devLv = 0;          // 开发级别 [新手] [初级] .. [高阶] [ultimate]
    public byte quality = 1;        // 品质 [初级 #1] [中级 #4] [高级 #7]..
    public ushort floor = 1;        // 大关卡层级
    public byte FloorCount = 1;     // 大关卡层
    public bool isHeroFight = false;        // 关卡 boss 剧情

    /// <summary>
    /// 关卡信息
    /// </summary>
    public string style = "草地";       // 战斗场景[草地],[沙漠],[城区]..
    public WIN_CONDITION wincondition = WIN_CONDITION.MAX; // 战斗结束条件
    public int WC_value = 0;            // WC 值 [10s 10回合]
    public List<NpcInfo> NpcInfos = new List<NpcInfo>();    //关卡NPC 信息
    public HashSet<string> FirstFaceNpces = new HashSet<string>();	//关卡开始出现的NPC
    public List<NpcInfo> DropInfos = new List<NpcInfo>();       //关卡掉落信息
    /// <summary>
    /// Collects names added by SetNpcInfos and SetResources; being a set, a repeated name is stored
    /// once.
    /// </summary>
    private HashSet<string> NpcNames = new HashSet<string>();   //用于判定重复的NpcName
    public List<ConditionInfo> KillCondition = new List<ConditionInfo>();	//击败NPC条件
    public List<ConditionInfo> BootyCondition = new List<ConditionInfo>();	//获得水晶球NPC条件
    public bool IsRecycle = false;                              //是否回收后下一次可用
    public int HpLimit = int.MaxValue;                                  //生命值上限 

    public List<FormGroup> FormGroups = new List<FormGroup>();    //关卡阵型组
    /// <summary>
    /// Fixed at three slots and not part of the layout written by Read.
    /// </summary>
    public InstCharacter[] MyFormation = new InstCharacter[3];

    //剧情
    public List<string> BeginStroy;
    /// <summary>
    /// The three story lists start null; Read sends null as count 0 and Write creates a list only
    /// for a count above 0, so an empty list comes back as null.
    /// </summary>
    public List<string> WinnerStroy;
    public List<string> LoserStroy;
    #region Read & Write
    /// <summary>
    /// Every count is sent as one byte, so FirstFaceNpces and each list must hold at most 255
    /// entries to round-trip. id16, IsRecycle, MyFormation and NpcNames are not written.
    /// </summary>
    public static void Read(BaseStage stage, ref MxNwkPacket pkt)
    {
        pkt.Write((uint)stage.battleType);
        pkt.Write(stage.key);
        pkt.Write(stage.name);
        pkt.Write(stage.description);
        pkt.Write(stage.lv);
        pkt.Write(stage.devLv);
        pkt.Write(stage.quality);
        pkt.Write(stage.floor);
        pkt.Write(stage.FloorCount);
        pkt.Write(stage.style);
        // Write treats any non-zero byte as true.
        pkt.Write(stage.isHeroFight ? (byte)1 : (byte)0);
        pkt.Write((uint)stage.wincondition);
        pkt.Write(stage.WC_value);
        pkt.Write((byte)stage.FirstFaceNpces.Count);
        foreach (string fn in stage.FirstFaceNpces)
        {
            pkt.Write(fn);
        }
        pkt.Write((byte)stage.NpcInfos.Count);
        foreach (NpcInfo npcInfo in stage.NpcInfos)
        {
            pkt.Write(npcInfo.name);
            pkt.Write((uint)npcInfo.type);
            pkt.Write(npcInfo.index);
            pkt.Write((uint)npcInfo.action);
            pkt.Write(npcInfo.dropIndex);
        }

        // Drop entries carry only name, type and action; after reading, their index and dropIndex
        // stay at the byte.MaxValue defaults.
        pkt.Write((byte)stage.DropInfos.Count);
        foreach (NpcInfo npcInfo in stage.DropInfos)
        {
            pkt.Write(npcInfo.name);
            pkt.Write((uint)npcInfo.type);
            pkt.Write((uint)npcInfo.action);
        }
        pkt.Write((byte)stage.KillCondition.Count);
        foreach (ConditionInfo cond in stage.KillCondition)
        {
            pkt.Write((cond.name));
            pkt.Write((cond.count));
        }
        pkt.Write((byte)stage.BootyCondition.Count);
        foreach (ConditionInfo cond in stage.BootyCondition)
        {
            pkt.Write((cond.name));
            pkt.Write((cond.count));
        }
        pkt.Write((stage.HpLimit));
        if (stage.BeginStroy != null)
        {
            pkt.Write((byte)stage.BeginStroy.Count);
            for (int i = 0; i < stage.BeginStroy.Count; ++i)
            {
                pkt.Write(stage.BeginStroy[i]);
            }
        }
        else
            pkt.Write((byte)0);
        if (stage.WinnerStroy != null)
        {
            pkt.Write((byte)stage.WinnerStroy.Count);
            for (int i = 0; i < stage.WinnerStroy.Count; ++i)
            {
                pkt.Write(stage.WinnerStroy[i]);
            }
        }
        else
            pkt.Write((byte)0);
        if (stage.LoserStroy != null)
        {
            pkt.Write((byte)stage.LoserStroy.Count);
            for (int i = 0; i < stage.LoserStroy.Count; ++i)
            {
                pkt.Write(stage.LoserStroy[i]);
            }
        }
        else
            pkt.Write((byte)0);

        // Each group writes its own byte-sized cell count before the cells so Write can size
        // gridIndex first; gridIndex must not be null here.
        pkt.Write((byte)stage.FormGroups.Count);
        foreach (FormGroup form in stage.FormGroups)
        {
            pkt.Write(form.groupId);
            pkt.Write((byte)form.gridIndex.Length);
            foreach (byte index in form.gridIndex)
            {
                pkt.Write(index);
            }
        }
    }

    /// <summary>
    /// Reads a stage field by field in the order Read wrote it; one misordered or added field
    /// shifts every field after it.
    /// </summary>
    public static BaseStage Write(ref MxNwkPacket pkt)
    {
        BaseStage stage = new BaseStage();
        stage.battleType = (BaseStage.BATTLE_TYPE)pkt.ReadUInt32();
        stage.key = pkt.ReadString();
        stage.name = pkt.ReadString();
        stage.description = pkt.ReadString();
        stage.lv = pkt.ReadUInt8();
        stage.devLv = pkt.ReadUInt8();
        stage.quality = pkt.ReadUInt8();
        stage.floor = pkt.ReadUInt16();
        stage.FloorCount = pkt.ReadUInt8();
        stage.style = pkt.ReadString();
        stage.isHeroFight = pkt.ReadUInt8() != 0 ? true : false;
        stage.wincondition = (BaseStage.WIN_CONDITION)pkt.ReadUInt32();
        stage.WC_value = pkt.ReadInt32();
        // num is reused as the byte count for each following list.
        byte num = pkt.ReadUInt8();
        for (int i = 0; i < num; i++)
        {
            stage.FirstFaceNpces.Add(pkt.ReadString());
        }
        num = pkt.ReadUInt8();
        for (int j = 0; j < num; j++)
        {
            NpcInfo info = new NpcInfo();
            info.name = pkt.ReadString();
            info.type = (NPC_TYPE)pkt.ReadUInt32();
            // index is read between type and action to mirror the NpcInfo order in Read.
            info.index = pkt.ReadUInt8();
            info.action = (ACTION_TYPE)pkt.ReadUInt32();
            info.dropIndex = pkt.ReadUInt8();
            stage.NpcInfos.Add(info);
        }
        num = pkt.ReadUInt8();
        for (int j = 0; j < num; j++)
        {
            NpcInfo info = new NpcInfo();
            info.name = pkt.ReadString();
            info.type = (NPC_TYPE)pkt.ReadUInt32();
            info.action = (ACTION_TYPE)pkt.ReadUInt32();
            stage.DropInfos.Add(info);
        }
        num = pkt.ReadUInt8();
        for (int k = 0; k < num; k++)
        {
            ConditionInfo ci;
            ci.name = pkt.ReadString();
            ci.count = pkt.ReadUInt8();
            stage.KillCondition.Add(ci);
        }
        num = pkt.ReadUInt8();
        for (int k = 0; k < num; k++)
        {
            ConditionInfo ci;
            ci.name = pkt.ReadString();
            ci.count = pkt.ReadUInt8();
            stage.BootyCondition.Add(ci);
        }
        stage.HpLimit = pkt.ReadInt32();
        num = pkt.ReadUInt8();
        for (int k = 0; k < num; k++)
        {
            // The list is created only once the first entry arrives, keeping a zero count as null.
            if (stage.BeginStroy == null)
                stage.BeginStroy = new List<string>();
            stage.BeginStroy.Add(pkt.ReadString());
        }
        num = pkt.ReadUInt8();
        for (int k = 0; k < num; k++)
        {
            if (stage.WinnerStroy == null)
                stage.WinnerStroy = new List<string>();
            stage.WinnerStroy.Add(pkt.ReadString());
        }
        num = pkt.ReadUInt8();
        for (int k = 0; k < num; k++)
        {
            if (stage.LoserStroy == null)
                stage.LoserStroy = new List<string>();
            stage.LoserStroy.Add(pkt.ReadString());
        }
        num = pkt.ReadUInt8();
        for (int j = 0; j < num; j++)
        {
            FormGroup form = new FormGroup();
            form.groupId = pkt.ReadUInt8();
            // Per-group cell count, read before the cells so the array can be allocated.
            int formNum = pkt.ReadUInt8();
            form.gridIndex = new byte[formNum];
            for (int k = 0; k < formNum; k++)
            {
                form.gridIndex[k] = pkt.ReadUInt8();
            }
            stage.FormGroups.Add(form);
        }

        return stage;
    }

    #endregion

    public void Init()
    {
    }

    public void RequireStage()
    {
    }

    /// <summary>
    /// 设置Kill条件，格式为:  名字X数量,名字X数量
    /// </summary>
    /// <param name="condition"></param>
    public void SetKillCondition(string condition)
    {
        // Parses comma-separated "nameXcount" entries: "wolfX3,bear" gives (wolf,3) and (bear,1),
        // and "wolfX0" gives 0, meaning any number. byte.Parse throws on non-digits or counts
        // above 255, and entries append, so two calls accumulate.
        if (string.IsNullOrEmpty(condition))
            return;
        string[] cons = condition.Split(',');
        for (int i = 0; i < cons.Length; ++i)
        {
            string[] ss = cons[i].Split('X');
            ConditionInfo con = new ConditionInfo();
            con.name = ss[0];
            con.count = 1;
            if (ss.Length > 1)
                con.count = byte.Parse(ss[1]);
            this.KillCondition.Add(con);
        }
    }

    /// <summary>
    /// Same "nameXcount" format and rules as SetKillCondition, filling BootyCondition instead.
    /// </summary>
    public void SetBootyCondition(string condition)
    {
        if (string.IsNullOrEmpty(condition))
            return;
        string[] cons = condition.Split(',');
        for (int i = 0; i < cons.Length; ++i)
        {
            string[] ss = cons[i].Split('X');
            ConditionInfo con = new ConditionInfo();
            con.name = ss[0];
            con.count = 1;
            if (ss.Length > 1)
                con.count = byte.Parse(ss[1]);
            this.BootyCondition.Add(con);
        }
    }

    /// <summary>
    /// 设置行动限制
    /// 格式：条件名X数值, 条件名见WIN_CONDITION
    /// </summary>    
    public void SetWinCondition(string condition)
    {
        // "回合X10" sets wincondition to 回合 and WC_value to 10; the name must match a WIN_CONDITION
        // member exactly or Enum.Parse throws, and a spec without X fails on infos[1].
        if (string.IsNullOrEmpty(condition))
            return;
        string[] infos = condition.Split('X');
        this.wincondition = (WIN_CONDITION)Enum.Parse(typeof(WIN_CONDITION), infos[0]);
        WC_value = int.Parse(infos[1]);
        return;
    }
    /// <summary>
    /// Row stride is 6: (2,3) gives 15, and GetRowCol(15) returns r=2, c=3. Placement uses rows 1–6
    /// and columns 1–5, so cells run from 7 for (1,1) to 41 for (6,5) and fit in a byte.
    /// </summary>
    public static int GetIndex(int r, int c)
    {
        return r * 6 + c;
    }
    public static void GetRowCol(int index, ref int r, ref int c)
    {
        r = index / 6;
        c = index % 6;
    }
    /// <summary>
    /// Parses comma-separated "(r.c)name" entries: "(2.3)gate" splits on ')' into "(2.3)" and
    /// "gate", drops the '(' and stores cell 15 with type 未知 and action 普通.
    /// </summary>
    public void SetNpcInfos(string info)
    {
        if (info == null || info.Equals(string.Empty))
            return;
        string[] npcs = info.Split(',');
        for (int i = 0; i < npcs.Length; ++i)
        {
            string[] ss = npcs[i].Split(')');
            // An entry with an empty name is skipped; an entry with no ')' throws on ss[1].
            if (ss[1].Equals(string.Empty))
                continue;
            string[] cr = ss[0].Split('.');
            int r = int.Parse(cr[0].Substring(1));
            int c = int.Parse(cr[1]);
            NpcInfo inf = new NpcInfo();
            inf.index = (byte)GetIndex(r, c);
            inf.name = ss[1];
            inf.type = NPC_TYPE.未知;
            inf.action = ACTION_TYPE.普通;
            this.NpcInfos.Add(inf);
            NpcNames.Add(inf.name);
        }
    }

    /// <summary>
    /// 根据FormInfo数据解析随机信息
    /// </summary>
    /// <param name="formInfo"></param>
    /// <returns></returns>
    public Dictionary<string, FormDef> GetFormDef(string formInfo)
    {
        // Each line is "formName:(r.c)npc,(r.c)npc" with offsets, not absolute cells; a line
        // without ':' throws, and a repeated form name makes Dictionary.Add throw.
        Dictionary<string, FormDef> forms = new Dictionary<string, FormDef>();
        string[] infos = formInfo.Split('\n');
        foreach (string info in infos)
        {
            string[] defs = info.Split(':');
            FormDef def = new FormDef();
            def.name = defs[0];
            string[] npcs = defs[1].Split(',');
            for (int i = 0; i < npcs.Length; ++i)
            {
                string[] ss = npcs[i].Split(')');
                if (ss[1].Equals(string.Empty))
                    continue;
                FormDef.NpcPos pos = new FormDef.NpcPos();
                pos.npcName = ss[1];
                string[] cr = ss[0].Split('.');
                pos.r = int.Parse(cr[0].Substring(1));
                pos.c = int.Parse(cr[1]);
                def.npcs.Add(pos);
            }
            forms.Add(def.name, def);
        }
        return forms;
    }

    /// <summary>
    /// randInfo uses the GenericNpcInfo spec to choose form names, and formInfo supplies their
    /// templates. Each chosen form is anchored on a random free cell, and the result is rebuilt as
    /// "(r.c)name" text for SetNpcInfos plus '$'-separated groups for SetFormGroup.
    /// </summary>
    public void SetRandForm(string randInfo, string formInfo)
    {
        if (string.IsNullOrEmpty(formInfo))
            return;
        var forms = this.GetFormDef(formInfo);
        var ary = this.GenericNpcInfo(randInfo);
        if (ary == null)
            return;
        // The same 30 candidate cells as setRandomPos, minus cells already held by NpcInfos.
        List<int> posISet = new List<int>();
        for (int r = 1; r <= 6; r++)
        {
            for (int c = 1; c <= 5; c++)
            {
                posISet.Add(GetIndex(r, c));
            }
        }
        //删除已占用位置
        foreach (NpcInfo ni in NpcInfos)
        {
            posISet.Remove(ni.index);
        }

        List<int> npcCSet = new List<int>();
        var rg = new System.Random();

        string npcInfo = string.Empty;
        string formGroup = string.Empty;
        // GenericNpcInfo gives every entry a count of 1, so the inner loop places each chosen form
        // once.
        foreach (ConditionInfo ci in ary)
        {
            for (int i = 0; i < ci.count; ++i)
            {
                FormDef form = null;
                // A chosen name with no template in formInfo is skipped.
                if (!forms.TryGetValue(ci.name, out form))
                    continue;
                int[] posIAry = new int[form.npcs.Count];
                while (true)
                {
                    int r = 0;
                    int c = 0;
                    // Random anchor: cell 15 gives r=2, c=3, so a member at offset (1.0) lands at
                    // (3.3), cell 21.
                    byte index = (byte)posISet[rg.Next(posISet.Count)];
                    GetRowCol(index, ref r, ref c);

                    bool isFound = true;
                    string posInfo = string.Empty;
                    string posGroud = string.Empty;
                    for (int fp = 0; fp < form.npcs.Count; ++fp)
                    {
                        FormDef.NpcPos pos = form.npcs[fp];
                        int rr = pos.r + r;
                        // A member that falls outside rows 1–6, outside columns 1–5 or on a taken
                        // cell is dropped, while the rest of the form is still placed.
                        if (rr < 1 || rr > 6)
                        {
                            continue;
                        }

                        int cc = pos.c + c;
                        if (cc < 1 || cc > 5)
                        {
                            continue;
                        }
                        int p = GetIndex(rr, cc);
                        if (!posISet.Contains(p))
                        {
                            continue;
                        }
                        posIAry[fp] = p;
                        // Written in the same "(r.c)" form that SetNpcInfos and SetFormGroup parse
                        // back.
                        string pp = "(" + (pos.r + r).ToString() + "." + (pos.c + c).ToString() + ")";
                        if (!string.IsNullOrEmpty(posInfo))
                            posInfo += ",";
                        posInfo += pp;
                        posInfo += pos.npcName;

                        posGroud += pp;
                    }

                    // The comma goes in only when both strings are non-empty, so a form that
                    // placed no members adds no empty entry; its group still gets a '$' separator.
                    if (isFound)
                    {
                        if (!string.IsNullOrEmpty(npcInfo) && !string.IsNullOrEmpty(posInfo))
                            npcInfo += ",";
                        if (!string.IsNullOrEmpty(formGroup))
                            formGroup += "$";
                        npcInfo += posInfo;
                        formGroup += posGroud;
                        // Dropped members leave 0 in posIAry, and cell 0 is never in posISet, so
                        // removing it changes nothing.
                        foreach (int pp in posIAry)
                        {
                            posISet.Remove(pp);
                        }
                        break;
                    }
                }
            }
        }
        posISet.Clear();
        // Both calls append to NpcInfos and FormGroups rather than replacing them.
        this.SetNpcInfos(npcInfo);
        this.SetFormGroup(formGroup);
    }

    /// <summary>
    /// Places the GenericNpcInfo spec on random free cells with action 普通, adding one 入口 unless
    /// NpcInfos already holds an entry with that name.
    /// </summary>
    public void SetRandNpcInfos(string info)
    {
        if (info == null || info.Equals(string.Empty))
            return;

        List<ConditionInfo> ary = this.GenericNpcInfo(info);
        if (ary == null)
            return;
        bool hasEnter = false;
        foreach (NpcInfo ni in NpcInfos)
        {
            if (ni.name.Equals("入口"))
            {
                hasEnter = true;
                break;
            }
        }
        if (!hasEnter)
        {
            ConditionInfo ci;
            ci.name = "入口";
            ci.count = 1;
            ary.Add(ci);
        }
        this.setRandomPos(ary, ACTION_TYPE.普通);
    }

    /// <summary>
    /// 设置关卡的资源
    /// </summary>
    public void SetResources(string info)
    {
        // Parses '$'-separated "nameXcount" or "nameXmin-max" entries; an entry with an empty name
        // is skipped. Unlike GenericNpcInfo, each entry stays one ConditionInfo with its full
        // count, which setRandomPos expands into that many NPCs with action 资源.
        if (info == null || info.Equals(string.Empty))
            return;
        System.Random rnd = new System.Random();
        List<ConditionInfo> ary = new List<ConditionInfo>();
        string[] ss = info.Split('$');
        for (int i = 0; i < ss.Length; i++)
        {
            string[] nums = ss[i].Split('X');
            if (nums[0].Equals(string.Empty))
                continue;
            ConditionInfo ci;
            ci.name = nums[0];
            ci.count = 1;
            if (nums.Length > 1)
            {
                string[] bd = nums[1].Split('-');
                if (bd.Length > 1)
                    ci.count = (byte)rnd.Next(int.Parse(bd[0]), int.Parse(bd[1]) + 1);
                else
                    ci.count = byte.Parse(bd[0]);
            }
            ary.Add(ci);
            NpcNames.Add(ci.name);
        }
        this.setRandomPos(ary, ACTION_TYPE.资源);
    }

    /// <summary>
    /// Places the GenericNpcInfo spec on free cells with action 拾取; a null or empty spec does
    /// nothing.
    /// </summary>
    public void SetPickup(string info)
    {
        List<ConditionInfo> ary = this.GenericNpcInfo(info);
        if (ary == null)
            return;
        this.setRandomPos(ary, ACTION_TYPE.拾取);
    }

    /// <summary>
    /// Same as SetPickup, but the placed NPCs get action 拾取奖励.
    /// </summary>
    public void SetPickupReward(string info)
    {
        List<ConditionInfo> ary = this.GenericNpcInfo(info);
        if (ary == null)
            return;
        this.setRandomPos(ary, ACTION_TYPE.拾取奖励);
    }

    /// <summary>
    /// Groups are '$'-separated "host1,host2:dropSpec". Each host name binds to the first NpcInfos
    /// entry with that name, and the drop spec follows GenericNpcInfo. A group without ':' or with
    /// an empty drop spec ends the whole call, so later groups are skipped.
    /// </summary>
    public void SetFixDrop(string info)
    {
        string[] allGroup = info.Split('$');
        foreach (string group in allGroup)
        {
            string[] gg = group.Split(':');
            if (gg.Length < 2)
                return;
            List<ConditionInfo> ary = this.GenericNpcInfo(gg[1]);
            if (ary == null)
                return;
            List<NpcInfo> dropList = new List<NpcInfo>();
            foreach (ConditionInfo ci in ary)
            {
                for (int i = 0; i < ci.count; ++i)
                {
                    NpcInfo ni = new NpcInfo();
                    ni.name = ci.name;
                    ni.type = NPC_TYPE.未知;
                    dropList.Add(ni);
                }
            }
            // Hosts are chosen by name only, so a host that already has a drop gets its dropIndex
            // replaced.
            string[] hostNameG = gg[0].Split(',');
            List<NpcInfo> bindList = new List<NpcInfo>();
            for (int i = 0; i < hostNameG.Length; ++i)
            {
                foreach (NpcInfo ni in NpcInfos)
                {
                    if (ni.name.Equals(hostNameG[i]))
                    {
                        bindList.Add(ni);
                        break;
                    }
                }
            }
            this.RandomCurDrop(dropList, bindList);
        }
        return;
    }

    /// <summary>
    /// 随机掉落(局部随机 此种有效)
    /// </summary>
    /// <param name="info"></param>
    public void SetRandomDrop(string info)
    {
        // Expands the GenericNpcInfo spec into one drop per entry and lets RandomCurDrop pick
        // hosts from eligible NPCs.
        List<ConditionInfo> ary = this.GenericNpcInfo(info);
        if (ary == null)
            return;
        List<NpcInfo> dropList = new List<NpcInfo>();
        foreach (ConditionInfo ci in ary)
        {
            for (int i = 0; i < ci.count; ++i)
            {
                NpcInfo ni = new NpcInfo();
                ni.name = ci.name;
                ni.type = NPC_TYPE.未知;
                dropList.Add(ni);
            }
        }
        this.RandomCurDrop(dropList, null);
    }

    /// <summary>
    /// Each '$' group is a run of "(r.c)" cells such as "(1.2)(3.4)"; groupId is the group's
    /// position in this string, so it restarts at 0 on every call.
    /// </summary>
    public void SetFormGroup(string info)
    {
        if (info == null || info.Equals(string.Empty))
            return;

        string[] allDef = info.Split('$');
        for (int i = 0; i < allDef.Length; ++i)
        {
            string[] indexs = allDef[i].Split(')');
            FormGroup fg = new FormGroup();
            fg.groupId = (byte)i;
            // Splitting on ')' leaves a trailing empty piece, hence one slot fewer than the
            // pieces; an empty inner piece leaves its slot at 0.
            fg.gridIndex = new byte[indexs.Length - 1];
            for (int j = 0; j < indexs.Length - 1; ++j)
            {
                if (string.IsNullOrEmpty(indexs[j]))
                    continue;
                string[] rc = indexs[j].Split('.');
                int r = int.Parse(rc[0].Substring(1));
                int c = int.Parse(rc[1]);
                fg.gridIndex[j] = (byte)GetIndex(r, c);
            }
            this.FormGroups.Add(fg);
        }
    }


    /// <summary>
    /// Expands '$'-separated segments "[prob%]nameA,nameB[Xn or Xmin-max]" into one ConditionInfo
    /// per surviving try, each with count 1. It returns null only for null or empty input; a list
    /// can still come back empty.
    /// </summary>
    public List<ConditionInfo> GenericNpcInfo(string info)
    {
        if (info == null || info.Equals(string.Empty))
            return null;
        System.Random rnd = new System.Random();
        List<ConditionInfo> ary = new List<ConditionInfo>();
        string[] ss = info.Split('$');
        for (int i = 0; i < ss.Length; i++)
        {
            string[] nums = ss[i].Split('X');
            string pName = nums[0];
            int prob = 1000;
            bool isRand = false;
            // Probability is per mille: "250%a,bX4" makes four tries, each kept with chance
            // 250/1000. Without '%' prob stays 1000 and every try is kept.
            if(nums[0].Contains("%"))
            {
                isRand = true;
                string[] ps = pName.Split('%');
                prob = int.Parse(ps[0]);
                pName = ps[1];
            }
            string[] npcNames = pName.Split(',');
            if (npcNames.Length < 1)
                continue;
            int count = 1;
            if (nums.Length > 1)
            {
                string[] bd = nums[1].Split('-');
                // Inclusive random count, cast through byte, so values above 255 wrap.
                if (bd.Length > 1)
                    count = (byte)rnd.Next(int.Parse(bd[0]), int.Parse(bd[1]) + 1);
                else
                    count = byte.Parse(bd[0]);
            }
            for (int j = 0; j < count; j++)
            {
                if (isRand && rnd.Next(1000) >= prob)
                    continue;
                ConditionInfo ci;
                // Each kept try picks one of the comma-listed names uniformly, so "a,bX2" can
                // yield a twice.
                ci.name = npcNames[rnd.Next(npcNames.Length)];
                ci.count = 1;
                ary.Add(ci);
            }
        }
        return ary;
    }

    /// <summary>
    /// Gives each requested item a random free cell among rows 1–6 and columns 1–5 not already held
    /// in NpcInfos. The total count must not exceed the free cells, or indexing the empty list
    /// throws.
    /// </summary>
    private void setRandomPos(List<ConditionInfo> info, ACTION_TYPE action)
    {
        List<int> indexSet = new List<int>();
        for (int r = 1; r <= 6; r++)
        {
            for (int c = 1; c <= 5; c++)
            {
                indexSet.Add(GetIndex(r, c));
            }
        }
        //删除已占用位置
        foreach (NpcInfo ni in NpcInfos)
        {
            indexSet.Remove(ni.index);
        }
        List<int> barrError = new List<int>();
        System.Random rnd = new System.Random();

        foreach (ConditionInfo ci in info)
        {
            for (int i = 0; i < ci.count; ++i)
            {
                int pos = rnd.Next(indexSet.Count);
                // A 障碍 must differ from every earlier 障碍 by at least 2 in both row and column:
                // with one at (2,2), (4,3) is rejected and (4,4) accepted. A rejected one is
                // skipped, not retried.
                if (ci.name.Equals("障碍"))
                {
                    int rr = 0;
                    int cc = 0;
                    GetRowCol(indexSet[pos], ref rr, ref cc);
                    bool isFound = true;
                    for (int j = 0; j < barrError.Count; ++j)
                    {
                        int r = 0;
                        int c = 0;
                        GetRowCol(barrError[j], ref r, ref c);
                        if (Math.Abs(rr - r) < 2 || Math.Abs(cc - c) < 2)
                        {
                            isFound = false;
                            break;
                        }
                    }
                    if (!isFound)
                        continue;
                    barrError.Add(indexSet[pos]);
                }

                NpcInfo ni = new NpcInfo();
                ni.index = (byte)indexSet[pos];
                ni.name = ci.name;
                ni.type = NPC_TYPE.未知;
                ni.action = action;
                this.NpcInfos.Add(ni);
                // Removing the cell keeps later items off it.
                indexSet.RemoveAt(pos);
            }
        }
        indexSet.Clear();
    }

    /// <summary>
    /// Reassigns every NpcInfos entry a distinct random cell, ignoring current positions; at most
    /// 30 entries fit.
    /// </summary>
    public void RandomCurNpcPos()
    {
        List<int> indexSet = new List<int>();
        for (int r = 1; r <= 6; r++)
        {
            for (int c = 1; c <= 5; c++)
            {
                indexSet.Add(GetIndex(r, c));
            }
        }
        var rnd = new System.Random();
        foreach (NpcInfo ni in NpcInfos)
        {
            int pos = rnd.Next(indexSet.Count);
            ni.index = (byte)indexSet[pos];
            indexSet.RemoveAt(pos);
        }
        indexSet.Clear();
    }

    /// <summary>
    /// 资源里随机(必须此种有效)
    /// </summary>
    /// <param name="dropInfos"></param>
    /// <param name="bindList"></param>
    public void RandomCurDrop(List<NpcInfo> dropInfos, List<NpcInfo> bindList)
    {
        // Each drop is appended to DropInfos, and a random host gets that drop's position as its
        // dropIndex. When bindList is null, hosts are entries of type 怪物, 将领, 护卫 or 宝物 without a
        // drop. Entries from SetNpcInfos and setRandomPos carry type 未知, so they qualify only if
        // their type is changed first.
        if (dropInfos.Count == 0)
            return;

        if (bindList == null)
        {
            bindList = new List<NpcInfo>();
            foreach (NpcInfo ni in NpcInfos)
            {
                if (ni.type != NPC_TYPE.怪物 && ni.type != NPC_TYPE.将领 && ni.type != NPC_TYPE.护卫 && ni.type != NPC_TYPE.宝物)
                    continue;
                if (ni.dropIndex != byte.MaxValue)
                    continue;
                bindList.Add(ni);
            }
        }


        // Uses the shared GameHelper.RandomSource rather than creating a new Random.
        System.Random rnd = GameHelper.RandomSource;

        for (int i = 0; i < dropInfos.Count; ++i)
        {
            // Once hosts run out, the remaining drops are not added to DropInfos.
            if (bindList.Count == 0)
                break;
            int pos = rnd.Next(bindList.Count);
            // The dropIndex is the drop's position before it is appended: with two drops already
            // present, this one gets index 2.
            bindList[pos].dropIndex = (byte)DropInfos.Count;
            bindList.RemoveAt(pos);
            DropInfos.Add(dropInfos[i]);
        }
        // This clears the caller's list when one was passed in.
        bindList.Clear();
    }

    /// <summary>
    /// Any index at or past the end, including the byte.MaxValue default, gives null.
    /// </summary>
    public NpcInfo GetDropInfo(byte index)
    {
        if (index >= this.DropInfos.Count)
            return null;
        return this.DropInfos[index];
    }

    #region 回馈计算

    /// <summary>
    /// Integer math: lv=10 gives 4+2+100/20 = 11, and lv=0 gives 6. lv*lv overflows int for lv
    /// above 46340.
    /// </summary>
    public static int GetHP(int lv)
    {
        int basehp = 4;

        int hp = basehp + basehp / 2 + lv * lv / 20;
        return hp;
    }
    /// <summary>
    /// Linear: lv=10 gives 100.
    /// </summary>
    public static int GetExp(int lv)
    {
        return lv * 10;
    }
    /// <summary>
    /// Linear, same as GetExp: lv=10 gives 100.
    /// </summary>
    public static int GetMoney(int lv)
    {
        return lv * 10;
    }
    /// <summary>
    /// Integer math: lv=10 gives 20+100/10 = 30, and lv=5 gives 10+25/10 = 12.
    /// </summary>
    public static int GetDamage(int lv)
    {
        int bsdmg = 2;

        int dmg = bsdmg * lv + lv* lv / 10;
        return dmg;
    }
    #endregion
}
