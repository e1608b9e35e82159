using System;
using System.IO;
using System.Reflection;
using FlowerGarden;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FlowerGarden.Tests
{
	/// <summary>
	/// Starts the game as the host example does, in a fresh save folder, and reaches into it.
	/// </summary>
	public static class GameRun
	{
		public static string SaveFolder { get; private set; }

		static GameRun()
		{
			// No test calls the game's own server addresses: unless a test starts the server
			// stand-in, they point at a closed port on this machine.
			if (Environment.GetEnvironmentVariable(ServerUtils.ServerSetting) == null)
			{
				Environment.SetEnvironmentVariable(ServerUtils.ServerSetting, "http://127.0.0.1:9");
			}
		}

		/// <summary>Starts the game on an empty save folder (a first start).</summary>
		public static void StartFresh()
		{
			SaveFolder = Path.Combine(Path.GetTempPath(), "fg-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
			// The keychain stands for a store that outlives the app, so the game keeps it in memory;
			// a new save folder has none.
			typeof(KeychainUtils).GetField("s_keychain", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Restart();
		}

		/// <summary>Starts the game again on the same save folder, as a later launch.</summary>
		public static void Restart()
		{
			GameObject.StandInClearScene();
			Application.StandInQuitRequested = false;
			Host.Start();
		}

		public static Main Main
		{
			get { return GameObject.Find("Main").GetComponent<Main>(); }
		}

		public static AppData Data
		{
			get { return (AppData)Field(Main.App, "m_appData"); }
		}

		public static RootViewController Root
		{
			get { return (RootViewController)Field(Main.App, "m_rootViewController"); }
		}

		/// <summary>A private field of the game's own objects.</summary>
		public static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
		}

		public static string SavePath(string name)
		{
			return Path.Combine(SaveFolder, "FlowerGarden", name);
		}
	}
}
