using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The `offline &lt;room id&gt;` command (the player logged in): the call nothing in the game makes.
/// GameNativeProxy.CreateGameProxy(OFF_LINE) starts the local server; the room is entered with the CONN
/// LoadingScene sends; what the listeners for the offline ids get is printed, up to the deal; then the
/// proxy disconnects and the local server shuts down.
/// </summary>
public static class Offline
{
	public static void Run(string roomId)
	{
		GameNativeProxy proxy = GameNativeProxy.CreateGameProxy(GameNativeProxy.Mode.OFF_LINE);
		bool dealt = false;
		proxy.RegisterEnterRoomEvent(0, (tag, args) => Print("enter room", args));
		proxy.RegisterGetRoomInfoEvent(0, (tag, args) => Print("room info", args));
		proxy.RegisterGetPlayerInfosEvent(0, (tag, args) => Print("players", args));
		proxy.RegisterOpenDoorEvent(0, (tag, args) => { Print("deal: banker", args); dealt = true; });
		proxy.ConnectToServer();
		for (int i = 0; i < 100 && proxy.State != GameNativeProxy.ConnState.CONNECTED; i++) Program.RunFrame();
		proxy.SendCmdToServer(CmdType.CMD_CONN, GameApplication.sGameConnKey + "|1|" + GameConfigs.game_id + "|" + roomId.Trim() + "|1|0");
		for (int i = 0; i < 5 / Host.step && !dealt; i++) Program.RunFrame();
		proxy.Disconnect();
		LocalGameServer.ShutDownServer();
		Console.Out.Flush();
	}

	static void Print(string name, object[] args)
	{
		List<string> parts = new List<string>();
		foreach (object arg in args) parts.Add(arg is string || arg is ValueType ? arg.ToString() : MiniJSON.jsonEncode(arg));
		Console.Out.WriteLine(name + ": " + string.Join(" ", parts.ToArray()));
	}
}
