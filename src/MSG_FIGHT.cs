/*
 * Fight message ids start at the group id 2000, and each member counts up by one through PvE, PvP,
 * endless battle, tutorial and mine-plunder messages to MSG_FIGHT_END.
 */
using UnityEngine;
using System.Xml.Serialization;

public enum MSG_FIGHT
{
	MSG_FIGHT_ID = 2000,
	//pve
	PVE_MAP_LIST,
	/// <summary>
	/// Values follow declaration order, so inserting a member shifts every later id.
	/// </summary>
	PVE_MAP,
	PVE_MAP_LEVEL,
	PVE_START,
	PVE_OVER,
	PVE_GET_MAP_REWARD,
	PVE_SWEEP,
	PVE_HERO_NUM_RESET,

	//pvp
	PVP_GET_LIST,
	PVP_UPDATE_LIST,
	PVP_START,
	PVP_SELECT_HOUSE,
	PVP_OVER,
	PVP_REVENGE,
	PVP_TEST_DEFEND,

	PVP_RACE_START,
	PVP_RACE,
	PVP_RACE_LIST,
	PVP_RACE_RANK10,

	//无尽战场
	PVE_INFINITE,
	PVE_INFINITE_LIST,
	PVE_GET_INFINITE_REWARD,

	// PVE_前置关卡
	PVE_GET_MONEY,
	PVE_STAGE_MONEY_INFO,
	PVE_GET_GUARD,

	//教学副本
	PRIMER_GET_STAGE,
	PRIMER_STAGE_OVER,

	//矿洞掠夺
	PLUNDER_MINE_START,
	PLUNDER_MINE_OVER,
	PLUNDER_GET_MINE,


	MSG_FIGHT_END
}
