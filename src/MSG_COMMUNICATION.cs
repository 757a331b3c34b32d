using UnityEngine;
using System.Xml.Serialization;

public enum MSG_COMMUNICATION
{
	/// <summary>
	/// Communication codes start at 4000 and follow in declaration order. Entries must stay in sync
	/// with the server.
	/// </summary>
	MSG_COMMUNICATION_ID = 4000,
	BROADCAST_SYSTEM,
	BROADCAST_USER,
	SEND_BROADCAST_USER,

	//-------活动
	GET_SIGN_IN_DATA,		//获取签到数据
	RECIEVE_REWARD_OF_DAY,	//领取每日签到奖励
	RECIEVE_REWARD_OF_ALL_DAY,	//领取每日累计奖励
	RECIEVE_REWARD_OF_ACHIEVEMENT,	//领取富贵章奖励

	//------- 邮件及好友
	GET_FRIENDS_LIST,
	ADD_FRIEND,
	FIND_FRIEND,
	RAND_FRIENDS,
	SHOW_FRIEND_CORPS,
	FRIEND_RACE_START,
	FRIEND_RACE_OVER,

	GET_EMAIL_LIST,
	GET_EMAIL_CONTEXT,
	SEND_EMAIL,
	DELETE_EMAIL,
	RECIEVE_EMAIL_GIFT,

	//-------富贵章
	GET_ACHIEVEMENT_LIST,		//获取富贵章
	ACHIEVEMENT_COMPLETE,		//富贵章完成
	ACHIEVEMENT_UPDATE,			//富贵章进度

	//-------公告和奖励背包
	GET_ANNOUNCEMENT,			//获取公告
	
	GET_REWARD_BAG_LIST,		//获取背包
	USE_REWARD_BAG,				//激活背包

	GET_GIFT_LIST,				//获取礼物
	GET_GIFT,					//领取礼物
	GET_GIFT_CDKEY,				//CDkEY领取礼物

	UPDATE_COMMUNICATION_DATA,
	/// <summary>
	/// End marker of the communication range.
	/// </summary>
	MSG_COMMUNICATION_END
}
