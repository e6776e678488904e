using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// `call ...`: the calls of the game that no screen makes, made as a caller would, printing what came back:
///   call unused HOST:PORT ...            the configuration change, the ranking of room-server addresses by ping,
///                                        the server time scale, TestMain and Test
///   call progress whirly|horizontal MSG  shows a progress dialog (its progress set to 0.5); back or its btn_cancel
///                                        cancels it; `call progress dismiss` dismisses it
///   call components                      loads a scene carrying the components and prints what they did
///   call robot                           (at the table) LocalRobot plays the local seat: each turn the game server
///                                        gives is told to it, as the table would; the server's echo of the local
///                                        seat's action is printed; `call robot kill` stops it
/// </summary>
public static class Calls
{
	// The components as the inspector would attach them (loaded over the current scene).
	public const string ComponentsScene = """
		Components : UIRoot
		  Camera : Camera UICamera
		    Panel : UIPanel
		      fitXY : ScreenAdaptor manualWidth=960 style=FIT_XY
		      keepScale : ScreenAdaptor manualWidth=960 style=KEEP_SCALE
		      shrink : ScreenAdaptor manualWidth=1280 style=SHRINK
		      shake : CameraShake fRadio=10 Transform.localPosition=(5, 5, 0)
		      imageLabel : ImageLabel align=ALIGN_BOTH paddingX=20 paddingY=10 label=@Components/Camera/Panel/imageLabel/label background=@Components/Camera/Panel/imageLabel/background
		        background : UISprite
		        label : UILabel text="Teen Patti" width=120 height=30
		      list : ListWidget maxItemsInShow=2
		        row1 : UISprite width=200 height=40
		        row2 : UISprite width=200 height=40
		        row3 : UISprite width=200 height=40
		      nameInput : UIInput BoxCollider InputHint hint=@Components/Camera/Panel/nameInput/hint input=@Components/Camera/Panel/nameInput
		        label : UILabel
		        hint : UILabel text="Your name"
		      notice
		        SpriteBox : UISprite
		        clip
		          scroller : AutoScrollingWidget startPostion=(300, 0, 0) endPosition=(-300, 0, 0)
		            content : UILabel text="Welcome to Teen Patti"
		      emptyNotice
		        SpriteBox : UISprite
		        clip
		          scroller : AutoScrollingWidget startPostion=(300, 0, 0) endPosition=(-300, 0, 0)
		            content : UILabel
		      stars : StarBlinker starCount=2 shineInterval=0.5 innerRadius=10 outerRadius=30 starSprite="star" width=8 height=8
		      tabs : SelectorWidget selectedItem=@Components/Camera/Panel/tabs/tab0
		        tab0 : BoxCollider SelectorItem isChange=true index=0
		        tab1 : BoxCollider SelectorItem isChange=true index=1
		        shortcut : SelectorItem2 index=1
		      button : UISprite BoxCollider ButtonEffect onClickAudio=res:Audio/common_botton
		      ticket : UIPanel TicketDigits panel=@Components/Camera/Panel/ticket grid=@Components/Camera/Panel/ticket/grid startValue=7
		        grid : UIGrid cellWidth=30
		          digit : RollingDigit itemSize=30
		            a : UILabel text="0"
		            b : UILabel text="1"
		            c : UILabel text="2"
		tester : Test sub1=@tester/sub1 sub2=@tester/box/sub2
		  sub1 Transform.localPosition=(100, 50, 0)
		  box Transform.localPosition=(-200, 0, 0)
		    sub2
		""";

	/// <summary>
	/// Kept across commands, so a later "call progress dismiss" reaches the dialog an earlier call
	/// showed. It is not cleared after Dismiss.
	/// </summary>
	static ProgressDialog s_Progress;

	public static void Run(string rest)
	{
		// Only spaces separate words. Empty entries are dropped so that repeated spaces don't
		// shift the arguments. The untrimmed text still goes to Progress for the message.
		string[] args = rest.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string what = args.Length > 0 ? args[0] : "";
		if (what == "unused") Unused(args);
		else if (what == "progress") Progress(args, rest);
		else if (what == "components") Components();
		else if (what == "robot") Robot(args.Length > 1 && args[1] == "kill");
		else Console.Out.WriteLine("call unused HOST:PORT ... | call progress whirly|horizontal MSG | call progress dismiss | call components | call robot [kill]");
	}

