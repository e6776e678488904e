/*
 * Maps each CmdType to a six-character command prefix. The table is built once in the static
 * constructor and read through the GetCommand extension method.
 */
using UnityEngine;
using System;
using System.Collections;

public static class CmdExtension {
	private static Hashtable _cmdPrefix;

	static CmdExtension()
	{
		// Hashtable.Add throws on a repeated key, so listing one CmdType twice makes the static
		// constructor fail and the whole type unusable.
		Hashtable prefix = new Hashtable();
		prefix.Add(CmdType.CMD_ENTER_ROOM, "02ENRM");
		prefix.Add(CmdType.CMD_PING_SERVER, "01PING");

		prefix.Add(CmdType.CMD_CONN, "01CONN");
		prefix.Add(CmdType.CMD_TONN, "01TONN");
		prefix.Add(CmdType.CMD_APBS, "05APBS");
		prefix.Add(CmdType.CMD_SITD, "05SITD");
		prefix.Add(CmdType.CMD_CALL, "05CALL");
		prefix.Add(CmdType.CMD_SDUP, "05SDUP");
		prefix.Add(CmdType.CMD_SMIL, "05SMIL");
		prefix.Add(CmdType.CMD_TCHT, "05TCHT");
		prefix.Add(CmdType.CMD_LABA, "02LABA");
		prefix.Add(CmdType.CMD_PROP, "02PROP");
		prefix.Add(CmdType.CMD_FRID, "05FRID");
		prefix.Add(CmdType.CMD_DELF, "05DELF");
		prefix.Add(CmdType.CMD_SHOW, "05SHOW");
		prefix.Add(CmdType.CMD_BUYS, "05BUYS");
		prefix.Add(CmdType.CMD_DEAL_FINISH, "05OPDR");
		prefix.Add(CmdType.CMD_CHAT_OPEN, "02WORD");
		prefix.Add(CmdType.CMD_TASK_LIST, "02TLST");
		prefix.Add(CmdType.CMD_TASK_BONUS, "02TBNS");
		prefix.Add(CmdType.CMD_GET_ONLINE_LIST, "02LINE");
		prefix.Add(CmdType.CMD_CHANGETABLE, "04CGTB");
		prefix.Add(CmdType.CMD_BACKPARE, "05CABK");
		prefix.Add(CmdType.CMD_SEEN_OTHER, "05SEEM");
		_cmdPrefix = prefix;
	}
	
	public static string GetCommand(this CmdType cmd)
	{
		// Keys are boxed CmdType values. CMD_PING_SERVER yields "01PING", while a CmdType with no
		// entry above yields "Unknow" instead of null.
		if (_cmdPrefix.Contains(cmd))
		{
			return _cmdPrefix[cmd] as string;
		}
		return "Unknow";
	}
}
