/// <summary>
/// Cmd type.
/// </summary>
public enum CmdType
{
		CMD_UNDIFINE = 0,//cmd for undifine
		CMD_TONN = 1,// cmd from logic server to app server
		CMD_CONN = 2,// cmd from app server to logic server
		CMD_PING_SERVER = 3,// cmd for get game server time
		CMD_ENTER_ROOM = 4,// cmd for enter table
		CMD_CHANGETABLE = 5,// cmd for change table
		CMD_BACKPARE = 6, // cmd for back hall
		CMD_APBS = 7, // arguments for action blind
		CMD_SITD = 8, // cmd for show hand card
		CMD_CALL = 9,//call 
		CMD_SDUP = 10,//cmd for up shou qian
		CMD_SMIL = 11,//cmd for message
		CMD_TCHT = 12,//cmd for table chat
		CMD_LABA = 13,//cmd for for laba
		CMD_PROP = 14,//cmd for use prob
		CMD_FRID = 15,//cmd for add firend
		CMD_DELF = 16,//cmd for delete friend
		CMD_SHOW = 17,
		CMD_BUYS = 18,
		CMD_DEAL_FINISH = 19,
		CMD_CHAT_OPEN = 20,
		CMD_CHAT_SCRT = 21,
		CMD_TASK_LIST = 22,
		CMD_TASK_BONUS =23,
		CMD_GET_ONLINE_LIST = 24,
		CMD_SEEN_OTHER = 25,
}

/// <summary>
/// Game state.
/// </summary>
public enum GameState
{
	GS_INVALID = 0,	// 无效
	GS_WAITFORSTART,//发牌之前
	GS_DEAL,		//发牌后
	GS_CALL,		//下注
	GS_SHOW,		//摊牌
	GS_END,			//一轮结束
	GS_OFFLINE		//下线
};

/// <summary>
/// Player state.
/// </summary>
public enum PlayerState
{
	PA_NEWJOIN,		//新加入
	PA_FOLD,		//放弃
	PA_THAN,		//比牌
	PA_SHOW,		//亮牌
	PA_PLAY,		//正在玩
	PA_ALLIN,
};

/// <summary>
/// Player turn action.
/// </summary>
public enum PlayerTurnAction
{
	PTA_NULL  = 0,						// 轮到自己了, 空操作 
	PTA_ADD   = ( 1 << 0 ),				// 轮到自己了, 加注, cmd@4
	PTA_CALL  = ( 1 << 1 ) ,			// 轮到自己了, 跟注, cmd@2
	PTA_CHECK = ( 1 << 2 ) ,			// 轮到自己了, 让牌, cmd@1
	PTA_COMP  = ( 1 << 3 ),				// 轮到自己了, 比牌, cmd@13
	PTA_SHOW  = ( 1 << 4 ),				// 轮到自己了, 亮牌, cmd@3
	PTA_ALLIN = ( 1 << 5 ),				// 轮到自己了, 全下, cmd@5
	PTA_FOLD  = ( 1 << 6 ),				// 轮到自己了, 弃牌(必动), cmd@0
	PTA_CHANGE= ( 1 << 7 ),				// 轮到自己了, 换牌
};

/// <summary>
/// Message type.
/// </summary>
public enum GameMessageType
{
	// when a new player come
	NEW_PLAYER,
	REQ_BANKER,
	LEAVE_ROOM,
	// when wealth rank upgraded
	UPGRAD,
	// when a player reconnectted server
	RECONNECT = 10,
};


/// <summary>
/// Enter room res.
/// </summary>
public enum ConnectResult
{
	ENTER_OK = 0,
	ENTER_WRONG_INGAME = 1,
	ENTER_WRONG_RELOAD = 2,
	ENTER_WRONG_CHANNEL=3,
	ENTER_WRONG_GOLDS=4,
	ENTER_WRONG_ACCOUNT=5,
	ENTER_WRONG_OTHERLOGIN=6,
}
