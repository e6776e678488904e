/*
 * Integer message identifiers kept as constants, grouped into base IDs with specific IDs a small
 * step above them, such as OGID_GAME_TURN through OGID_GAME_MSG following OGID_MSG_BASE. REQ is
 * zero and ACK is one high bit, larger than every ID listed here.
 */
using UnityEngine;

public class MessageDef {
	public const int REQ = 0x00000000;
	/// <summary>
	/// Bit 0x08000000 is far above the largest ID here (0x000031A8), so setting it on any of these
	/// values leaves their low bits unchanged and never produces another constant from this class.
	/// </summary>
	public const int ACK = 0x08000000;
	///////////////////////OpenGate////////////////////////
	//base msg
	public const int OGID_MSG_BASE			= 0x00003000;
	public const int GLID_BASE_THREECARDS	= 0x00003050;
	//room base msg
	public const int OGID_MSGBASE_ROOMMSGBASE= 0x00003200;
	/// <summary>
	/// Same value as OGID_MSGBASE_ROOMMSGBASE, so a switch with both names as separate case labels
	/// would not compile.
	/// </summary>
	public const int OGID_MSGBASE_ROOM		= 0x00003200;
	//5 type message
	public const int L_OGID_MEGBASE_ROOM	= 0x00003300;
	public const int L_GLID_BASE_THREECARDS	= 0x00003500;
	//task base msg
	public const int OGID_MSGBASE_TASKBASE	= 0x00002800;
	// game turn msg
	public const int OGID_GAME_TURN			= 0x00003018;
	public const int OGID_GAME_USERLIST		= 0x00003019;
	public const int OGID_GAME_STATE		= 0x0000301A;
	public const int OGID_GAME_MSG			= 0x0000301B;
	//game msg
	public const int GLID_THREECARDS_BOSS_INFO			= 0x00003051;
	public const int GLID_THREECARDS_ROOM_INFO			= 0x00003052;
	public const int GLID_THREECARDS_PLACE				= 0x00003055;//占座
	/// <summary>
	/// Out of numeric order: its value comes after the 0x306E lottery record rather than between
	/// its neighbours.
	/// </summary>
	public const int GLID_THREECARDS_BASE_ANTE			= 0x00003073;
	public const int GLID_THREECARDS_PLAYER_ACTION		= 0x00003056;//加注
	public const int GLID_THREECARDS_STANDUP			= 0x00003057;
	public const int GLID_THREECARDS_RESULT				= 0x00003059;
	public const int GLID_THREECARDS_BETINFO			= 0x0000305A;
	public const int GLID_THREECARDS_PLAYER_SMILIE		= 0x0000305B;
	public const int GLID_THREECARDS_PLAYER_CHAT		= 0x0000305C;
	public const int GLID_THREECARDS_USER_LABA			= 0x00003068;
	public const int GLID_THREECARDS_USE_PROP			= 0x0000305D;
	public const int GLID_THREECARDS_PLAYER_COIN		= 0x0000305E;
	public const int GLID_THREECARDS_PLAYER_CHIP		= 0x0000305F;
	public const int GLID_THREECARDS_FRIEND				= 0x00003060;
	public const int GLID_THREECARDS_BONUS				= 0x00003061;
	public const int GLID_THREECARDS_BUY_SMILE			= 0x00003062;
	public const int GLID_THREECARDS_LIGHTTYPE			= 0x0000306C;
	public const int GLID_THREECARDS_LIGHTRECORD		= 0x0000306D;
	public const int GLID_THREECARDS_LOTTERYRECORD		= 0x0000306E;
	public const int GLID_BACCARAT_THAN					= 0x00003072;		//百家乐比牌
	public const int GLID_BACCARAT_THAN2				= 0x000031A8;		//百家乐比牌，大结果
	//room server msg
	public const int OGID_ROOMSVR_ENTERROOM	= 0x00003201;
	//task server msg
	public const int OGID_TASKSERVER_LOGIN		= 0x00002800;
	public const int OGID_TASKSERVER_TASK		= 0x00002801;
	public const int OGID_TASKSERVER_CHAT		= 0x00002802;
	public const int OGID_TASKSERVER_TASK_BONUS	= 0x00002804;
	public const int OGID_TASKSERVER_ONLINE		= 0x00002805;
	public const int OGID_TASKSERVER_MSG		= 0x00002806;
	public const int OGID_TASKSERVER_LABA		= 0x00002807;

	public const int L_OGID_ROOMSVR_ENTERROOM	= 0x00003301;
	public const int L_GLID_ROOMSVR_INFO		= 0x00003302;
	public const int L_OGID_GAME_USERLIST		= 0x00003303;
	public const int L_GLID_OPEN_DOOR			= 0x00003504;
	public const int L_GLID_TC_BASE_ANTE		= 0x00003501;
	public const int L_GLID_TC_REQUEST			= 0x00003514;

	public const int OGID_ROOMSVR_TEST			= 0x00003214;
}
