/*
 * Holds one shared battle setup for the current stage. CreateStage turns each stage NpcInfo into
 * an AssignLiving on a zero-based grid, and CreatFormGroup turns the stage's form groups into grid
 * positions. The scene helpers remember which scene to return to after a battle. CurStagte.stage
 * is shared state read by CreatNpc, CreatFormGroup and SaveCurHouse, so CreateStage or
 * SaveNextStage must set it first. Battletype comes from the stage, or becomes PVP when PvP defend
 * info is saved.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Xml.Serialization;

public class Assign
{
    public List<AssignLiving> levelDate;
    /// <summary>
    /// Created with the type and returned by Instance(); objects made with the public constructor
    /// are separate from it.
    /// </summary>
    static Assign m_assign = new Assign(); 
    public bool IsActive;
    private DateTime m_time; 
    public string lastlevel;
    public class StageDate
    { 
        public BaseStage stage;
    }
    public StageDate CurStagte = new StageDate();
    public byte CurHouse = 1;

  
	
    /// <summary>
    /// 阵型组
    /// </summary>
    public List<FormGroup> FormGroups = new List<FormGroup>();

    public BaseStage.BATTLE_TYPE Battletype;

    public PvPDefendInfo m_pvp_info;
    
    public Assign()
    {
       
        levelDate = new List<AssignLiving>();
    }

    public static Assign Instance()
    {
		return m_assign;
	}

  

    public void CreateStage(BaseStage stage)
    {
        Battletype = stage.battleType;
        CurStagte.stage = stage;
        // Clearing first leaves exactly one entry per NpcInfo, in the stage's order, and drops the
        // previous stage's entries.
        levelDate.Clear();
        for (int i = 0; i < stage.NpcInfos.Count; i++)
        { 
            AssignLiving npc = CreatNpc(stage.NpcInfos[i]);
            levelDate.Add(npc);
				
        }
    }
    public void RandomStage(BaseStage stage)
    {
        // The room is cleared before the data is rebuilt and initialised only after CreateStage
        // has refilled levelDate.
        Room.Instance().Clear();
		CreateStage(stage);
        Room.Instance().Init(false);
    }
    //根据当前字典创建阵型
    public void CreatFormGroup()
    {
        FormGroups.Clear();
        foreach (BaseStage.FormGroup group in CurStagte.stage.FormGroups)
        {
            FormGroup fg = new FormGroup();
            fg.Group = group.groupId;
            int x, y;
            for (int i = 0; i < group.gridIndex.Length; i++)
            {
                Vector2 pos = new Vector2();
                x = 0; y = 0;
                // GetRowCol fills its first ref with the value that becomes pos.y and its second
                // with the one that becomes pos.x, each lowered by one to start at zero. For
                // example, returned values 3 and 2 give pos (1, 2). CreatNpc uses the same
                // mapping.
                BaseStage.GetRowCol(group.gridIndex[i], ref y, ref x);
                pos.x = x - 1;
                pos.y = y - 1;
                fg.index.Add(pos);
            }
            FormGroups.Add(fg);
        }
    }

    /// <summary>
    /// Looks the name up in the table for the NPC type, then builds a levelled character entry or a
    /// structure entry carrying the item. A name that matches nothing still yields an entry with
    /// position, type, action and drop index set.
    /// </summary>
    public AssignLiving CreatNpc(BaseStage.NpcInfo npc)
    {
        BaseCharacter bc = null;
        BaseItem bi = null;
        AssignLiving living = new AssignLiving();
        switch (npc.type)
        {
            case BaseStage.NPC_TYPE.护卫:
                BaseCharacter.GuardList.TryGetValue(npc.name, out bc);
                break;
            case BaseStage.NPC_TYPE.设施:
            case BaseStage.NPC_TYPE.怪物:
                BaseCharacter.MonsterList.TryGetValue(npc.name, out bc);
                
                break;
            case BaseStage.NPC_TYPE.机关:
            case BaseStage.NPC_TYPE.道具:
                    BaseItem.ItemList.TryGetValue(npc.name, out bi);
					if ( bi != null )
					{
	                    // Entries of these two types are cast to BaseEquip and levelled to the
	                    // stage level; this reads CurStagte.stage.lv directly, so a stage must
	                    // already be set.
	                    BaseEquip be = (BaseEquip)bi;
						living.be = be;
  	                    be.LvUp(CurStagte.stage.lv);
					}
					
                break;
            case BaseStage.NPC_TYPE.护符:
                BaseItem.AmuletItemList.TryGetValue(npc.name, out bi);
                break;
            case BaseStage.NPC_TYPE.饰品:
                BaseItem.JewelryItemList.TryGetValue(npc.name, out bi);
                break;
            case BaseStage.NPC_TYPE.碎片:
                BaseItem.SynthesisItemList.TryGetValue(npc.name, out bi);
                break;
            default:
                break;
        }
        if (bc != null)
        {
            InstCharacter ic = new InstCharacter();
            ic.Create(bc);
            if (CurStagte.stage != null)
            {
                ic.qualityGrade = CurStagte.stage.quality;
                ic.depLv = CurStagte.stage.devLv;
                ic.LvUp(CurStagte.stage.lv, bc);
            }

            living.attribute = ic;
            int x = 0, y = 0;
            BaseStage.GetRowCol(npc.index, ref x, ref y);
            living.index.x = y - 1;
            living.index.y = x - 1;
            living.type = npc.type;
            living.actType = npc.action;
            living.dropIndex = npc.dropIndex;
        }
        else
        {
            int x = 0, y = 0;
            BaseStage.GetRowCol(npc.index, ref x, ref y);
            living.index.x = y - 1;
            living.index.y = x - 1;
            living.StructionName = npc.name;
            living.type = npc.type;
            living.actType = npc.action;
            living.dropIndex = npc.dropIndex;
            // When the type-specific lookup found nothing, including for character types whose
            // name was missing, the general ItemList is tried instead.
            if (bi == null)
            {
                BaseItem.ItemList.TryGetValue(npc.name, out bi);
            }
            if (bi != null)
            {
                living.bi = bi;
            }
        }


        return living;
    }
    public void SaveNextStage(BaseStage stage)
    {
        CurStagte.stage = stage;
    }
    public void SaveCurHouse(bool SendMsg)
    {
        if (Mansion.Main.DefendList.Count == 0 || CurStagte.stage == null)
        {
            return ;
        }
        Mansion.DefendInfo info = new Mansion.DefendInfo();
        info.NpcInfos = CurStagte.stage.NpcInfos;
		info.DropInfos = CurStagte.stage.DropInfos;
        if (SendMsg)
        {
            
        }
    }
    public void InitCurHouse()
    {
		List<AssignLiving> level = new List<AssignLiving>();
     
    }
	/// <summary>
	/// 获取玩家已经上阵的护卫人数
	/// </summary>
	public int GetAssignPeople()
	{
		int PeopleNumber = 0;
		// Counts over the shared instance's levelDate, not this object's; only entries with
		// character attributes and type 护卫 are counted.
		foreach (AssignLiving people in Assign.Instance().levelDate)
		{
			if (people.attribute != null && people.type == BaseStage.NPC_TYPE.护卫)
				PeopleNumber++;
		}
		return PeopleNumber;
	}

    public void SavePvPDefendInfo( PvPDefendInfo info)
    {
         // Saving also switches Battletype to PVP; RemovePvPDefendInfo clears only the info, so
         // Battletype stays PVP until a CreateStage sets it from a stage.
         m_pvp_info = info;
        Battletype = BaseStage.BATTLE_TYPE.PVP;
    }
    public void RemovePvPDefendInfo()
    {
        m_pvp_info = null;
    }

    public BaseStage.BATTLE_TYPE GetBattleType()
    {
        return Battletype;
    }
	
	public void LoadBattle()
	{
		// Inside the Battle scene the room is reused without reloading: DelayInit while level-up
		// effects are listed, otherwise Reset. Elsewhere the scene name is stored first so
		// LoadLastLevel can return to it.
		if (Application.loadedLevelName == "Battle")
		{
			if (Room.Instance().HeroLvUpFxList.Count != 0)
			{
				Room.Instance().DelayInit();
			}
			else
			{
				Room.Instance().Reset();
			}
		}
		else
		{
			SaveLevel();
			UILoading.Instance.LoadScene("Battle");
		}
	}

	public void LoadLobby()
	{
        SaveLevel();
		UILoading.Instance.LoadScene("Lobby");
	}

    public void LoadLastLevel()
    {
        if (!string.IsNullOrEmpty(lastlevel))
        {
            UILoading.Instance.LoadScene(lastlevel);
        }
    }
	
	public void TimeBegin()
	{
		m_time = DateTime.Now;
	}

	public DateTime GetTime()
	{
		return m_time;
	}
	
	public void SaveLevel()
	{
		// The Battle scene is never recorded, so lastlevel keeps the last non-battle scene across
		// repeated battles.
		if (Application.loadedLevelName != "Battle")
		{
			lastlevel = Application.loadedLevelName;
		}
	}
	
}
