using UnityEngine;
using System.Xml.Serialization;

public enum MSG_ERROR
{
	/// <summary>
	/// Error codes start at 9000, so NONE_ERROR is 9001 and means success. Order is part of the
	/// protocol.
	/// </summary>
	MSG_ERROR_ID = 9000,
	NONE_ERROR,
	UNKNOW_ERROR,
	VERSION_ERROR,
	CONNECT_ERROR,		//连接错误
	GET_DB_FAILD,
	CONNECT_SERVER_FAILD,
	DATA_ERROR,
	NOT_CREATE_CHAR,

	USER_NAME_ERROR,
	USER_IS_STOPED,
	CHAR_NAME_FORMAT_ERROR,
	CHAR_NAME_EXIST,
	PASSWORD_ERROR,

	GET_MANSION_FAILD,
	MANSION_IS_DEFENDING,
	START_PVE_FAILD,

	CHAR_NOT_EXIST,
	PVP_CHAR_ERROR,
	PVP_CHAR_ATKED,

	HAS_UNLOCKED,
	MANSION_UPDATA_FAILD,
	MANSION_IS_UPDATAING,
	MANSION_NO_UPDATAING,
	COMPLETE_TIME_ERROR,
	HAS_CUSTOM,
	NOT_NEED_CURE,
	NO_CUSTOM,

	SKILL_IS_STUDYING,
	SKILL_IS_NOT_STUDYING,
	/// <summary>
	/// MM_HAS_EXIT and MM_HAS_EXIST are separate codes, and both must keep their positions.
	/// </summary>
	MM_HAS_EXIT,
	MM_HAS_EXIST,
	NO_THIS_MM,
	HERO_RECRUITED,				//重复招募武将
	HAS_RECRUITED,				//每日武将已招募
	NO_THIS_HERO,
	HAS_THIS_HERO,
	HAS_USED_THIS_HERO,
	NOT_FOUND_EQUIP,
	EQUIP_HAS_HERO,

	NOT_HAS_PVP_TARGET,

	NO_MATCH_PLAYER,
	PLAYER_IS_CONNECTING,
	PVP_WAIT_TIME_OVER,
	NOT_IN_DEFENDING,
	NOT_IN_PREPARING,
	NOT_IN_FREE,
	IS_IN_DEFENDING,

	NOT_ENOUGH_GOLD,			//元宝不足
	NOT_ENOUGH_MONEY,			//铜钱不足
	NOT_ENOUGH_TOKEN,			//精华不足
	NOT_ENOUGH_PILL,			//玉灵丹不足
	NOT_ENOUGH_LEVEL,			//等级不足
	NOT_ENOUGH_TIME,			//时间不足
	NOT_ENOUGH_COUNT,			//每日次数不足
	NOT_ENOUGH_NUM,				//道具数据不足
	NOT_ENOUGH_CONDITION,		//达成条件不足（例如完成度）
	NOT_ENOUGH_ACTION,			//行动力不足
	NOT_ENOUGH_POINT,			//积分不足
	NOT_ENOUGH_VIP_LV,			//VIP等级不足

	NO_THIS_DEVICE,				//没有装备这个物品
	NOT_EXIST_DEVICE,			//道具数量不足
	
	NOT_SET_LEADER,
	HERO_HP_IS_ZERO,
	HERO_LIFE_IS_ZERO,

	IS_MAX,						//已达上限
	QUALITY_LV_IS_MAX,			//武将进阶已将满级
	SKILL_LV_IS_MAX,			//技能等级满级
	WEAPON_LV_IS_MAX,			//武器等级达到上限
	EQUIP_LV_IS_MAX,			//道具等级达到上限
	DEFEND_COUNT_IS_MAX,		//防卫次数已达上限
	DEFEND_LV_IS_MAX,			//层数已达上限
	DEFEND_IS_EMPTY,			//防守队伍为空
	DEFEND_NO_GUARD,			//没有驻守该武将
	USE_NUM_IS_ZERO,			//使用次数为0
	NO_USE_TIME,				//使用时间达上限
	HERO_LV_IS_MAX,				//武将等立达上限
	GUARD_LV_IS_MAX,			//守护将等级达上限
	LIFE_IS_MAX,				//护将生命已达上限
 
	NO_STORE_ITEM,				//没有此商店物品
	STORE_ITEM_SALED,			//限量物品已售完

	NOT_NEED_TEACHED,			//不需要调教了
	MAP_LEVEL_IS_LOCKING,		//地图关卡未解封

	ITEM_USE_TARGET_ERROR,		//道具使用对象错误
	DEFEND_DATA_ERROR,			//防卫数据错误
	TARGET_BLOCK,				//不允许访问

	ITEM_IS_FULL,				//背包已满
	HERO_ASS_HP_IS_LOW,			//助将血量过低

	DOOR_IS_CLOSED,				//房间门已经被关闭

	SKILL_IS_COOLDOWN,			//技能冷却中
	CANT_SWITCH_HERO,

	HAS_RECIEVE_REWARD,			//已经领取过了
	
	HAS_ADD_THIS_FRIEND,		//已经添加过好友了
	NOT_HAS_THIS_FRIEND,		//你还不是他的好友

	PLAN_NOT_START,				//签到功能还没有开始
	PLAN_IS_OVER,				//签到结束

	INVALID_CDKEY,				//礼包码错误
	MAP_EROOR,					//pve 地图关卡数据异常

	HAS_GET_CDKEY_GIFT,			//该CDKey 的礼包已经被领取过的
	HAS_GET_CDKEY_TYPE,			//该礼包的CDKey 已被领取
	HAS_GET_GIFT,				//已经领取过的奖励

	PAY_ORDER_NOT_CLOSED,		//之前的充值订单没关闭
	PAY_TREE_NOT_BUY,			//还没飞升
	PAY_TREE_HAS_GET,			//仙树产出已拿取
	PAY_NOT_REACH_BUY_TIME,		//还没到领取时间
	MINE_HAS_START,				//矿井已经开启
	MINE_HAS_OVER,				//开采中止
	MINE_HAD_PLUNDER,			//已掠夺过
	/// <summary>
	/// End marker. Add new errors just before it so existing codes keep their values.
	/// </summary>
	MSG_ERROR_END
}
