using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game itself and goes through the guest login; a test never depends on state
/// left by another.
/// </summary>
public class ComponentTests
{
    const string Panel = "Components/Camera/Panel/";

    [Fact]
    public void TheCallsNothingMakesGiveTheirResultsAndAnUnreachableAddressRanksLast()
    {
        using (StandInServer server = Game.Start())
        {
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.InHall());
            // Only room 3 carries the competition tag, so the tag must not show on room 1.
            Assert.True(Game.Shows(Game.Hall + "/rooms/tradRoomList/room3/competion_tag"));
            Assert.Null(Game.Find(Game.Hall + "/rooms/tradRoomList/room1/competion_tag"));

            // The listeners add 1 and 10, so a total of 11 shows that each ran exactly once. A
            // listener missed or run twice would give another sum.
            int heard = 0;
            MonoApplication.RegisterOnConfChangedListener(() => heard += 1);
            MonoApplication.RegisterOnConfChangedListener(() => heard += 10);
            GameObject.Find("_MonoApplication").SendMessage("OnConfigurationChanged", "orientation=portrait");
            Assert.Equal(11, heard);

            // Port 0 takes a free port, and stopping the listener closes it again, so a connect to
            // that port is refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            RoomData.RoomHostAddr unreachable = new RoomData.RoomHostAddr("127.0.0.1", closedPort);
            RoomData.RoomHostAddr reachable = new RoomData.RoomHostAddr("127.0.0.1", server.GamePort);
            // This address has already reached the retry limit. Its ping stays infinite even
            // though the server answers on that port.
            RoomData.RoomHostAddr dumped = new RoomData.RoomHostAddr("127.0.0.1", server.GamePort) { disconnectTimes = RoomData.RoomHostAddr.CONNECT_RETRY_TIMES };
            // The reachable address is listed last, so it can only reach the front if the monitor
            // sorts by ping.
            List<RoomData.RoomHostAddr> addrs = new List<RoomData.RoomHostAddr> { unreachable, dumped, reachable };
            PingMonitor monitor = PingMonitor.StartMonitor(addrs);
            // The monitor deactivates its object when a round is done.
            Assert.True(Game.Until(() => addrs[0] == reachable && !monitor.gameObject.activeSelf));
            Assert.True(reachable.ping < 1000f);
            Assert.Equal(float.PositiveInfinity, unreachable.ping);
            Assert.Equal(float.PositiveInfinity, dumped.ping);
            // a round every ten seconds, each ping with its own timeout: the reachable address keeps its ping
            float step = Host.step;
            // With a 5 s step, a ten-second round takes two frames. The finally block restores the
            // step, because every Until counts time by it.
            Host.step = 5f;
            try
            {
                for (int round = 0; round < 7; round++)
                {
                    // Every round, the monitor first turns active and then inactive again.
                    Assert.True(Frames(() => monitor.gameObject.activeSelf));
                    Assert.True(Frames(() => !monitor.gameObject.activeSelf));
                }
            }
            finally { Host.step = step; }
            Assert.True(reachable.ping < 1000f);
            monitor.Clean();

            // The arguments 3, 8 and 15 give the scales 0.8, 0.85 and 0.9.
            Assert.Equal(new[] { 0.8f, 0.85f, 0.9f }, new[] { GameApplication.GetServerTimeScale(3), GameApplication.GetServerTimeScale(8), GameApplication.GetServerTimeScale(15) });
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            // Console output is restored in a finally block, so a throw from Main cannot leave
            // later output captured.
            try { AssemblyCSharp.TestMain.Main(new string[0]); } finally { Console.SetOut(console); }
            Assert.Equal("Test", printed.ToString().Trim());
        }
    }

    // Frames a little apart, so the sockets' threads keep up with a long step.
    static bool Frames(Func<bool> done)
    {
        // This runs at most 100 frames, about 2 s of real time, then checks one last time.
        for (int i = 0; i < 100 && !done(); i++)
        {
            Host.Frame();
            System.Threading.Thread.Sleep(20);
        }
        return done();
    }

    [Fact]
    public void AProgressShowsItsMessageAndProgressAndTheBackKeyOrItsButtonCancelsIt()
    {
        Stage.Open();
        MonoApplication.CreateMono();
        int cancelled = 0;
        ProgressDialog whirly = GameUtils.ShowProgress(GameUtils.ProgressStyle.STYLE_WHIRLY, "Loading", () => cancelled++);
        Host.Frame();
        Assert.Equal("Loading", Game.Label("UI Root/Camera/Panel/ProgressWhirly(Clone)/message"));
        Host.PressKey(KeyCode.Escape);
        // Unity destroys an object only at the end of a frame, so the checks wait frames after the
        // key press.
        Host.Frames(2);
        Assert.Equal(1, cancelled);
        // Unity's == on a destroyed object gives true against null. This shows the dialog was
        // destroyed.
        Assert.True(whirly == null);

        ProgressDialog horizontal = GameUtils.ShowProgress(GameUtils.ProgressStyle.STYLE_HORIZONTAL, "Downloading", () => cancelled++);
        Host.Frame();
        horizontal.SetProgress(0.5f);
        Assert.Equal(0.5f, Game.Find("UI Root/Camera/Panel/ProgressHorizontal(Clone)/slider").GetComponent<UISlider>().value);
        Game.Run("click UI Root/Camera/Panel/ProgressHorizontal(Clone)/btn_cancel");
        Host.Frames(3);
        Assert.Equal(2, cancelled);
        Assert.Null(Game.Find("UI Root/Camera/Panel/ProgressHorizontal(Clone)"));

        // The dialog takes no cancel action here; Dismiss alone must still remove it.
        ProgressDialog dismissed = GameUtils.ShowProgress(GameUtils.ProgressStyle.STYLE_HORIZONTAL, "Saving", null);
        Host.Frame();
        dismissed.Dismiss();
        Host.Frame();
        Assert.Null(Game.Find("UI Root/Camera/Panel/ProgressHorizontal(Clone)"));
    }

    [Fact]
    public void TheComponentsOfASceneDoTheirWorkInTheEnginesLoop()
    {
        // Touching Game runs its static constructor, which registers the scenes before LoadLevel
        // needs them.
        Game.Find(Panel);
        Application.LoadLevel("Components");
        Host.Frames(3);
        Assert.NotNull(Game.Find(Panel + "nameInput/hint"));
        Vector3 scrollerStart = Game.Find(Panel + "notice/clip/scroller").transform.localPosition;
        // Unity's one-shot audio object lives for the clip's length, so the length keeps it alive
        // for the frames below.
        Game.Find(Panel + "button").GetComponent<ButtonEffect>().onClickAudio.length = 1f;
        // The value 345 has three digits, so the grid must hold three children.
        Game.Find(Panel + "ticket").GetComponent<TicketDigits>().value = 345;
        Game.Run("click " + Panel + "button");
        Host.Frames(3);
        Assert.NotNull(GameObject.Find("One shot audio"));
        Game.Run("click " + Panel + "tabs/shortcut");
        Game.Run("type " + Panel + "nameInput = Asha");
        // This gives the hint time to hide, the notice time to scroll and the tip time to appear.
        Host.RunSeconds(2.5f);
        Assert.Equal("Notice", Game.Find(Panel + "emptyNotice/clip/TipLabel(Clone)").GetComponent<UILabel>().text);

        // For a width of 1136 against 960, the scale is 1136 / 960 ≈ 1.183. fitXY stretches only
        // x, while keepScale scales all three axes.
        Assert.Equal(new Vector3(1136f / 960f, 1, 1), Game.Find(Panel + "fitXY").transform.localScale);
        Assert.Equal(Vector3.one * (1136f / 960f), Game.Find(Panel + "keepScale").transform.localScale);
        // For 1280 the scale is 1136 / 1280 = 0.8875, so this object shrinks.
        Assert.Equal(Vector3.one * (1136f / 1280f), Game.Find(Panel + "shrink").transform.localScale);
        // A count of 0 at (5, 5, 0) means the shake has ended.
        Assert.Equal(new Vector3(5, 5, 0), Game.Find(Panel + "shake").transform.localPosition);
        Assert.Equal(0, Game.Find(Panel + "shake").GetComponent<CameraShake>().nShakeCount);
        UISprite background = Game.Find(Panel + "imageLabel/background").GetComponent<UISprite>();
        Assert.Equal(new[] { 140, 40 }, new[] { background.width, background.height });
        Assert.Null(Game.Find(Panel + "nameInput/hint"));
        Assert.NotEqual(scrollerStart, Game.Find(Panel + "notice/clip/scroller").transform.localPosition);
        Assert.NotNull(Game.Find(Panel + "stars/blinkingObj/Star"));
        Assert.Equal(UIDrawCall.Clipping.SoftClip, Game.Find(Panel + "list").GetComponent<UIPanel>().clipping);
        Assert.Equal("tab1", Game.Find(Panel + "tabs").GetComponent<SelectorWidget>().selectedItem.name);
        Assert.Equal("345", Calls.Shown(Game.Find(Panel + "ticket").GetComponent<TicketDigits>()));
        Assert.Equal(3, Game.Find(Panel + "ticket/grid").transform.childCount);
        Assert.True((Game.Find("tester/sub1").transform.position - Game.Find("tester/box/sub2").transform.position).magnitude < 1e-3f);
        UnityEngine.Object.Destroy(Game.Find("tester")); // kept over scene loads by Test itself
        Host.Frame();
    }
}
