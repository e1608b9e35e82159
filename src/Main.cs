using System;
using System.Collections.Concurrent;
using UnityEngine;
using FlowerGarden;

/// <summary>
/// The engine script that starts the game. It creates the draw queue, the XNA-layer graphics
/// device and the game, runs the game once a frame, and forwards the application's pause,
/// resume and quit to it.
/// </summary>
public class Main : MonoBehaviour
{
	/// <summary>
	/// Actions from other threads (network callbacks) that must run on the main thread; they run
	/// at the start of the next frame.
	/// </summary>
	public static readonly ConcurrentQueue<Action> ExecuteOnMainThread = new ConcurrentQueue<Action>();

	DrawQueue drawQueue;
	FlowerGardenApp app;
	TimeSpan totalTime;
	bool paused;

	void Start()
	{
		drawQueue = new DrawQueue();
		app = new FlowerGardenApp();
		app.GraphicsDevice = new Microsoft.Xna.Framework.Graphics.GraphicsDevice(drawQueue);
		app.DoInitialize();
	}

	void Update()
	{
		Action action;
		while (ExecuteOnMainThread.TryDequeue(out action))
		{
			action();
		}

		TimeSpan elapsed = TimeSpan.FromSeconds(Time.deltaTime);
		totalTime += elapsed;
		Microsoft.Xna.Framework.GameTime gameTime = new Microsoft.Xna.Framework.GameTime(totalTime, elapsed);
		app.DoUpdate(gameTime);
		app.DoDraw(gameTime);
		drawQueue.Flush();
	}

	void OnApplicationPause(bool pause)
	{
		// The engine also sends pause(false) at start, which is no resume.
		if (pause == paused || app == null)
		{
			return;
		}
		paused = pause;
		if (pause)
		{
			app.OnApplicationPause();
		}
		else
		{
			app.OnApplicationResume();
		}
	}

	void OnApplicationQuit()
	{
		app.OnApplicationQuit();
	}
}
