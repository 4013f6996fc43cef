namespace TELRELIN.Network.Protocols.GameClient.GameServer
{
	/// <summary>
	/// Only a container for the enums below.
	/// </summary>
	public class SVR_DEFINE
	{
		/// <summary>
		/// Action codes are grouped by hundreds: 1–5 session and mission events, 101+ general
		/// rewards and mail, 201+ heroes, 251+ items, 301+ friends, 401+ point spending and slot
		/// expansion, 501+ battle, 601+ guild, 901+ debug and GM commands. No member has the value
		/// 0, so default(ACTTYPE) matches none of them.
		/// </summary>
		public enum ACTTYPE
		{
			/// <summary>
			/// Every value is written out, so reordering members does not renumber them. New codes
			/// belong in the range of their group.
			/// </summary>
			ACT_CREATE_CHAR = 1,					//创建角色
			ACT_LOGIN = 2,							//登陆游戏
			ACT_MISSION_WIN = 3,					//关卡通过
			ACT_MISSION_LOSE = 4,					//关卡失败
			ACT_LOGIN_10MINUTE = 5,					//每10分钟在线

			ACT_SETMESSAGE = 101,					//修改自我介绍
			ACT_SENDMAIL = 102,						//发送系统邮件
			ACT_GETSTORYBONUS = 103,				//任务章节奖励
			ACT_GETAWARD = 104,						//领取奖励
			ACT_GET_MONEY_BY_BATTLE = 105,			//战斗获得游戏币
			ACT_ITEM_CHANGE = 106,                  //道具结算
            ACT_ACTIVITY_ITEM_AWARD = 107,			//活动奖励

            ACT_HERO_ORGANIZE = 201,				//武将编队队长变更
            ACT_HERO_LOCK = 202,					//武将锁定
			ACT_HERO_STRENGTHEN = 203,				//武将强化
			ACT_HERO_RANKUP = 204,					//武将突破
			ACT_HERO_SELL = 205,					//武将出售
			ACT_HERO_SKILLCOMBINE = 206,			//武将觉醒
			ACT_HERO_SKILLDELETE = 207,				//武将遗忘技能
			ACT_HERO_PECULIARITYCHANGE = 208,		//武将转变性格
			ACT_GETBOOKBONUS = 210,					//图鉴奖励
			ACT_GO_EXPLORE = 211,					//派遣武将探索
			ACT_GET_EXPLORE_RESULT = 212,			//领取探索结果
            ACT_HERO_FEELING_UP_BY_TALK = 213,		//好感度(聊天)
            ACT_HERO_FEELING_UP_BY_GIFT = 214,		//好感度(赠送)
            ACT_HERO_GET_BY_BATTLE = 215,			//战斗获得武将

			ACT_ITEM_GET_BY_BATTLE = 251,			//战斗获得道具
			ACT_ITEM_SELL = 252,					//卖掉道具
			ACT_ITEM_USE = 253,						//使用道具
            ACT_ITEM_HERO_GIFT = 254,				//赠武将礼物

			ACT_SENDENERGY = 301,					//赠送体力
			ACT_RECIVEENERGY = 302,					//收体力
			ACT_ADDFRIENDAPPLY = 303,				//好友申请
			ACT_ADDFRIEND = 304,					//添加好友
			ACT_DELETEFRIEND = 305,					//删除好友

			ACT_BUYPOINT = 401,						//体力购买
			ACT_DRAWCARDPOINT = 402,				//SP抽卡
			ACT_DRAWCARDREPUATION = 403,			//AP抽卡
			ACT_ENERGYRESUME = 404,					//体力回复
			ACT_FENCEEXPAND = 405,					//编队格子扩充
			ACT_EXPLORERESUME = 406,				//派遣格子CD时间缩短
			ACT_ACCE_EXPLORE = 407,					//探索时间短缩
			ACT_CANCEL_EXPLORE = 408,				//取消派遣
			ACT_ITEMEXPAND = 409,					//道具栏格子扩充
            ACT_FRIENDEXPAND = 410,					//好友栏格子扩充
			ACT_BATTLEREBORN = 411,					//战斗重生，从引导战斗死亡重新打
            ACT_DRAWCARDTUTORIAL = 412,				//新手引导抽蛋教学
            ACT_FINISHTUTORIAL = 413,				//教学全部结束

			ACT_CREATEBATTLE = 501,					//创建战斗
			ACT_BATTLEFINISH = 502,					//战斗结束
			ACT_PLAYER_LEVELUP = 503,				//角色升级

            ACT_CREATEGUILD = 601,					//创建公会
            ACT_DELETEGUILD = 602,					//删除公会
            ACT_APPLYGUILD = 603,					//申请入会
            ACT_APPLYCANCEL = 604,					//取消入会
            ACT_LEAVEGUILD = 605,					//脱离公会
            ACT_EDITGUILD = 606,					//更改公会
            ACT_GIVEGUILD = 607,					//赠送公会研究金
            ACT_DELETEMEMBER = 608,					//开除公会成员
			ACT_MEMBERCOMPETENCE = 609,				//设置公会权限
			ACT_APPLYAUDIT = 610,					//申请审核
			ACT_MEMBERTITLE = 611,					//任命职称
			ACT_GUILDPOST = 612,					//公会発言
			ACT_GUILDREPLY = 613,					//公会回复
			ACT_DELPOST = 614,						//公会帖子削除
			ACT_GUILDCONTRIBUTION = 615,			//公会贡献度
			ACT_GUILDLEVELUP = 616,					//公会お知らせ

            ACT_USE_BUG = 901,						//大概用不上的BUG使用
			ACT_GM_CONSOLE = 902,					//GM指令

			/// <summary>
			/// Kept outside every group range.
			/// </summary>
			ACT_NULL = 999,
		}
		/// <summary>
		/// Numbered from 1, so the default value 0 matches no message kind.
		/// </summary>
		public enum SYSMSGTYPE
		{
			MSG_ERR	= 1,							// 错误消息
			MSG_SYS	= 2,							// 系统消息
			MSG_BOOT= 3,							// 公告消息
			MSG_FLUSH= 4,							// 弹幕消息
			MSG_FPS= 5,								// 刷新FPS
		}
	}
}
