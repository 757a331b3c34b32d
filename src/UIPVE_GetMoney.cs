/*
 * Panel for the money PVE stage. It previews the stage's reward, its unlock level and the distinct
 * monsters it holds, and it starts the fight. Stage data arrives in the static InstData after
 * showStage requests it. UpdateUI polls InstData every frame but rebuilds only when the reference
 * changes. StartFight checks the formation and a VIP purchase limit, then submits at once or, with
 * no guards loaded, requests them and lets Update submit when they arrive.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MM/ShareUI/PVE_GetMoney")]
public class UIPVE_GetMoney : MonoBehaviour {

	public static uint SelfLevel = 0;
	
	public static PVEStageGetMoney InstData { get; set; }
	
	public UILabel LbMoneyReward;
	public UILabel LbUnlockLv;
   
	public UICharacter[] UIGuards = new UICharacter[6];
	
	public static bool sShowReport { get; set; }
	
	bool mbWaitStart = false;
	
	PVEStageGetMoney curData = null;
	
	void Start () {
	}
	
	void OnDestroy () {
		sShowReport = false;
	}
		
	void Update () {
		
		if (mbWaitStart && BaseCharacter.GuardList.Count > 0) {
			
			FightMsg.Instance().SubmitPVEGetMoney(false,null);
			mbWaitStart = false;
		}
		
		UpdateUI();
	}
	
	void UpdateUI () {
		
		if (InstData == null) {
			return;	
		}
		
		
		// This compares references: a new stage object triggers one rebuild, while changes inside
		// the same object are not picked up.
		if (curData == InstData) {
			return;
		}
		
		curData = InstData;
				
		if (LbMoneyReward != null) {
			LbMoneyReward.text = curData.moneyReward.ToString();
		}
		
		if (LbUnlockLv != null) {
			LbUnlockLv.text = curData.unlockLv.ToString();
		}
        
		
		// The set keeps each monster once, even if it appears on several floors or several times
		// on one floor.
		HashSet<BaseCharacter> srcSet = new HashSet<BaseCharacter>();
        //预览只需要 fixnpc
		for (int i = 0; i < curData.floorCount; i++)
        {
            // Floors are numbered from 1, so loop index 0 asks for floor 1's NPC info.
            string fixInfo  = LevelData.parseNpcInfo((byte)(i + 1), curData.fixNpces);
            string randomInfo  = LevelData.parseNpcInfo((byte)(i + 1), curData.randomNpces);

            BaseStage stage = new BaseStage();
            stage.SetNpcInfos(fixInfo);
            stage.SetRandNpcInfos(randomInfo);
            
			for (int j = 0; j < stage.NpcInfos.Count;j++ ) {
				
				
				BaseCharacter character = null;
				// NPC names with no entry in MonsterList are skipped and never shown.
				if (!BaseCharacter.MonsterList.TryGetValue(stage.NpcInfos[j].name,out character)) {
					continue;	
				}
                
				srcSet.Add(character);
                
				
			}
		}

       
		
		int number = 0;
		foreach (BaseCharacter character in srcSet) {
			
			// At most UIGuards.Length monsters (6 by default) are shown, in the set's enumeration
			// order; with 8 distinct monsters, 2 are left out.
			if (number == UIGuards.Length) {
				break;					
			}
			
			if (UIGuards[number] != null) {
				InstCharacter instChar = new InstCharacter();
				instChar.Create(character);
                // The preview level is the stage's lvRange added to the player's level, e.g. 3 +
                // 20 = 23.
                instChar.LvUp(curData.lvRange + Mansion.Main.lv, character);
				UIGuards[number].InstChar = instChar;
				
				UIGuards[number].gameObject.SetActive(true);	
				
			}
			
			// number advances even for a null slot, so that slot's monster is skipped rather than
			// moved to the next slot.
			number ++;
			
			
		}
		
		// Hides the slots left over; with 2 monsters, slots 2 to 5 are hidden.
		for (int i = number; i < UIGuards.Length; i ++) {
			if (UIGuards[i] != null) {
				UIGuards[i].gameObject.SetActive(false);
			}
		}
	}
	
	void StartFight () {

        if (!FightMsg.Instance().CheckFormation())
            return ;

        VipInfo.InstInfo inst = Mansion.Main.CurVipInfo.instInfos[(uint)VipContext.INFO_TYPE.智勇夺金];
        VipData data = Mansion.Main.CurVipInfo.vipContext.vipDatas[(uint)VipContext.INFO_TYPE.智勇夺金];

        // Blocks the fight once the 智勇夺金 purchase count reaches the VIP extra limit and shows
        // error 9074.
        if (inst.buyNum >= data.extraNum)
        {
            UIShowMsgError.Instance.OnShowErrorInfo(9074);
            return;
        }

		if (BaseCharacter.GuardList.Count > 0) {
			FightMsg.Instance().SubmitPVEGetMoney(false, null);	
		} else {
			mbWaitStart = true;
			CharacterMsg.Instance().SubmitGetNpcGuard();
		}
		
	}
	
	void QuitFight () {	 
		Assign.Instance().LoadLastLevel();
	}
	
    public static void ShowReport(bool enable) 
    {
        sShowReport = enable;
    }
	
	
	void ShowStage1 () {
		showStage(1);	
	}
	
	void ShowStage2 () {
		showStage(2);	
	}
	
	void ShowStage3 () {
		showStage(3);	
	}
	
	void ShowStage4 () {
		showStage(4);	
	}
	
	void showStage (byte index) {
		FightMsg.Instance().SubmitPVEStageMoneyInfo(index);
	}
}
