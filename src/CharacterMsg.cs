/*
 * Handles the client side of one group of server packet IDs: the player's mansion, heroes, items,
 * formations, recruiting, mines, VIP data and tasks. Init registers one parse callback per packet
 * ID with NetworkDispatcher, and Destroy removes the same set, so both lists must change together
 * when a packet is added. Submit methods build a packet, write their arguments in a fixed order
 * and hand it to the dispatcher. The matching OnParse method later receives the server response
 * together with the original request. Every handler returns early unless the result code is zero,
 * then reads fields strictly in the server's order into shared static state such as Mansion.Main,
 * the BaseItem and BaseCharacter tables and UI statics.
 */
using UnityEngine;
using System;

/// <summary>
/// One eagerly created instance is reached through Instance(). The handlers are instance methods,
/// so the delegates that Init registers are bound to that object.
/// </summary>
public class CharacterMsg
{
	public CharacterMsg()
	{
	}
	
	/// <summary>
	/// Created when the class is first used. Init, Destroy and every Submit call reach this same
	/// object through Instance(), which is what lets Destroy find the delegates Init added.
	/// </summary>
	private static CharacterMsg mInstance = new CharacterMsg();
	//====================================================
	public static CharacterMsg Instance()
	{
		return mInstance;
	}

	/// <summary>
	/// Unregisters every packet ID that Init registers. Each line builds a new delegate, but C#
	/// delegates compare equal when they wrap the same method on the same target. These therefore
	/// match the ones added in Init, as long as the dispatcher removes by equality. After this
	/// call, responses for these IDs no longer reach this class.
	/// </summary>
	public void Destroy()
	{
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1002_REQUEST_RANDOM_NAME, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetRandomName));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1004_GET_MANSION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansion));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1003_CREATE_MANSION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseCreateMansion));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1005_LEAVE_MANSION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseLeaveMansion));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1006_GET_NPC_HERO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetNpcHero));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1007_GET_NPC_MONSTER, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetNpcMonster));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1008_GET_NPC_GUARD, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetNpcGuard));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1009_GET_ITEM_GEAR, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetItemGear));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1010_GET_ITEM_INVENTORY, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetItemInventory));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1017_SAVE_FORMATION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSaveFormation));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1018_SAVE_CORPS, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSaveCorps));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1019_SELECT_CORPSFORM, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSelectCorpsForm));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1011_GET_RECRUIT, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetRecruit));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1012_GET_RECRUIT_10, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetRecruit10));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1020_GET_DEFEND_DATA, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetDefendData));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1021_GET_PVE_MAP_MARK, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetPvEMapMark));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1022_UPDATE_MANSION_SKILL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateMansionSkill));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1023_SELECT_MANSION_SKILL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSelectMansionSkill));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1024_GET_MANSION_UPDATE_DATA, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansionUpdateData));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1027_COLLECT_PILL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseCollectPill));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1028_SKILL_LVUP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSkillLvUp));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1025_UPDATE_STOVE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateStove));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1026_UPDATE_STOVE_COMPLETE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateStoveComplete));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1029_RENAME_SERVANT, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseRenameServant));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1030_GET_PRIMER_PHASE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetPrimerPhase));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1032_TEACH_MM_OVER, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseTeachMMOver));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1033_ADD_MM_LIFE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseAddMMLife));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1034_GENERIC_HERO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGenericHero));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1035_EAT_SOUL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseEatSoul));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1036_SALE_SOUL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSaleSoul));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1037_HERO_DEVELOP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseHeroDevelop));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1038_HERO_EAT_PILL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseHeroEatPill));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1039_HERO_EAT_PILL_FAST, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseHeroEatPillFast));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1040_WEAPON_LVUP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseWeaponLvUp));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1041_WEAPON_LVSWAP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseWeaponLvSwap));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1042_EQUIP_LVUP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseEquipLvUp));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1043_JEWELRY_CHANGE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseJewelryChange));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1044_AMULET_CHANGE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseAmuletChange));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1045_BOOTS_CHANGE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseBootsChange));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1046_SALE_EQUIP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSaleEquip));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1047_ITEM_SYNTHESIS, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseItemSynthesis));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1048_UPDATE_VIP_INFO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateVipInfo));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1049_GET_VIP_CONTEXT_LIST, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetVipContextList));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1050_ADD_DIGNITARY, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseAddDignitary));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1057_UPDATE_USER_INFO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateUserInfo));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1058_UPDATE_TASK_LIST, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateTaskList));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1059_UPDATE_STATISTICS_INFO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateStatisticsData));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1013_GET_MANSION_BASE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansionBase));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1014_GET_MANSION_HERO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansionHero));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1015_GET_MANSION_EQUIP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansionEquip));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1051_GET_TASK_REWARD, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetTaskReward));
		
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1052_GET_MINE_LIST, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMineList));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1053_SEARCH_MINE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSearchMine));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1054_MINGING_START, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseMiningStart));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1055_SET_MINE_FORMATION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSetMineFormation));
		NetworkDispatcher.Instance.RemoveParser((uint)PACKET_DEFINE._1056_GET_MINE_REWARD, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMineReward));
	}
	
	/// <summary>
	/// Binds each packet ID to its OnParse method. It must run before any Submit call whose reply
	/// should be processed, because a response whose ID is not bound here never reaches this class.
	/// The list must stay identical to the one in Destroy.
	/// </summary>
	public void Init()
	{
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1002_REQUEST_RANDOM_NAME, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetRandomName));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1004_GET_MANSION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansion));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1003_CREATE_MANSION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseCreateMansion));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1005_LEAVE_MANSION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseLeaveMansion));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1006_GET_NPC_HERO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetNpcHero));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1007_GET_NPC_MONSTER, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetNpcMonster));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1008_GET_NPC_GUARD, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetNpcGuard));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1009_GET_ITEM_GEAR, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetItemGear));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1010_GET_ITEM_INVENTORY, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetItemInventory));

		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1017_SAVE_FORMATION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSaveFormation));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1018_SAVE_CORPS, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSaveCorps));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1019_SELECT_CORPSFORM, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSelectCorpsForm));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1011_GET_RECRUIT, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetRecruit));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1012_GET_RECRUIT_10, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetRecruit10));

		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1020_GET_DEFEND_DATA, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetDefendData));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1021_GET_PVE_MAP_MARK, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetPvEMapMark));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1022_UPDATE_MANSION_SKILL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateMansionSkill));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1023_SELECT_MANSION_SKILL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSelectMansionSkill));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1024_GET_MANSION_UPDATE_DATA, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansionUpdateData));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1027_COLLECT_PILL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseCollectPill));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1028_SKILL_LVUP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSkillLvUp));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1025_UPDATE_STOVE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateStove));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1026_UPDATE_STOVE_COMPLETE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateStoveComplete));

		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1029_RENAME_SERVANT, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseRenameServant));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1030_GET_PRIMER_PHASE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetPrimerPhase));

		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1032_TEACH_MM_OVER, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseTeachMMOver));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1033_ADD_MM_LIFE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseAddMMLife));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1034_GENERIC_HERO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGenericHero));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1035_EAT_SOUL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseEatSoul));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1036_SALE_SOUL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSaleSoul));

		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1037_HERO_DEVELOP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseHeroDevelop));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1038_HERO_EAT_PILL, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseHeroEatPill));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1039_HERO_EAT_PILL_FAST, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseHeroEatPillFast));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1040_WEAPON_LVUP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseWeaponLvUp));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1041_WEAPON_LVSWAP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseWeaponLvSwap));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1042_EQUIP_LVUP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseEquipLvUp));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1043_JEWELRY_CHANGE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseJewelryChange));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1044_AMULET_CHANGE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseAmuletChange));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1045_BOOTS_CHANGE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseBootsChange));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1046_SALE_EQUIP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSaleEquip));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1047_ITEM_SYNTHESIS, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseItemSynthesis));

		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1048_UPDATE_VIP_INFO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateVipInfo));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1049_GET_VIP_CONTEXT_LIST, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetVipContextList));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1050_ADD_DIGNITARY, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseAddDignitary));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1057_UPDATE_USER_INFO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateUserInfo));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1058_UPDATE_TASK_LIST, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateTaskList));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1059_UPDATE_STATISTICS_INFO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseUpdateStatisticsData));

		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1013_GET_MANSION_BASE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansionBase));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1014_GET_MANSION_HERO, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansionHero));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1015_GET_MANSION_EQUIP, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMansionEquip));

		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1051_GET_TASK_REWARD, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetTaskReward));
		
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1052_GET_MINE_LIST, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMineList));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1053_SEARCH_MINE, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSearchMine));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1054_MINGING_START, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseMiningStart));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1055_SET_MINE_FORMATION, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseSetMineFormation));
		NetworkDispatcher.Instance.AddParser((uint)PACKET_DEFINE._1056_GET_MINE_REWARD, 
			new NetworkDispatcher.DgtParsePacket(this.OnParseGetMineReward));
	}

	/// <summary>
	/// Sends ID 1001 as a plain message through SendMsgToServer rather than as a request, and Init
	/// binds no handler for that ID in this class. Fields go out as server id, version, SDK type,
	/// user name, password and finally the stored UIServerList.uid.
	/// </summary>
	public void SubmitCheckReconnect(uint serverId, string version, string sdkType, string UserName, string password)
	{		
		MxNetwork.MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_MESSAGE);
		pkt.SetPacketID(1001u);

		pkt.Write(serverId);
		pkt.Write(version);
		pkt.Write(sdkType);
		pkt.Write(UserName);
		pkt.Write(password);
		pkt.Write(UIServerList.uid);

		NetworkDispatcher.Instance.SendMsgToServer(pkt);
	}	

	/// <summary>
	/// On success the server sends the uid and then the token, and the uid also becomes the user
	/// name. The token is copied into the password and passed to the SDK wrapper only when the
	/// configured SDK type equals the S360 enum name. The wrapper call is skipped when no wrapper
	/// instance exists.
	/// </summary>
	public void OnParseUpdateUserInfo(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}

		UIServerList.uid = pkt.ReadString();
		UIServerList.token = pkt.ReadString();
		UIServerList.userName = UIServerList.uid;
		if (UIServerList.sdkType.Equals( SDK_PLUGIN_TYPE.S360.ToString()))
		{
			UIServerList.password = UIServerList.token;
			if (SDKPluginWrapper.Instance != null)
			{
				SDKPluginWrapper.Instance.setUserInfo(UIServerList.uid, UIServerList.token);
			}
		}
	}

	public void OnParseUpdateStatisticsData(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The index selects the same slot in both totalDatas and dayDatas. Both arrays must be
		// long enough for any index the server sends, or the assignment throws.
		uint index = pkt.ReadUInt32();
		uint totalData = pkt.ReadUInt32();
		uint dayData = pkt.ReadUInt32();
		Mansion.Main.Statistics.totalDatas[index] = totalData;
		Mansion.Main.Statistics.dayDatas[index] = dayData;
	}
	
	public void OnParseUpdateTaskList(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The task list is replaced, not merged. The count is a single byte, so one packet carries
		// at most 255 tasks.
		Mansion.Main.TaskList.Clear();
		int taskCount = pkt.ReadUInt8();
		for(int i = 0; i < taskCount; i++)
		{
			Mansion.Main.TaskList.Add(TaskData.Write(ref pkt));
		}
	}
	
	/// <summary>
	/// The request carries only the task type as a uint. OnParseGetTaskReward reads the type back
	/// from this request, because the response does not repeat it.
	/// </summary>
	public void SubmitGetTaskReward(StatisticsData.INFO_TYPE type)
	{
		MxNetwork.MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		pkt.SetPacketID((uint)PACKET_DEFINE._1051_GET_TASK_REWARD);
		pkt.Write((uint)type);
		
		NetworkDispatcher.Instance.SendRequestToServer(pkt);
	}
	
	public void OnParseGetTaskReward(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// Read from the request packet, at the position where SubmitGetTaskReward wrote it.
		StatisticsData.INFO_TYPE type = (StatisticsData.INFO_TYPE)(int)pkt_rq.ReadUInt32();
		System.Collections.Generic.List<InstItem> itemDatas = new System.Collections.Generic.List<InstItem>();
		string reward = pkt.ReadString();
		// Each reward entry is an InstItem immediately followed by its BaseItem, so both reads
		// must stay together in this order.
		int rewardCount = pkt.ReadUInt8();
		for(int i = 0; i < rewardCount; i++)
		{
			InstItem inst = InstItem.Write(ref pkt);
			inst.Item = BaseItem.Write(ref pkt);
			itemDatas.Add(inst);
		}
		CommunicationMsg.Instance().AddReward(reward, itemDatas, true);
		
		// A nonzero byte means a follow-up task is in the packet. Otherwise the task list UI is
		// told there is none by passing null.
		if(pkt.ReadUInt8() != 0)
		{
			UITaskList.Instance.OnCompleteTask(type, TaskData.Write(ref pkt));
		}
		else
		{
			UITaskList.Instance.OnCompleteTask(type, null);
		}
	}

	public void SubmitGetMineList()
	{
		MxNetwork.MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		pkt.SetPacketID((uint)PACKET_DEFINE._1052_GET_MINE_LIST);
		
		NetworkDispatcher.Instance.SendRequestToServer(pkt);
	}

	public void OnParseGetMineList(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}

		// Two one-byte level limits and a comma-separated VIP limit string come before the mine
		// list. sMineLimitLv1 is stored but not consulted in this method.
		MineData.sMineLimitLv1 = pkt.ReadUInt8();
		MineData.sMineLimitLv2 = pkt.ReadUInt8();
		MineData.sMineLimitVip = pkt.ReadString();

		System.Collections.Generic.List<MineData> mineList = new System.Collections.Generic.List<MineData>();
		int mineCount = pkt.ReadUInt8();
		for(int i = 0; i < mineCount; i++)
		{
			MineData md = MineData.Write(ref pkt);
			mineList.Add(md);
		}
		// At most one null entry is appended after the real mines. Below sMineLimitLv2 it is added
		// at once. At or above that level, it is added for the first VIP entry whose level the
		// player has not reached.
		if (Mansion.Main.lv < MineData.sMineLimitLv2)
		{
			mineList.Add(null);
		}
		else
		{
			// Each entry is split at 'X', and the left part is stripped of "VIP" and parsed.
			// Example: with "VIP2X1,VIP5X2" and a VIP level of 3, the first entry gives 2 and
			// passes; the second gives 5, so a null is appended and the loop stops. Empty entries,
			// such as one after a trailing comma, are skipped, and any other non-numeric part
			// makes int.Parse throw.
			string[] vipL = MineData.sMineLimitVip.Split(new char[] { ',' });
			foreach (var vL in vipL)
			{
				if (string.IsNullOrEmpty(vL)) continue;
				string vStr = vL.Split(new char[] { 'X' })[0].Replace("VIP", string.Empty);
				if (Mansion.Main.CurVipInfo.lv < int.Parse(vStr))
				{
					mineList.Add(null);
					break;
				}
			}
		}

		// Mansion.Main and UIMineMgr share the same list object, so when a later handler replaces
		// a slot, both see the change. The first entry becomes the current mine. With no mines and
		// no null appended, the list is empty and indexing it throws.
		Mansion.Main.mineList = mineList;
		UIMineMgr.sCurMineList = mineList;
		UIMineMgr.mCurMineData = mineList[0];
		UIMineMgr.sIsPlunderMode = false;
	}

	/// <summary>
	/// The mine index is one-based: handlers use slot mineIndex - 1. Index 1 therefore refers to
	/// the first entry of Mansion.Main.mineList, and index 0 would make the handler look up slot
	/// -1.
	/// </summary>
	public void SubmitSearchMine(byte mineIndex)
	{
		MxNetwork.MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		pkt.SetPacketID((uint)PACKET_DEFINE._1053_SEARCH_MINE);
		
		pkt.Write(mineIndex);
		
		NetworkDispatcher.Instance.SendRequestToServer(pkt);
	}
	
	public void OnParseSearchMine(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The index comes from the request, so it matches what SubmitSearchMine sent. The response
		// then carries a reward string and the updated mine, which replaces the whole slot.
		byte mineIndex = pkt_rq.ReadUInt8();
		string reward = pkt.ReadString();
		CommunicationMsg.Instance().AddReward(reward, null, true);
		Mansion.Main.mineList[mineIndex - 1] = MineData.Write(ref pkt);
	}

	public void SubmitMiningStart(byte mineIndex)
	{
		MxNetwork.MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		pkt.SetPacketID((uint)PACKET_DEFINE._1054_MINGING_START);
		
		pkt.Write(mineIndex);
		
		NetworkDispatcher.Instance.SendRequestToServer(pkt);
	}
	
	public void OnParseMiningStart(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		byte mineIndex = pkt_rq.ReadUInt8();
		// The start time is the local clock at the moment the reply is handled, not a time sent by
		// the server. NewCorpsData is then reset to an empty CorpsData.
		Mansion.Main.mineList[mineIndex - 1].startTime = System.DateTime.Now;
		UICorpsOption.NewCorpsData = new CorpsData();
	}

	public void SubmitSetMineFormation(byte mineIndex, string formation)
	{
		MxNetwork.MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		pkt.SetPacketID((uint)PACKET_DEFINE._1055_SET_MINE_FORMATION);
		
		pkt.Write(mineIndex);
		pkt.Write(formation);
		
		NetworkDispatcher.Instance.SendRequestToServer(pkt);
	}
	
	public void OnParseSetMineFormation(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The response carries no payload here. Both the index and the formation string are
		// recovered from the request and parsed into that mine's defending formation.
		byte mineIndex = pkt_rq.ReadUInt8();
		string strForm = pkt_rq.ReadString();
		Mansion.Main.mineList[mineIndex - 1].ParserDefendFormation(strForm);
	}
	
	public void SubmitGetMineReward(byte mineIndex)
	{
		MxNetwork.MxNwkPacket pkt = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		pkt.SetPacketID((uint)PACKET_DEFINE._1056_GET_MINE_REWARD);
		
		pkt.Write(mineIndex);
		
		NetworkDispatcher.Instance.SendRequestToServer(pkt);
	}
	
	public void OnParseGetMineReward(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		byte mineIndex = pkt_rq.ReadUInt8();
		// Same layout as the search response: a reward string shown through CommunicationMsg, then
		// a full MineData that replaces the slot.
		string reward = pkt.ReadString();
		CommunicationMsg.Instance().AddReward(reward, null, true);
		Mansion.Main.mineList[mineIndex - 1] = MineData.Write(ref pkt);
	}
	
	public void OnParseGetMansionBase(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// Assigns a new Mansion object, so code that kept a reference to the previous Mansion.Main
		// keeps the old data. The level data read next comes from the same packet and must follow
		// the base data.
		Mansion.Main = Mansion.WriteBaseData(ref pkt);
		UIMansionUpdate.CurLvData = Mansion.UpdateData.Write(ref pkt);
	}

	public void OnParseGetMansionEquip(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// Passes Mansion.Main by reference, so the equipment data goes into whatever Mansion.Main
		// currently holds, as set by a base or full mansion packet.
		Mansion.WriteEquipData(ref Mansion.Main, ref pkt);
	}

	public void OnParseGetMansionHero(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// Like the equipment packet, this writes hero data into whatever Mansion.Main currently
		// holds.
		Mansion.WriteCharacterData(ref Mansion.Main, ref pkt);
	}

	public void SubmitGetRandomName(bool isMale)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1002_REQUEST_RANDOM_NAME);
		
		// Sent as one byte: 1 for male, 0 otherwise.
		p.Write((byte)(isMale ? 1 : 0));
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseGetRandomName(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string name = pkt.ReadString();
		
		// Stored in a static on BtnCreateCharacter rather than returned, so the UI reads it from
		// there.
		BtnCreateCharacter.RandomName = name;
	}

	public void SubmitGetMansion(DeviceInfo info, uint serverId, string version,  string sdkType, string UserName, string password)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1004_GET_MANSION);

		// The device information goes into the packet first, through DeviceInfo.Read with the
		// packet passed by reference. The login fields follow in the same order as
		// SubmitCheckReconnect, without the trailing uid.
		DeviceInfo.Read(info, ref p);
		p.Write(serverId);
		p.Write(version);
		p.Write(sdkType);
		p.Write(UserName);
		p.Write(password);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseGetMansion(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		// Any failure leaves the game. Result 9008 goes to BtnJoinGM.JoinGame, and every other
		// nonzero result disconnects from the game server. Nothing is read from a failed packet.
		if(pkt.GetPacketResult() != 0u){
			
			if(pkt.GetPacketResult() == 9008u)
			{
				BtnJoinGM.JoinGame();
			}
			else
			{
				NetworkDispatcher.Instance.DisconnectGameServer();
			}
			return;
		}
		// The read order is fixed: a UInt16 stored as CureGold, the mansion itself, the primer
		// values, an optional PvP block, then the corps data.
		PurchasetMsg.Instance().CureGold = pkt.ReadUInt16();
		Mansion.Write(ref Mansion.Main, ref pkt);
		
		// Fills the existing primerList array in place, one Int32 per element, so the server must
		// send exactly as many values as the array already holds.
		for(int i = 0; i < Mansion.Main.primerList.Length; i++)
		{
			Mansion.Main.primerList[i] = pkt.ReadInt32();
		}
		
		// A zero byte means no PvP block follows, and pvpSystemInfo keeps its earlier value.
		bool has_pvp_data = pkt.ReadUInt8() != 0 ? true : false;
		if(has_pvp_data)
		{
			Mansion.Main.pvpSystemInfo = PvPSystemInfo.Write(ref pkt);
		}
		
		Mansion.Main.corpsData = CorpsData.Write(ref pkt);
		// Corps members that arrive with a hero name but no hero object are linked to the hero of
		// that name in the mansion. Members with an empty name stay without a hero.
		for(int i = 0; i < Mansion.Main.corpsData.MemberInfos.Length; i++)
		{
			if(Mansion.Main.corpsData.MemberInfos[i].Hero == null 
				&& !string.IsNullOrEmpty(Mansion.Main.corpsData.MemberInfos[i].HeroName))
			{
				Mansion.Main.corpsData.MemberInfos[i].Hero
					 = Mansion.Main.GetHero(Mansion.Main.corpsData.MemberInfos[i].HeroName);
			}
		}
		// The lobby is entered only after the mansion, the corps and the hero links are in place.
		BtnCreateCharacter.EnterLobby();
	}
	
	public void SubmitCreateMansion(string mansionName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1003_CREATE_MANSION);
		
		p.Write(mansionName);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseCreateMansion(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// Same data as OnParseGetMansion in a different layout: no leading CureGold, no PvP flag,
		// and the corps data comes before the primer values. The two handlers therefore read in
		// different orders.
		Mansion.Write(ref Mansion.Main, ref pkt);
		
		Mansion.Main.corpsData = CorpsData.Write(ref pkt);
		for(int i = 0; i < Mansion.Main.corpsData.MemberInfos.Length; i++)
		{
			if(Mansion.Main.corpsData.MemberInfos[i].Hero == null 
				&& !string.IsNullOrEmpty(Mansion.Main.corpsData.MemberInfos[i].HeroName))
			{
				Mansion.Main.corpsData.MemberInfos[i].Hero
					 = Mansion.Main.GetHero(Mansion.Main.corpsData.MemberInfos[i].HeroName);
			}
		}
		
		for(int i = 0; i < Mansion.Main.primerList.Length; i++)
		{
			Mansion.Main.primerList[i] = pkt.ReadInt32();
		}
		
		BtnCreateCharacter.EnterLobby();
	}
	
	public void SubmitLeaveMansion()
	{
		// Sent as a message, not a request. The bound handler only checks the result code and
		// changes no state.
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_MESSAGE);
		p.SetPacketID((uint)PACKET_DEFINE._1005_LEAVE_MANSION);
	
		NetworkDispatcher.Instance.SendMsgToServer(p);
	}

	private void OnParseLeaveMansion(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
	}
	
	public void SubmitGetNpcHero()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1006_GET_NPC_HERO);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseGetNpcHero(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The hero table is cleared and rebuilt from the packet, keyed by each entry's name. The
		// count is one byte, so one packet holds at most 255 entries. A name repeated within one
		// packet is passed to Add a second time.
		BaseCharacter.CharacterList.Clear();
		int count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseCharacter baseDt = BaseCharacter.Write(ref pkt);
			BaseCharacter.CharacterList.Add(baseDt.name, baseDt);
		}
	}
	
	public void SubmitGetNpcMonster()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1007_GET_NPC_MONSTER);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseGetNpcMonster(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// Same clear-and-rebuild pattern, for the monster table.
		BaseCharacter.MonsterList.Clear();
		int count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseCharacter baseDt = BaseCharacter.Write(ref pkt);
			BaseCharacter.MonsterList.Add(baseDt.name, baseDt);
		}
	}

	public void SubmitGetNpcGuard()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1008_GET_NPC_GUARD);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseGetNpcGuard(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// A UInt16 stored as UnlockGuardGold comes before the guard list.
		PurchasetMsg.Instance().UnlockGuardGold = pkt.ReadUInt16();
		BaseCharacter.GuardList.Clear();
		int count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseCharacter baseDt = BaseCharacter.Write(ref pkt);
			BaseCharacter.GuardList.Add(baseDt.name, baseDt);
		}
	}

	public void SubmitGetItemGear()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1009_GET_ITEM_GEAR);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseGetItemGear(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// GearList is rebuilt, but ItemList is not cleared here. The gear entries are therefore
		// added on top of whatever ItemList already holds from an inventory packet.
		BaseItem.GearList.Clear();
		int count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseEquip baseDt = BaseEquip.WriteEquip(ref pkt);
			BaseItem.GearList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}
	}
	
	public void SubmitGetItemInventory()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1010_GET_ITEM_INVENTORY);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseGetItemInventory(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// ItemList is cleared once at the start and then receives every item from each category
		// block below. It ends as the union of all categories, so item names must be unique across
		// them.
		BaseItem.ItemList.Clear();

		InstCharacter.HeroExpList.Clear();
		// A hero experience table: a one-byte count followed by that many UInt32 values.
		int nHeroExpCnt = pkt.ReadUInt8();
		for(int i=0; i<nHeroExpCnt; i++)
		{
			InstCharacter.HeroExpList.Add(pkt.ReadUInt32());
		}

		// Each price arrives as an Int32 and is narrowed. The ushort casts keep only the low 16
		// bits, so 70000 would become 4464.
		PurchasetMsg.Instance().EquipSale = (ushort)pkt.ReadInt32();
		PurchasetMsg.Instance().SoulSale = (ushort)pkt.ReadInt32();
		PurchasetMsg.Instance().SoulPill = (ushort)pkt.ReadInt32();
		PurchasetMsg.Instance().SoulMoney = (ushort)pkt.ReadInt32();
		PurchasetMsg.Instance().Recruit10Money = (uint)pkt.ReadInt32();
		PurchasetMsg.Instance().Recruit10Gold = (uint)pkt.ReadInt32();
		PurchasetMsg.Instance().PillToExp = (uint)pkt.ReadInt32();
		
		// These are static fields on InstCharacter, InstItem and BaseEquip, so the new values
		// apply to every object of those types.
		InstCharacter.baseDepExp = pkt.ReadInt32();
		InstCharacter.deltaDepLv = pkt.ReadUInt8();
		InstItem.MaxLvLimitBase = pkt.ReadUInt8();
		InstItem.DevResExp = pkt.ReadInt32();
		InstItem.DevResRate = pkt.ReadInt32();
		
		BaseEquip.Skill2Unlock = pkt.ReadUInt8();
		BaseEquip.Skill3Unlock = pkt.ReadUInt8();

		// From here on, each block is a one-byte count followed by its entries. Each entry is
		// added both to its own table and to ItemList. The block order must match the server
		// exactly, because nothing in the stream marks where a block begins.
		BaseItem.HostSkillList.Clear();
		int count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseEquip baseDt = BaseEquip.WriteEquip(ref pkt);
			BaseItem.HostSkillList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}
		
		BaseItem.InventoryList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseEquip baseDt = BaseEquip.WriteEquip(ref pkt);
			BaseItem.InventoryList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}
		
		BaseItem.OtherItemList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseItem baseDt = BaseItem.Write(ref pkt);
			BaseItem.OtherItemList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}
		
		// A second block with no Clear before it, so these entries are merged into OtherItemList
		// along with the previous block.
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseItem baseDt = BaseItem.Write(ref pkt);
			BaseItem.OtherItemList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		BaseItem.SoulItemList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseItem baseDt = HeroSoul.WriteSoul(ref pkt);
			BaseItem.SoulItemList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		// The gear table is rebuilt here as well, replacing whatever a separate gear packet loaded
		// earlier.
		BaseItem.GearList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseEquip baseDt = BaseEquip.WriteEquip(ref pkt);
			BaseItem.GearList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		BaseItem.RaceFormItemList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			RaceForm baseDt = RaceForm.WriteRaceForm(ref pkt);
			BaseItem.RaceFormItemList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		BaseItem.JewelryItemList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseItem baseDt = BaseItem.Write(ref pkt);
			BaseItem.JewelryItemList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		BaseItem.AmuletItemList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseItem baseDt = BaseItem.Write(ref pkt);
			BaseItem.AmuletItemList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		BaseItem.BootsItemList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseItem baseDt = BaseItem.Write(ref pkt);
			BaseItem.BootsItemList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		BaseItem.RewardBoxList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseItem baseDt = RewardBox.WriteRewardBox(ref pkt);
			BaseItem.RewardBoxList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		BaseItem.SynthesisItemList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			SynthesisData baseDt = SynthesisData.Write(ref pkt);
			BaseItem.SynthesisItemList.Add(baseDt.name, baseDt);
			BaseItem.ItemList.Add(baseDt.name, baseDt);
		}

		// Exactly five Int32 values are read into the first five slots of QualityLimitLv, with no
		// count in the stream.
		for(int i = 0; i < 5; i++)
		{
			InstCharacter.QualityLimitLv[i] = pkt.ReadInt32();
		}
		
		// Two hero blocks follow. Only the first clears CharacterList, so both end up merged in
		// it.
		BaseCharacter.CharacterList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseCharacter baseDt = BaseCharacter.Write(ref pkt);
			BaseCharacter.CharacterList.Add(baseDt.name, baseDt);
		}
		
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseCharacter baseDt = BaseCharacter.Write(ref pkt);
			BaseCharacter.CharacterList.Add(baseDt.name, baseDt);
		}
		
		// MonsterList is cleared before this block, so it replaces any earlier monster table.
		BaseCharacter.MonsterList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseCharacter baseDt = BaseCharacter.Write(ref pkt);
			BaseCharacter.MonsterList.Add(baseDt.name, baseDt);
		}

		// The guard table is rebuilt as the last block. Unlike the separate guard packet, no
		// unlock price comes before it here.
		BaseCharacter.GuardList.Clear();
		count = pkt.ReadUInt8();
		for(int i = 0; i < count; i++)
		{
			BaseCharacter baseDt = BaseCharacter.Write(ref pkt);
			BaseCharacter.GuardList.Add(baseDt.name, baseDt);
		}
	}

	/// <summary>
	/// Sends the formation only when it differs from the current one. A length different from
	/// Mansion.Main.Formation cancels silently, as does a null hero name met before the first
	/// difference. Heroes are compared position by position, so a reordered formation counts as
	/// changed.
	/// </summary>
	public void SubmitSaveFormation(string[] formation, string[] mmForm)
	{
		if (formation.Length != Mansion.Main.Formation.Length)
		{
			return;
		}
		bool bModify = false;
		for (int i = 0; i < formation.Length; i++)
		{
			if (formation[i] == null)
			{
				return;
			}
			string heroName = formation[i];
			if (!heroName.Equals(Mansion.Main.Formation[i]))
			{
				bModify = true;
				break;
			}
		}
		// The servant check runs only when the hero positions are unchanged and a servant list is
		// given. count starts at the number of current servants and drops by one for each listed
		// servant already in MMFormation. A servant not found, or a count left above zero, marks a
		// change. Example: current {A, B} and list ["A", ""]: A matches, count goes from 2 to 1,
		// the empty name is skipped, and 1 remains, so the formation is sent.
		if (bModify == false && mmForm != null)
		{
			int count = Mansion.Main.MMFormation.Count;
			for (int i = 0; i < mmForm.Length; i++)
			{
				// Empty names mark unused servant slots and are skipped. A null entry would make
				// Equals throw.
				if (mmForm[i].Equals(string.Empty))
				{
					continue;
				}

				InstCharacter ic = Mansion.Main.GetServant(mmForm[i]);
				if (!Mansion.Main.MMFormation.Contains(ic))
				{
					bModify = true;
					break;
				}
				else
				{
					count--;
				}
			}
			if (count != 0)
			{
				bModify = true;
			}
		}
		if (bModify == false)
		{
			return;
		}

		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1017_SAVE_FORMATION);
		
		// Each list is prefixed with its length as one byte. A null servant list is sent as a zero
		// count.
		p.Write((byte)formation.Length);
		foreach(string heroName in formation)
		{
			p.Write(heroName);
		}
		
		if(mmForm != null)
		{
			p.Write((byte)mmForm.Length);
			foreach(string name in mmForm)
			{
				p.Write(name);
			}
		}
		else
		{
			p.Write((byte)0);
		}

		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseSaveFormation(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The saved formation comes back from the server as one comma-separated string. Local
		// state therefore follows the server's version rather than the submitted arrays.
		string strFormation = pkt.ReadString();
		string[] formation = strFormation.Split(new char[]{','});
		Mansion.Main.SetFormation(formation);
	}
	
	public void SubmitSaveCorps(CorpsData data)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1018_SAVE_CORPS);

		// Writes an index and a hero name for each member, with no count. OnParseSaveCorps reads
		// exactly five pairs back from this request, reading each index as one byte, so the member
		// array must hold five entries for the reread to line up.
		for(int i = 0; i < data.MemberInfos.Length; i++)
		{
			p.Write(data.MemberInfos[i].Index);
			p.Write(data.MemberInfos[i].HeroName);
		}

		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseSaveCorps(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		bool isInCity = pkt.ReadUInt8() != 0 ? true : false;
		// Changes go into a clone that replaces corpsData in one assignment, so the stored corps
		// is never left half updated. The five members are taken from the request, not the
		// response, and each is relinked to the mansion's hero of that name.
		CorpsData cData = Mansion.Main.corpsData.Clone();
		for(int i = 0; i < 5; i++)
		{
			cData.MemberInfos[i].Index = pkt_rq.ReadUInt8();
			cData.MemberInfos[i].HeroName = pkt_rq.ReadString();
			cData.MemberInfos[i].Hero = Mansion.Main.GetHero(cData.MemberInfos[i].HeroName);
		}
		Mansion.Main.corpsData = cData;
	}
	
	public void SubmitSelectCorpsForm(string name)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1019_SELECT_CORPSFORM);
		
		p.Write(name);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseSelectCorpsForm(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}

		string name = pkt.ReadString();
		// The server echoes the chosen form name, and that echo is what gets stored.
		Mansion.Main.corpsData.RaceFormName = name;
	}

	public void SubmitGetRecruit(int index)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1011_GET_RECRUIT);
		// The index is narrowed to one byte, so values above 255 wrap.
		p.Write((byte)index);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseGetRecruit(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}

		// The checks are tried in order. A name containing 将魂 adds souls, and a name containing 碎片
		// adds synthesis pieces. A known hero name becomes a new hero when the count is 0;
		// otherwise it adds that many souls under the name with 将魂 appended, so hero "X" with
		// count 5 adds five "X将魂". Anything else is added as one equipment item, whatever the
		// count.
		string item = pkt.ReadString();
		ushort num = pkt.ReadUInt16();
		if(item.Contains("将魂"))
		{
			Mansion.Main.AddHeroSoul(item, num);
		}
		else if(item.Contains("碎片"))
		{
			Mansion.Main.AddSynthesisItem(item, num);
		}
		else if(BaseCharacter.CharacterList.ContainsKey(item))
		{
			if(num == 0)
			{
				// This UInt32 is present only in the new-hero case, so the packet layout depends
				// on which branch is taken.
				uint depExpMax = pkt.ReadUInt32();
				BaseCharacter bc = BaseCharacter.CharacterList[item];
				InstCharacter ic = new InstCharacter();
				ic.Create(bc);
				// The new hero is built from its base entry and raised to quality 1 before it is
				// added.
				ic.QualityUp(1, bc);
				ic.depExpMax = depExpMax;
				Mansion.Main.AddHero(ic);
			}
			else
			{
				Mansion.Main.AddHeroSoul(item + "将魂", num);
			}
		}
		else
		{
			Mansion.Main.AddEquip(item, 1);
		}
		// The effect plays for every outcome, with the raw name and count.
		UIRecruitHero.Instance.ShowRecruitFx(item, num);
	}
	
	public void SubmitGetRecruit10(int index)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1012_GET_RECRUIT_10);
		p.Write((byte)index);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseGetRecruit10(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}

		// The balances arrive as absolute values and replace the local money and gold. One
		// depExpMax is read for the whole batch and given to every new hero below.
		Mansion.Main.money = pkt.ReadUInt64();
		Mansion.Main.gold = pkt.ReadUInt64();
		int index = pkt.ReadInt32();
		uint depExpMax = pkt.ReadUInt32();

		string[] items = new string[10];
		ushort[] nums = new ushort[10];
		// Exactly ten entries, with no count in the stream. Here 碎片 is tested before 将魂, the
		// reverse of the single recruit, so a name containing both markers lands in different
		// branches in the two handlers.
		for(int i = 0; i < 10; i++)
		{
			string item = pkt.ReadString();
			ushort num = pkt.ReadUInt16();
			if(item.Contains("碎片"))
			{
				Mansion.Main.AddSynthesisItem(item, num);
			}
			else if(item.Contains("将魂"))
			{
				Mansion.Main.AddHeroSoul(item, num);
			}
			else
			{
				if(!BaseCharacter.CharacterList.ContainsKey(item))
				{
					Mansion.Main.AddEquip(item, 1);
				}
				else
				{
					if(num == 0)
					{
						BaseCharacter bc = BaseCharacter.CharacterList[item];
						InstCharacter ic = new InstCharacter();
						ic.Create(bc);
						ic.QualityUp(1, bc);
						ic.depExpMax = depExpMax;
						Mansion.Main.AddHero(ic);
					}
					else
					{
						Mansion.Main.AddHeroSoul(item + "将魂", num);
					}
				}
			}
			// The raw names and counts are kept in order for the ten-result display.
			items[i] = item;
			nums[i] = num;
		}

		UIRecruitHero.Instance.ShowRecruit10(items, nums);
	}

	public void SubmitGetDefendData()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1020_GET_DEFEND_DATA);
	
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseGetDefendData(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{	
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}

		// The defend data is replaced as a whole.
		Mansion.Main.defendData = DefendData.Write(ref pkt);
	}
	
	public void SubmitGetPvEMapMark(byte mapIndex, bool isHero)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1021_GET_PVE_MAP_MARK);
		p.Write(mapIndex);
		// The hero flag goes out as one byte, 1 or 0.
		p.Write((byte)(isHero ? 1 : 0));
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseGetPvEMapMark(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The map index and the flag are read from the response, not the request.
		byte mapIndex = pkt.ReadUInt8();
		bool isHero = pkt.ReadUInt8() != 0 ? true : false;
		Mansion.PvEStageInfo.FightMarkInfo fkInfo;
		// The loop count is one byte, read once in the initializer. Each mark is a level byte and
		// a UInt32 cast to FIGHT_MARK, and is passed to AddFightMarkInfo for that map and flag.
		for(int i = pkt.ReadUInt8(); i > 0; i--)
		{
			fkInfo = new Mansion.PvEStageInfo.FightMarkInfo();
			fkInfo.level = pkt.ReadUInt8();
			fkInfo.mark = (FightReport.FIGHT_MARK)(int)pkt.ReadUInt32();
			Mansion.Main.pveStageInfo.AddFightMarkInfo(mapIndex, isHero, fkInfo);
		}
	}
	
	public void SubmitUpdateMansionSkill(string hostSkill, string soulName, uint count)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1022_UPDATE_MANSION_SKILL);
		
		p.Write(hostSkill);
		p.Write(soulName);
		p.Write(count);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseUpdateMansionSkill(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The arguments are read back from the request in the order SubmitUpdateMansionSkill wrote
		// them.
		string hostSkill = pkt_rq.ReadString();
		string soulName = pkt_rq.ReadString();
		uint count = pkt_rq.ReadUInt32();

		Mansion.GuardInfo gInfo = Mansion.Main.GetHeroSoul(soulName);
		// The soul count is a uint, so the subtraction is clamped at zero: spending 10 while
		// holding 7 gives 0, and holding 12 gives 2.
		if(gInfo.count < count)
		{
			gInfo.count = 0;
		}
		else
		{
			gInfo.count -= count;
		}
		
		// The response carries the skill's new state. The level is applied through LvUp with the
		// base entry from HostSkillList, and then the exp and its cap are copied over.
		InstItem inst = InstItem.Write(ref pkt);
		InstItem info = Mansion.Main.GetHostSkill(hostSkill);
		info.LvUp(inst.Lv, BaseItem.ITEM_TYPE.主公技, BaseItem.HostSkillList[hostSkill]);
		info.Exp = inst.Exp;
		info.ExpMax = inst.ExpMax;
	}
	
	public void SubmitSelectMansionSkill(string name)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1023_SELECT_MANSION_SKILL);
		p.Write(name);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseSelectMansionSkill(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The selected skill name is taken from the response.
		Mansion.Main.curHostSkill = pkt.ReadString();
	}
	
	public void SubmitGetMansionUpdateData()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1024_GET_MANSION_UPDATE_DATA);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseGetMansionUpdateData(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// A UInt16 stored as sCompleteGold comes first, then the current level data, then an
		// optional next level.
		UIMansionUpdate.sCompleteGold = pkt.ReadUInt16();
		UIMansionUpdate.CurLvData = Mansion.UpdateData.Write(ref pkt);
		byte hasUpdateData = pkt.ReadUInt8();
		if(hasUpdateData != 0)
		{
			UIMansionUpdate.UpdateLvData = Mansion.UpdateData.Write(ref pkt);
		}
		else
		{
			// Without next-level data, UpdateLvData refers to the same object as CurLvData.
			UIMansionUpdate.UpdateLvData = UIMansionUpdate.CurLvData;
		}
	}

	public void SubmitRenameServant(string srcName, string newName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1029_RENAME_SERVANT);
		
		p.Write(srcName);
		p.Write(newName);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseRenameServant(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			// On failure the rename UI is reset before returning, so it is not left waiting.
			UIRename.Reset();
			return;
		}

		string srcName = pkt.ReadString();
		string newName = pkt.ReadString();
		
		// The names come from the response. The servant is renamed only if found, but
		// UIRename.Rename runs either way.
		InstCharacter ic = Mansion.Main.GetServant(srcName);
		if (ic != null)
		{
			ic.byName = newName;
		}
		UIRename.Rename();
	}
	
	public void SubmitSkillLvUp(string heroName, byte skillIndex)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1028_SKILL_LVUP);
		
		p.Write(heroName);
		p.Write(skillIndex);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseSkillLvUp(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string heroName = pkt_rq.ReadString();
		// skillIndex is one-based: index 1 targets instItems[0] and bsc.skills[0].
		int skillIndex = pkt_rq.ReadUInt8();
		
		uint expMax = pkt.ReadUInt32();
		// Money is replaced by the server's balance.
		Mansion.Main.money = pkt.ReadUInt64();
		byte skillLv = pkt.ReadUInt8();

		InstCharacter ic = Mansion.Main.GetHero(heroName);
		ic.instItems[skillIndex - 1].LvUp(skillLv, BaseItem.ITEM_TYPE.技能, ic.bsc.skills[skillIndex - 1]);
		// The hero name also serves as the key of its base character. After the level change, the
		// skill's effect values are recalculated from the hero level and the new skill level. This
		// requires the skill item to be a BaseEquip; otherwise the cast throws.
		BaseCharacter bs = BaseCharacter.CharacterList[heroName];
		BaseEquip bequip = (BaseEquip)ic.instItems[skillIndex - 1].Item;
		bequip.InitEffectValue(ic, bs,ic.Lv,ic.instItems[skillIndex - 1].Lv);
		
		if(UINpcHouse.Instance != null)
		{
			UINpcHouse.Instance.ShowFxSkill();
		}
	}
	
	public void SubmitCollectPill()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1027_COLLECT_PILL);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseCollectPill(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		uint depExp = pkt.ReadUInt32();
		ulong pill = pkt.ReadUInt64();
		
		// The pill total is replaced. The stove's collection timer restarts at the local time,
		// with its count set to zero.
		Mansion.Main.expPill = pill;
		Mansion.Main.PillDevice.lastTime = System.DateTime.Now;
		Mansion.Main.PillDevice.curCount = 0;
		// GetCrystal is an optional callback; it is called with the depExp value only when
		// something is assigned to it.
		if (Date.Instance().GetCrystal != null)
		{
			Date.Instance().GetCrystal(depExp);
		}
	}
	
	public void SubmitUpdateStove()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1025_UPDATE_STOVE);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseUpdateStove(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		// sUpdateDev is cleared before the flag is read, so a reply without a next level leaves no
		// stale preview. Only a flag byte of exactly 1 means a second device follows.
		UIUpdateStove.sCurDev = HouseDevice.Write(ref pkt);
		UIUpdateStove.sUpdateDev = null;
		byte hasUpdate = pkt.ReadUInt8();
		if(hasUpdate == 1)
		{	
			UIUpdateStove.sUpdateDev = HouseDevice.Write(ref pkt);
		}
	}

	public void SubmitUpdateStoveComplete()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1026_UPDATE_STOVE_COMPLETE);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseUpdateStoveComplete(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		Mansion.Main.money = pkt.ReadUInt64();
		// The new stove state from the server becomes PillDevice.
		Mansion.Main.PillDevice = HouseDevice.Write(ref pkt);
		HouseDevice updateDev = null;
		if(pkt.ReadUInt8() == 1)
		{
			updateDev = HouseDevice.Write(ref pkt);
		}
		// The UI's current device becomes its previous preview, not the freshly read PillDevice.
		// The next preview is the optional device from this reply, or null.
		UIUpdateStove.sCurDev = UIUpdateStove.sUpdateDev;
		UIUpdateStove.sUpdateDev = updateDev;

		// The level-up effect is created once the state has been updated.
		GameDate.Instance().InitGameObjWithZ("UI-FX_DanLuLevelUp", GameDate.ResType.特效);
	}

	public void SubmitGetPrimerPhase(PrimerData.PRIMER_TYPE type, int phase)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1030_GET_PRIMER_PHASE);
		
		p.Write(0u);
		p.Write(phase);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseGetPrimerPhase(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
	}

	public void SubmitTeachMMOver(string name, bool bSuccessful)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1032_TEACH_MM_OVER);

		p.Write(name);
		// The success flag goes out as one byte.
		p.Write((byte)(bSuccessful ? 1 : 0));

		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseTeachMMOver(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if (pkt.GetPacketResult() != 0u)
		{
			return;
		}

		string name = pkt.ReadString();
		byte bSuccessful = pkt.ReadUInt8();
	}

	public void SubmitAddMMLife(string name, bool purchase)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1033_ADD_MM_LIFE);

		p.Write(name);
		p.Write((byte)(purchase ? 1 : 0));
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseAddMMLife(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if (pkt.GetPacketResult() != 0u)
		{
			return;
		}

		// The servant lookup happens first because the name comes first in the stream. Gold is
		// updated even when no servant of that name exists.
		InstCharacter mm = Mansion.Main.GetServant(pkt.ReadString());
		int life = pkt.ReadInt32();
		Mansion.Main.gold = pkt.ReadUInt64();
		if (mm != null)
		{
			mm.Life = life;
		}
	}

	public void SubmitGenericHero(string soulName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1034_GENERIC_HERO);
		p.Write(soulName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}

	private void OnParseGenericHero(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string name = pkt.ReadString();
		uint soulCount = pkt.ReadUInt32();
		byte lv = pkt.ReadUInt8();
		uint devRes = pkt.ReadUInt32();
		uint depExpMax = pkt.ReadUInt32();
		Mansion.Main.money = pkt.ReadUInt64();
		Mansion.Main.expPill = pkt.ReadUInt64();
		
		// A level of 1 means the souls produced a new hero. Its full data follows in the packet,
		// and it becomes the current hero in the hero house UI. Any other level raises the quality
		// of an existing hero, whose name is the soul name with 将魂 removed.
		if(lv == 1)
		{
			InstCharacter ic = InstCharacter.Write(ref pkt);
			Mansion.Main.AddHero(ic);
			
			UIHeroSoul.PlayGenericChar(name, ic);
			UINpcHouse.CurNpc = ic;
		}
		else
		{
			string iName = name.Replace("将魂", string.Empty);
			InstCharacter ic = Mansion.Main.GetHero(iName);
			if(ic != null)
			{
				ic.QualityUp(lv, BaseCharacter.CharacterList[iName]);
				UIHeroSoul.PlayQualityUp(name, ic);
				
				if(UINpcHouse.Instance != null)
				{
					UINpcHouse.Instance.ShowQualityUpInfo();
				}
			}
		}
		
		// Keyed by the soul name, not the hero name. The server's remaining count replaces the
		// local one.
		Mansion.Main.HeroSoulInfos[name].count = soulCount;
	}
	
	public void SubmitEatSoul(string soulName, uint count)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1035_EAT_SOUL);
		p.Write(soulName);
		p.Write(count);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseEatSoul(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}

		string name = pkt.ReadString();
		uint soulCount = pkt.ReadUInt32();	
		int life = pkt.ReadInt32();
		// The hero name is derived by removing 将魂 from the soul name. The hero's life is set only
		// if the hero is found, while the soul count is set regardless.
		string iName = name.Replace("将魂", string.Empty);
		InstCharacter ic = Mansion.Main.GetHero(iName);
		if(ic != null)
		{
			ic.Life = life;
		}
		
		Mansion.Main.HeroSoulInfos[name].count = soulCount;
	}
	
	public void SubmitSaleSoul(string soulName, ushort count)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1036_SALE_SOUL);
		p.Write(soulName);
		p.Write(count);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseSaleSoul(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The name and count come from the request. The local soul count is reduced by the
		// requested count rather than set from the server.
		string soulName = pkt_rq.ReadString();
		ushort count = pkt_rq.ReadUInt16();
		uint gainPillCount = pkt.ReadUInt32();
		// The pill total is replaced with the server's value. gainPillCount is only passed to the
		// effect.
		Mansion.Main.expPill = pkt.ReadUInt64();
		
		Mansion.Main.HeroSoulInfos[soulName].count -= count;
		if(UISoulHouse.Instance != null)
		{
			UISoulHouse.Instance.OnSaleSoul(soulName);
		}
		UISoulHouse.PlayFx(gainPillCount);
	}
	
	public void SubmitHeroDevelop(string heroName, int devResCount, string[] equipNames, int[] equipCounts)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1037_HERO_DEVELOP);
		p.Write(heroName);
		p.Write(devResCount);
		// Each equipment name is followed by its count, so equipCounts needs at least as many
		// entries as equipNames.
		p.Write((byte)equipNames.Length);
		for(int i = 0; i < equipNames.Length; i++)
		{
			p.Write(equipNames[i]);
			p.Write(equipCounts[i]);
		}
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseHeroDevelop(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string heroName = pkt_rq.ReadString();
		int devResCount = pkt_rq.ReadInt32();
		
		InstCharacter ic = Mansion.Main.GetHero(heroName);
		
		// The level before the update is kept to decide whether the level-up effect plays.
		byte curLv = ic.depLv;
		
		// The response carries a developRes value only when the request asked to spend some, so
		// this read depends on what was submitted.
		if(devResCount > 0)
		{
			Mansion.Main.developRes = pkt.ReadInt32();
		}
		int depMaxUpdate = pkt.ReadInt32();
		ic.depExp = pkt.ReadUInt32();
		ic.depLv = pkt.ReadUInt8();
		ic.depExpMax = pkt.ReadUInt32();
		
		UIHeroDevelop.Instance.DevelopSuccess();
		if(curLv < ic.depLv)
		{
			UIHeroDevelop.Instance.ShowFxDevelopUp();
		}
			
	}
	
	public void SubmitHeroEatPill(string heroName, uint pill)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1038_HERO_EAT_PILL);
		p.Write(heroName);
		p.Write(pill);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseHeroEatPill(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string heroName = pkt_rq.ReadString();
		uint eatPill = pkt_rq.ReadUInt32();
		
		ulong expPill = pkt.ReadUInt64();
		ulong heroExp = pkt.ReadUInt64();
		byte heroLv = pkt.ReadUInt8();
		
		InstCharacter ic = Mansion.Main.GetHero(heroName);
		// LvUp runs only when the level changed. The server's experience is written afterwards, so
		// it is the final value.
		if(ic.Lv != heroLv)
		{
			ic.LvUp(heroLv, BaseCharacter.CharacterList[ic.bsc.name]);
		}
		
		ic.Exp = heroExp;
		Mansion.Main.expPill = expPill;
	}
	
	public void SubmitHeroEatPillFast(string heroName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1039_HERO_EAT_PILL_FAST);
		p.Write(heroName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseHeroEatPillFast(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// Same response layout as the normal pill feed; only the hero name is in the request.
		string heroName = pkt_rq.ReadString();
		
		ulong expPill = pkt.ReadUInt64();
		ulong heroExp = pkt.ReadUInt64();
		byte heroLv = pkt.ReadUInt8();
		
		InstCharacter ic = Mansion.Main.GetHero(heroName);
		if(ic.Lv != heroLv)
		{
			ic.LvUp(heroLv, BaseCharacter.CharacterList[ic.bsc.name]);
		}
		
		ic.Exp = heroExp;
		Mansion.Main.expPill = expPill;
	}
	
	public void SubmitWeaponLvUp(string heroName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1040_WEAPON_LVUP);
		p.Write(heroName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseWeaponLvUp(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The hero name comes from the response. Fields arrive as the hero name, a UInt64, money,
		// the weapon level and the new weapon ExpMax.
		string heroName = pkt.ReadString();
		ulong expMax = pkt.ReadUInt64();
		Mansion.Main.money = pkt.ReadUInt64();
		byte weaponLv = pkt.ReadUInt8();
		
		ulong newExpMax = pkt.ReadUInt64();
		
		InstCharacter ic = Mansion.Main.GetHero(heroName);
		if(ic != null)
		{
			// After the weapon update, LvUp is run again at the hero's unchanged level, with the
			// base entry found under the hero's name.
			ic.instWeapon.LvUp(weaponLv, BaseItem.ITEM_TYPE.装备, ic.bsc.weapon);
			ic.instWeapon.ExpMax = newExpMax;
			ic.LvUp(ic.Lv, BaseCharacter.CharacterList[ic.name]);
		}
		
		if(UIWeaponHouse.Instance != null)
		{
			UIWeaponHouse.Instance.LvUpSuccess();
		}
	}
	
	public void SubmitWeaponLvSwap(string heroName1, string heroName2)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1041_WEAPON_LVSWAP);
		p.Write(heroName1);
		p.Write(heroName2);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseWeaponLvSwap(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string heroName1 = pkt.ReadString();
		string heroName2 = pkt.ReadString();
		ulong weaponSwapPrice = pkt.ReadUInt64();
		
		InstCharacter ic1 = Mansion.Main.GetHero(heroName1);
		InstCharacter ic2 = Mansion.Main.GetHero(heroName2);
		
		if(ic1 != null && ic2 != null)
		{
			// Level, exp and cap are swapped field by field through temporaries.
			byte tempLv = ic1.instWeapon.Lv;
			ulong tempExp = ic1.instWeapon.Exp;
			ulong tempExpMax = ic1.instWeapon.ExpMax;
			
			ic1.instWeapon.Lv = ic2.instWeapon.Lv;
			ic1.instWeapon.Exp = ic2.instWeapon.Exp;
			ic1.instWeapon.ExpMax = ic2.instWeapon.ExpMax;
			
			ic2.instWeapon.Lv = tempLv;
			ic2.instWeapon.Exp = tempExp;
			ic2.instWeapon.ExpMax = tempExpMax;
		}
		
		// The price is subtracted from local money even when either hero is missing.
		Mansion.Main.money -= weaponSwapPrice;
		UIWeaponHouse.Instance.LvSwapSuccess();
	}

	public void SubmitEquipLvUp(BaseItem.ITEM_TYPE type, string heroName, string equipName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1042_EQUIP_LVUP);
		// The type is sent as a uint before the hero name, and the handler reads both back from
		// the request.
		p.Write((uint)type);
		p.Write(heroName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseEquipLvUp(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		BaseItem.ITEM_TYPE type = (BaseItem.ITEM_TYPE)pkt_rq.ReadUInt32();
		string heroName = pkt_rq.ReadString();

		ulong expMax = pkt.ReadUInt64();
		Mansion.Main.money = pkt.ReadUInt64();
		byte equipLv = pkt.ReadUInt8();
		
		InstCharacter ic = Mansion.Main.GetHero(heroName);
		if(ic != null)
		{
			InstItem equip = null;
			// The item type selects the slot: 饰品 is slot 0, 护符 slot 1, 靴子 slot 2. Any other type
			// leaves equip null, so the hero is left unchanged, although money has already been
			// replaced.
			if(type == BaseItem.ITEM_TYPE.饰品)
			{
				equip = ic.instEquips[0];
			}
			else if(type == BaseItem.ITEM_TYPE.护符)
			{
				equip = ic.instEquips[1];
			}
			else if(type == BaseItem.ITEM_TYPE.靴子)
			{
				equip = ic.instEquips[2];
			}
			if(equip != null)
			{
				equip.Lv = equipLv;
				// The cost of the next level becomes ExpMax; for example, equipLv 3 stores the cost
				// of level 4.
				equip.ExpMax = BaseItem.GetEquipLvUpMoney(equipLv + 1, equip.Item.useLv);
				// With the new level and cost stored, the hero's LvUp runs at its current level.
				ic.LvUp(ic.Lv, BaseCharacter.CharacterList[ic.name]);
			}
		}
		
		// If the equipment house is open, the effect matching the item type plays.
		if(UIEquipHouse.Instance != null)
		{
			if(type == BaseItem.ITEM_TYPE.饰品)
			{
				UIEquipHouse.Instance.ShowFxJewelry();
			}
			else if(type == BaseItem.ITEM_TYPE.护符)
			{
				UIEquipHouse.Instance.ShowFxAmulet();
			}
			else if(type == BaseItem.ITEM_TYPE.靴子)
			{
				UIEquipHouse.Instance.ShowFxBoots();
			}
		}
	}
	
	public void SubmitJewelryChange(string heroName, string equipName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1043_JEWELRY_CHANGE);
		p.Write(heroName);
		p.Write(equipName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	/// <summary>
	/// A newly equipped item starts at level 0 with the cost of level 1; an empty name empties the
	/// slot. One unit leaves the inventory even when the hero is not found.
	/// </summary>
	private void OnParseJewelryChange(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string heroName = pkt_rq.ReadString();
		string equipName = pkt_rq.ReadString();
		// developRes is replaced by the server's value before the hero is touched.
		Mansion.Main.developRes = pkt.ReadInt32();
		
		InstCharacter ic = Mansion.Main.GetHero(heroName);
		if(ic != null && equipName.Length == 0)
		{
			ic.instEquips[0] = null;
			ic.LvUp(ic.Lv, BaseCharacter.CharacterList[ic.name]);
		}
		else if(ic != null)
		{
			// An existing slot object is reused and overwritten; only an empty slot gets a new
			// InstItem.
			if(ic.instEquips[0] == null)
			{
				ic.instEquips[0] = new InstItem();
			}
			// The name must be a key of JewelryItemList, or the lookup fails.
			ic.instEquips[0].Item = BaseItem.JewelryItemList[equipName];
			ic.instEquips[0].Lv = 0;
			ic.instEquips[0].Exp = 0;
			ic.instEquips[0].ExpMax = BaseItem.GetEquipLvUpMoney(1, ic.instEquips[0].Item.useLv);
			ic.instEquips[0].ownerName = ic.name;
			
			ic.LvUp(ic.Lv, BaseCharacter.CharacterList[ic.name]);
		}
		
		Mansion.Main.AddEquip(equipName, -1);
		
		if(UINpcHouse.Instance != null)
		{
			UINpcHouse.Instance.Close();
		}
	}
	
	public void SubmitAmuletChange(string heroName, string equipName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1044_AMULET_CHANGE);
		p.Write(heroName);
		p.Write(equipName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	/// <summary>
	/// Same steps as the jewelry change, applied to slot 1, with the item looked up in
	/// AmuletItemList.
	/// </summary>
	private void OnParseAmuletChange(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string heroName = pkt_rq.ReadString();
		string equipName = pkt_rq.ReadString();
		Mansion.Main.developRes = pkt.ReadInt32();
		
		InstCharacter ic = Mansion.Main.GetHero(heroName);
		if(ic != null && equipName.Length == 0)
		{
			ic.instEquips[1] = null;
			ic.LvUp(ic.Lv, BaseCharacter.CharacterList[ic.name]);
		}
		else if(ic != null)
		{
			if(ic.instEquips[1] == null)
			{
				ic.instEquips[1] = new InstItem();
			}
			ic.instEquips[1].Item = BaseItem.AmuletItemList[equipName];
			ic.instEquips[1].Lv = 0;
			ic.instEquips[1].Exp = 0;
			ic.instEquips[1].ExpMax = BaseItem.GetEquipLvUpMoney(1, ic.instEquips[1].Item.useLv);
			ic.instEquips[1].ownerName = ic.name;

			ic.LvUp(ic.Lv, BaseCharacter.CharacterList[ic.name]);
		}
		
		Mansion.Main.AddEquip(equipName, -1);
		
		if(UINpcHouse.Instance != null)
		{
			UINpcHouse.Instance.Close();
		}
	}
	
	public void SubmitBootsChange(string heroName, string equipName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1045_BOOTS_CHANGE);
		p.Write(heroName);
		p.Write(equipName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	/// <summary>
	/// Same steps as the jewelry change, applied to slot 2, with the item looked up in
	/// BootsItemList.
	/// </summary>
	private void OnParseBootsChange(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string heroName = pkt_rq.ReadString();
		string equipName = pkt_rq.ReadString();
		Mansion.Main.developRes = pkt.ReadInt32();
		
		InstCharacter ic = Mansion.Main.GetHero(heroName);
		if(ic != null && equipName.Length == 0)
		{
			ic.instEquips[2] = null;
			ic.LvUp(ic.Lv, BaseCharacter.CharacterList[ic.name]);
		}
		else if(ic != null)
		{
			if(ic.instEquips[2] == null)
			{
				ic.instEquips[2] = new InstItem();
			}
			ic.instEquips[2].Item = BaseItem.BootsItemList[equipName];
			ic.instEquips[2].Lv = 0;
			ic.instEquips[2].Exp = 0;
			ic.instEquips[2].ExpMax = BaseItem.GetEquipLvUpMoney(1, ic.instEquips[2].Item.useLv);
			ic.instEquips[2].ownerName = ic.name;

			ic.LvUp(ic.Lv, BaseCharacter.CharacterList[ic.name]);
		}
		
		// Runs whether or not the hero was found, and also when the name is empty.
		Mansion.Main.AddEquip(equipName, -1);
		
		if(UINpcHouse.Instance != null)
		{
			UINpcHouse.Instance.Close();
		}
	}
	
	public void SubmitSaleEquip(string equipName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1046_SALE_EQUIP);
		p.Write(equipName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseSaleEquip(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		string equipName = pkt_rq.ReadString();
		// The sold item is removed locally before the response fields are read. The reward shown
		// is the 黄金X prefix plus the amount, so 30 shows as 黄金X30, and money is set to the
		// server's balance.
		Mansion.Main.AddEquip(equipName, -1);
		
		uint standardEquipCount = pkt.ReadUInt32();
		ulong curMoney = pkt.ReadUInt64();
		CommunicationMsg.Instance().AddReward("黄金X" + standardEquipCount.ToString(), null, true);
		Mansion.Main.money = curMoney;
	}
	
	public void SubmitItemSynthesis(string itemName)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1047_ITEM_SYNTHESIS);
		p.Write(itemName);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseItemSynthesis(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		string name = pkt.ReadString();
		BaseItem item = null;
		// An unknown name leaves the inventory unchanged, but the effect still plays. For a known
		// recipe, one target item is added, each material's count is removed, and useCount of the
		// synthesis item is spent.
		if(BaseItem.SynthesisItemList.TryGetValue(name, out item))
		{
			SynthesisData syn = (SynthesisData)item;
			Mansion.Main.AddEquip(syn.targetItem, 1);
			foreach(SynthesisData.MaterialInfo material in syn.materialItems)
			{
				Mansion.Main.AddEquip(material.item, -material.count);
			}
			
			Mansion.Main.RemoveSynthesisItem(syn.name, syn.useCount);
		}
		
		if(UIItemSynthesis.Instance != null)
		{
			UIItemSynthesis.Instance.ShowFx();
		}
	}
	
	public void SubmitUpdateVipInfo(VipContext.INFO_TYPE type)
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1048_UPDATE_VIP_INFO);
		
		p.Write((uint)type);
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseUpdateVipInfo(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		VipContext.INFO_TYPE type = (VipContext.INFO_TYPE)(int)pkt.ReadUInt32();
		int useNum = pkt.ReadInt32();
		int buyNum = pkt.ReadInt32();
		// The server sends how long ago the last free use happened, as a TimeSpan string, and it
		// is turned into a local time: "01:30:00" gives ninety minutes before now. A string that
		// TimeSpan.Parse cannot read throws.
		DateTime lastTime = DateTime.Now - TimeSpan.Parse(pkt.ReadString());
		uint costMGPrice = pkt.ReadUInt32();
		// A balance follows only when a cost was paid: money for 招募刷新1, gold for any other type.
		if(costMGPrice > 0)
		{
			if(type == VipContext.INFO_TYPE.招募刷新1)
			{
				Mansion.Main.money = pkt.ReadUInt64();
			}
			else
			{
				Mansion.Main.gold = pkt.ReadUInt64();
			}
		}
		
		// The enum value, cast to uint, indexes instInfos.
		Mansion.Main.CurVipInfo.instInfos[(uint)(int)type].useNum = useNum;
		Mansion.Main.CurVipInfo.instInfos[(uint)(int)type].buyNum = buyNum;
		Mansion.Main.CurVipInfo.instInfos[(uint)(int)type].lastFreeUseData = lastTime;
	}
	
	public void SubmitGetVipContextList()
	{
		MxNetwork.MxNwkPacket p = new MxNetwork.MxNwkPacket(MxNetwork.MxNwkPacket.MxNwkPacketType.NPT_REQUEST);
		p.SetPacketID((uint)PACKET_DEFINE._1049_GET_VIP_CONTEXT_LIST);
		
		NetworkDispatcher.Instance.SendRequestToServer(p);
	}
	
	private void OnParseGetVipContextList(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// The VIP list is replaced using a one-byte count. The spent total follows the list as a
		// double.
		UIVipContextList.VipContextList.Clear();
		int vipCount = pkt.ReadUInt8();
		for(int i = 0; i < vipCount; i++)
		{
			UIVipContextList.VipContextList.Add(VipContext.Write(ref pkt));
		}
		Mansion.Main.CurVipInfo.spendRmb = pkt.ReadDouble();
	}
	
	private void OnParseAddDignitary(MxNetwork.MxNwkPacket pkt, MxNetwork.MxNwkPacket pkt_rq)
	{
		if(pkt.GetPacketResult() != 0u)
		{
			return;
		}
		
		// totalCount is read first, and then exp replaces the mansion's exp.
		uint totalCount = pkt.ReadUInt32();
		Mansion.Main.exp = pkt.ReadUInt32();
		bool hasLvUp = pkt.ReadUInt8() != 0 ? true : false;
		// Everything after this flag is present only on a level-up: the new level, its level data,
		// an optional next level, and the action value.
		if(hasLvUp)
		{
			Mansion.Main.lv = pkt.ReadUInt8();
			Mansion.UpdateData lvData = Mansion.UpdateData.Write(ref pkt);
			Mansion.Main.LvUp(lvData);
			// The previous current level data is saved in LastLvData before the new data replaces
			// it.
			UIMansionUpdate.LastLvData = UIMansionUpdate.CurLvData;
			UIMansionUpdate.CurLvData = lvData;
			
			byte hasUpdateData = pkt.ReadUInt8();
			if(hasUpdateData != 0)
			{
				UIMansionUpdate.UpdateLvData = Mansion.UpdateData.Write(ref pkt);
			}
			else
			{
				UIMansionUpdate.UpdateLvData = UIMansionUpdate.CurLvData;
			}
			
			Mansion.Main.actionData.curNum = pkt.ReadFloat();
			// The action timer restarts at the local time, and then the update message is shown.
			Mansion.Main.actionData.lastUseTime = DateTime.Now;

			UIShowMsgError.Instance.ShowMansionUpdate();	
		}
	}
}