	static void Unused(string[] args)
	{
		// The listeners and the Find below come after this call. Find returns null when no object
		// is named _MonoApplication, and SendMessage on null would throw.
		MonoApplication.CreateMono();
		// Two listeners are registered before the message is sent, to show whether every
		// registered listener is called.
		MonoApplication.RegisterOnConfChangedListener(() => Console.Out.WriteLine("listener 1: configuration changed"));
		MonoApplication.RegisterOnConfChangedListener(() => Console.Out.WriteLine("listener 2: configuration changed"));
		// the device sends it to the application's object, as UnitySendMessage does
		GameObject.Find("_MonoApplication").SendMessage("OnConfigurationChanged", "orientation=landscape");

		List<RoomData.RoomHostAddr> addrs = new List<RoomData.RoomHostAddr>();
		for (int i = 1; i < args.Length; i++)
		{
			string[] hostPort = args[i].Split(':');
			int port;
			if (hostPort.Length != 2 || !int.TryParse(hostPort[1], out port))
			{
				Console.Out.WriteLine("call unused needs HOST:PORT, e.g. call unused 127.0.0.1:8081");
				// One bad address ends the whole call before any monitoring, the time scale or
				// TestMain.
				return;
			}
			addrs.Add(new RoomData.RoomHostAddr(hostPort[0], port));
		}
		// With no addresses, only the ranking is skipped.
		if (addrs.Count > 0)
		{
			PingMonitor monitor = PingMonitor.StartMonitor(addrs);
			// Frames run until the monitor deactivates its object, with at most 500 of them.
			for (int i = 0; i < 500 && monitor.gameObject.activeSelf; i++) Program.RunFrame();
			Commands.Wait("0.2"); // the sort runs off the main thread
			// This prints the same list passed to StartMonitor, in whatever order it holds after
			// the wait, with each entry's ping.
			Console.Out.WriteLine("ranked: " + string.Join(", ", addrs.ConvertAll(a => a.addr + ":" + a.port + " (" + a.ping + " ms)").ToArray()));
		}

		foreach (float t in new[] { 3f, 8f, 15f })
			Console.Out.WriteLine("server time scale for " + t + " s: " + GameApplication.GetServerTimeScale(t));
		AssemblyCSharp.TestMain.Main(new string[0]);
	}

	static void Progress(string[] args, string rest)
	{
		if (args.Length > 1 && args[1] == "dismiss")
		{
			if (s_Progress == null) Console.Out.WriteLine("call progress dismiss needs a progress dialog shown, e.g. call progress whirly Loading");
			else s_Progress.Dismiss();
			return;
		}
		// The message is cut from the raw text rather than joined from args, so its inner spacing
		// is kept. The search starts after the style word, so a message that also occurs inside
		// "progress" or the style word isn't matched there. With rest "progress whirly Loading
		// data", the message is "Loading  data".
		string message = args.Length > 2 ? rest.Substring(rest.IndexOf(args[2], rest.IndexOf(args[1]) + args[1].Length)) : "";
		// Any second word other than "horizontal", or none, gives the whirly style.
		GameUtils.ProgressStyle style = args.Length > 1 && args[1] == "horizontal" ? GameUtils.ProgressStyle.STYLE_HORIZONTAL : GameUtils.ProgressStyle.STYLE_WHIRLY;
		s_Progress = GameUtils.ShowProgress(style, message, () => Console.Out.WriteLine("onCancel called"));
		Program.RunFrame();
		s_Progress.SetProgress(0.5f);
		Console.Out.WriteLine("progress: " + s_Progress.GetDegree());
	}

