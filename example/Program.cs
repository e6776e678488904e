using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The program a user starts: registers the scenes, loads LoginScene and runs the player loop paced to real
/// time (Host.step seconds a frame). Commands typed on stdin (see Commands) run between frames. It ends on
/// `quit`, when the game calls Application.Quit, or when stdin closes and its commands have run.
/// </summary>
public static class Program
{
	static readonly Stopwatch s_Clock = Stopwatch.StartNew();
	static long s_Frames;

	public static int Main(string[] args)
	{
		Scenes.Register();
		Application.LoadLevel("LoginScene");

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		while (!Host.quit)
		{
			string line;
			if (lines.TryTake(out line))
			{
				Commands.Run(line);
				continue;
			}
			if (lines.IsCompleted) break;
			RunFrame();
		}
		Console.Out.Flush();
		// Socket and helper threads of the game must not keep the process alive.
		Environment.Exit(0);
		return 0;
	}

	/// <summary>Runs one frame, then sleeps until its time has come (frames keep to real time).</summary>
	public static void RunFrame()
	{
		try { Host.Frame(); }
		catch (Exception e) { Console.Out.WriteLine("[Exception] " + e); }
		s_Frames++;

		TimeSpan ahead = TimeSpan.FromSeconds(s_Frames * (double)Host.step) - s_Clock.Elapsed;
		if (ahead > TimeSpan.Zero) Thread.Sleep(ahead);
		else if (ahead < TimeSpan.FromSeconds(-0.5))
		{
			// far behind (a long command, a slow machine): keep time from now on instead of catching up
			s_Clock.Restart();
			s_Frames = 0;
		}
	}
}
