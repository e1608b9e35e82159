// Host example: plays the Unity engine's part (Unity isn't on these machines) and no more. It sets the
// screen, creates the scene's "RT Camera", adds the game's Main script, sends it the engine's messages and
// plays an input script at a fixed frame time (paced to the clock, as the game's animations follow it), then quits. Script lines, in screen pixels (origin top-left):
//   tap X Y | drag X1 Y1 X2 Y2 | hold X Y FRAMES | key NAME | type TEXT | wait FRAMES | pause | resume | quit
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Host
{
	const float FrameTime = 1f / 60f;
	const int Width = 480;
	const int Height = 800;

	static GameObject mainObject;

	public static int Main(string[] args)
	{
		string[] script = args.Length > 0 ? File.ReadAllLines(args[0]) : new string[0];
		Start();
		foreach (string line in script)
		{
			if (Application.StandInQuitRequested || !Play(line.Trim()))
			{
				break;
			}
		}
		Quit();
		return 0;
	}

	public static void Start()
	{
		Screen.StandInSetSize(Width, Height, 240f);
		Input.StandInReset();
		new GameObject("RT Camera").AddComponent<Camera>();
		mainObject = new GameObject("Main");
		mainObject.AddComponent<global::Main>();
		mainObject.SendMessage("Start");
		mainObject.SendMessage("OnApplicationPause", false);
		Frames(1);
	}

	public static void Quit()
	{
		mainObject.SendMessage("OnApplicationQuit");
	}

	/// <summary>Plays one script line; false on quit.</summary>
	public static bool Play(string line)
	{
		string[] w = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
		{
			return true;
		}
		string[] a = w.Length > 1 ? w[1].Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0];
		switch (w[0])
		{
		case "tap":
			Touch(TouchPhase.Began, N(a[0]), N(a[1]));
			Touch(TouchPhase.Ended, N(a[0]), N(a[1]));
			break;
		case "drag":
		case "pinch":
			Slide(Array.ConvertAll(a, N));
			break;
		case "hold":
			Touch(TouchPhase.Began, N(a[0]), N(a[1]));
			Frames((int)N(a[2]));
			Touch(TouchPhase.Ended, N(a[0]), N(a[1]));
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[0]);
			Input.StandInSetKey(key, true);
			Frames(1);
			Input.StandInSetKey(key, false);
			Frames(1);
			break;
		case "type":
			TouchScreenKeyboard.StandInCurrent.StandInType(w.Length > 1 ? w[1] : "");
			TouchScreenKeyboard.StandInCurrent.StandInSubmit();
			Frames(1);
			break;
		case "wait":
			Frames((int)N(a[0]));
			break;
		case "pause":
			mainObject.SendMessage("OnApplicationPause", true);
			break;
		case "resume":
			mainObject.SendMessage("OnApplicationPause", false);
			Frames(1);
			break;
		case "quit":
			return false;
		default:
			throw new ArgumentException("Unknown script line: " + line);
		}
		return true;
	}

	static float N(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>Fingers go down at the first half of the points, move in 10 frames to the second half, and lift.</summary>
	static void Slide(float[] p)
	{
		int n = p.Length / 2;
		Touch(TouchPhase.Began, p[..n]);
		for (int i = 1; i <= 10; ++i)
		{
			float[] at = new float[n];
			for (int k = 0; k < n; ++k)
			{
				at[k] = p[k] + (p[n + k] - p[k]) * i / 10f;
			}
			Touch(TouchPhase.Moved, at);
		}
		Touch(TouchPhase.Ended, p[n..]);
	}

	/// <summary>One frame of fingers 0, 1, … at the points (x, y), (x, y), ….</summary>
	static void Touch(TouchPhase phase, params float[] xy)
	{
		Touch[] touches = new Touch[xy.Length / 2];
		for (int i = 0; i < touches.Length; ++i)
		{
			touches[i] = new Touch { fingerId = i, phase = phase, position = new Vector2(xy[2 * i], Height - xy[2 * i + 1]) };
		}
		Input.StandInSetTouches(touches);
		Frames(1);
	}

	/// <summary>Runs frames at the engine's pace: the game's animations follow the clock.</summary>
	public static void Frames(int count)
	{
		Stopwatch clock = Stopwatch.StartNew();
		for (int i = 0; i < count && !Application.StandInQuitRequested; ++i)
		{
			Time.StandInAdvance(FrameTime);
			mainObject.SendMessage("Update");
			Input.StandInEndFrame();
			TimeSpan rest = TimeSpan.FromSeconds((i + 1) * FrameTime) - clock.Elapsed;
			if (rest > TimeSpan.Zero)
			{
				Thread.Sleep(rest);
			}
		}
	}
}
