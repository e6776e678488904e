using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The typed commands, one a line, run between frames:
///   click &lt;path&gt;            taps the active object at that path (e.g. UI Root/Camera/Panel/LoginPanel/btn_guest)
///   type &lt;path&gt; = &lt;text&gt;    selects the input at that path and sets its value
///   slide &lt;path&gt; = &lt;value&gt;  drags the slider at that path to the value (0 to 1)
///   back                    presses the back key
///   wait &lt;seconds&gt;          runs the game for that long (in real time, as the program does)
///   print                   prints the screen
///   quit                    quits the game
///   offline &lt;room id&gt;       enters that room of the offline table (see Offline)
///   pause &lt;seconds&gt;         the app goes to the background that long and comes back (OnApplicationPause)
///   swipe up|down           a finger swipe on the touch screen
///   doubletap &lt;path&gt;        two quick taps on the object
/// A path is the slash-separated names of active objects from a root; a name may contain spaces; name#N is the
/// N-th active child of that name.
/// </summary>
public static class Commands
{
	/// <summary>Runs one command line; `wait` runs the frames itself.</summary>
	public static void Run(string line)
	{
		string command = CommandOf(line);
		string rest = ArgumentOf(line);
		switch (command)
		{
			case "":
				break;
			case "click":
				Click(rest);
				break;
			case "type":
				Type(rest);
				break;
			case "slide":
				Slide(rest);
				break;
			case "wait":
				Wait(rest);
				break;
			case "back":
				Host.PressKey(KeyCode.Escape);
				break;
			case "print":
				Console.Out.Write(ScreenText.Print());
				Console.Out.Flush();
				break;
			case "call":
				Calls.Run(rest);
				break;
			case "quit":
				Application.Quit();
				break;
			case "offline":
				Offline.Run(rest);
				break;
			case "pause":
				float seconds;
				if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Host.Pause(seconds);
				else Console.Out.WriteLine("pause needs seconds, e.g. pause 2");
				break;
			case "swipe":
				float centre = Screen.height * 0.5f, dir = rest == "up" ? 1f : rest == "down" ? -1f : 0f;
				if (dir == 0f) Console.Out.WriteLine("swipe up or swipe down");
				else Host.Swipe(new Vector2(Screen.width * 0.5f, centre - 200f * dir), new Vector2(Screen.width * 0.5f, centre + 200f * dir));
				break;
			case "doubletap":
				Click(rest);
				Click(rest);
				break;
			default:
				Console.Out.WriteLine("unknown command: " + line.Trim() + " (click, type, slide, back, wait, print, quit)");
				break;
		}
	}

	/// <summary>Runs the frames of that many seconds, paced to real time; stops early when the game quits.</summary>
	public static void Wait(string seconds)
	{
		float s;
		if (!float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out s))
		{
			Console.Out.WriteLine("wait needs seconds, e.g. wait 1.5");
			return;
		}
		int frames = Math.Max(1, (int)Math.Ceiling(s / Host.step - 1e-4));
		for (int i = 0; i < frames && !Host.quit; i++) Program.RunFrame();
	}

	/// <summary>The active object at the path (names from a root, slash-separated), or null.</summary>
	public static GameObject Find(string path)
	{
		string[] names = path.Trim().Trim('/').Split('/');
		foreach (GameObject root in ScreenText.Roots())
		{
			if (root.name != names[0]) continue;
			GameObject found = Descend(root, names, 1);
			if (found != null) return found;
		}
		return null;
	}

	// A name may end in #N: the N-th active child of that name (rows of a list share one).
	static GameObject Descend(GameObject go, string[] names, int index)
	{
		if (index == names.Length) return go;
		int hash = names[index].LastIndexOf('#'), nth, seen = 0;
		if (hash < 0 || !int.TryParse(names[index].Substring(hash + 1), out nth)) { hash = names[index].Length; nth = 0; }
		foreach (Transform child in go.transform)
		{
			if (child.name != names[index].Substring(0, hash) || !child.gameObject.activeSelf || (nth > 0 && ++seen != nth)) continue;
			GameObject found = Descend(child.gameObject, names, index + 1);
			if (found != null) return found;
		}
		return null;
	}

	static void Click(string path)
	{
		GameObject target = Find(path);
		if (target == null)
		{
			Console.Out.WriteLine("no active object at " + path);
			return;
		}
		Host.Touch(target);
	}

	// As a player does: the input is selected (NGUI sends OnSelect), then the text is typed into it.
	static void Type(string rest)
	{
		int eq = rest.IndexOf(" = ", StringComparison.Ordinal);
		string path = eq < 0 ? rest.TrimEnd('=', ' ') : rest.Substring(0, eq);
		string text = eq < 0 ? "" : rest.Substring(eq + 3);
		GameObject target = Find(path);
		UIInput input = target != null ? target.GetComponent<UIInput>() : null;
		if (input == null)
		{
			Console.Out.WriteLine("no active input at " + path);
			return;
		}
		UICamera.selectedObject = target;
		input.value = text;
	}

	// As a drag does: the slider's value is set, which runs its onChange.
	static void Slide(string rest)
	{
		int eq = rest.IndexOf(" = ", StringComparison.Ordinal);
		GameObject target = eq < 0 ? null : Find(rest.Substring(0, eq));
		UISlider slider = target != null ? target.GetComponent<UISlider>() : null;
		float value;
		if (slider == null || !float.TryParse(rest.Substring(eq + 3), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			Console.Out.WriteLine("slide needs an active slider and a value, e.g. slide <path> = 0.5");
			return;
		}
		slider.value = value;
	}

	static string CommandOf(string line)
	{
		string s = (line ?? "").Trim();
		if (s.StartsWith("#")) return "";
		int space = s.IndexOf(' ');
		return (space < 0 ? s : s.Substring(0, space)).ToLowerInvariant();
	}

	static string ArgumentOf(string line)
	{
		string s = (line ?? "").Trim();
		int space = s.IndexOf(' ');
		return space < 0 ? "" : s.Substring(space + 1).Trim();
	}
}