	static void Components()
	{
		Application.LoadLevelAdditive("Components");
		// An additive load completes only at the end of the frame. The wait lets it finish before
		// Find looks up its objects, which would otherwise return null.
		Commands.Wait("0.1");
		TicketDigits ticket = GameObject.Find("Components/Camera/Panel/ticket").GetComponent<TicketDigits>();
		ticket.value = 345; // as the dealer's ante counter would be set
		Commands.Run("click Components/Camera/Panel/button");
		Commands.Run("click Components/Camera/Panel/tabs/shortcut");
		Commands.Run("type Components/Camera/Panel/nameInput = Asha");
		// The value, the clicks and the typing all happen before this wait, so the adaptors,
		// shake, scroller and rolling digits have run for 2.5 s when read.
		Commands.Wait("2.5");
		foreach (string name in new[] { "fitXY", "keepScale", "shrink", "shake", "notice/clip/scroller" })
		{
			Transform t = GameObject.Find("Components/Camera/Panel/" + name).transform;
			Console.Out.WriteLine(name + ": scale " + t.localScale + ", position " + t.localPosition);
		}
		UISprite background = GameObject.Find("Components/Camera/Panel/imageLabel/background").GetComponent<UISprite>();
		Console.Out.WriteLine("imageLabel background: " + background.width + "x" + background.height);
		Console.Out.WriteLine("ticket shows: " + Shown(ticket));
		Console.Out.WriteLine("selected tab: " + GameObject.Find("Components/Camera/Panel/tabs").GetComponent<SelectorWidget>().selectedItem.name);
		Transform tester = GameObject.Find("tester").transform;
		// tester is a root object of the loaded scene. The printed positions are world positions,
		// while the scene sets local ones: sub1 at (100, 50, 0), box at (-200, 0, 0).
		Console.Out.WriteLine("Test: sub2 at " + tester.Find("box/sub2").position + ", sub1 at " + tester.Find("sub1").position);
	}

	/// <summary>The number the digits show: per active digit, most significant first, the label at its centre.</summary>
	public static string Shown(TicketDigits ticket)
	{
		List<RollingDigit> digits = new List<RollingDigit>(ticket.GetComponentsInChildren<RollingDigit>());
		digits.Sort((x, y) => y.weight.CompareTo(x.weight));
		// A digit adds nothing when no label is within 1 unit of its centre, as during a roll, and
		// adds more than one label when several are. No active digits gives "". Weights 100, 10
		// and 1 with "3", "4" and "5" centred give "345".
		string shown = "";
		foreach (RollingDigit digit in digits)
			foreach (Transform label in digit.transform)
				if (Mathf.Abs(label.localPosition.y) < 1f) shown += label.GetComponent<UILabel>().text;
		return shown;
	}

	/// <summary>
	/// Both delegates are kept so that the same instances can be unregistered later. A non-null
	/// s_RobotTurn means both are registered.
	/// </summary>
	static GameNativeProxy.ServerEventDelegate s_RobotTurn, s_RobotEcho;

	static void Robot(bool kill)
	{
		GameNativeProxy proxy = GameApplication.sGameProxy;
		// An earlier robot and its handlers are always removed first, so repeating "call robot"
		// never registers the handlers twice.
		if (s_RobotTurn != null)
		{
			proxy.UnRegisterPlayerTurnEvent(s_RobotTurn);
			proxy.UnRegisterPlayerActionEvent(s_RobotEcho);
			s_RobotTurn = s_RobotEcho = null;
		}
		LocalRobot.KillRobot();
		if (kill)
		{
			Console.Out.WriteLine("robot killed");
			return;
		}
		// This check comes after the teardown, so away from the table the call still stops an
		// earlier robot.
		if (GameApplication.sInGameNotifier == null)
		{
			Console.Out.WriteLine("call robot needs the table, e.g. click a room tile first");
			return;
		}
		LocalRobot.CreateRobot();
		// An argument that is not a Hashtable reaches TellRobotAction as null.
		s_RobotTurn = (tag, args) => LocalRobot.TellRobotAction(args[0] as System.Collections.Hashtable);
		s_RobotEcho = (tag, args) =>
		{
			System.Collections.Hashtable action = args[0] as System.Collections.Hashtable;
			// A missing pos reads as -1. The seat is read at each echo, not when the robot was
			// created.
			if (GameUtils.GetJsonIntSafely(action, "pos", -1) == GameApplication.sInGameNotifier.UserMeSeat)
				Console.Out.WriteLine("robot's action echoed: " + (OptButton.Action)GameUtils.GetJsonIntSafely(action, "type", 0) + " " + MiniJSON.jsonEncode(action));
		};
		proxy.RegisterPlayerTurnEvent(0, s_RobotTurn);
		proxy.RegisterPlayerActionEvent(0, s_RobotEcho);
		Console.Out.WriteLine("robot created for seat " + GameApplication.sInGameNotifier.UserMeSeat);
	}
}
