using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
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
		const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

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
			typeof(KeychainUtils).GetField("s_keychain", Static).SetValue(null, null);
			// A new process has no billing set-up, listeners, paid store answers, alerts, animations
			// or touch target from an earlier game.
			typeof(ShopCatalogPriceDownloader).GetField("m_billingInitialized", Static).SetValue(null, false);
			typeof(ShopCatalogPriceDownloader).GetField("m_billingSupported", Static).SetValue(null, false);
			foreach (FieldInfo f in typeof(GoogleIABManager).GetFields(Static).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
			{
				f.SetValue(null, null);
			}
			GoogleIAB.TestReset();
			((System.Collections.Generic.Stack<UIAlertView>)typeof(UIAlertView).GetField("alertViews", Static).GetValue(null)).Clear();
			((IList)Field(UIAnimationPlayer.Instance, "animations")).Clear();
			UIView.touchTarget = null;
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
			get { return (AppData)Field(Field(Main, "app"), "m_appData"); }
		}

		public static RootViewController Root
		{
			get { return (RootViewController)Field(Field(Main, "app"), "m_rootViewController"); }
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

	/// <summary>
	/// The server stand-in (built with the tests) on a free loopback port, with its own data file
	/// if one is given; the game's server addresses point at it until it is disposed.
	/// </summary>
	public sealed class ServerRun : IDisposable
	{
		readonly Process process;
		readonly string setting = Environment.GetEnvironmentVariable(ServerUtils.ServerSetting);

		public int Port { get; private set; }

		public ServerRun(string data = null)
		{
			Port = FreePort();
			string state = Path.Combine(Path.GetTempPath(), "fg-tests", "server-" + Guid.NewGuid().ToString("N"));
			DirectoryInfo tfm = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
			DirectoryInfo root = tfm;
			while (!File.Exists(Path.Combine(root.FullName, "FlowerGarden.slnx")))
			{
				root = root.Parent;
			}
			string dll = Path.Combine(root.FullName, "stubs", "Server", "bin", tfm.Parent.Name, tfm.Name, "FlowerGardenServer.dll");
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
			foreach (string arg in new[] { dll, "--port", Port.ToString(), "--state", state })
			{
				info.ArgumentList.Add(arg);
			}
			if (data != null)
			{
				Directory.CreateDirectory(state);
				File.WriteAllText(Path.Combine(state, "data.json"), data);
				info.ArgumentList.Add("--data");
				info.ArgumentList.Add(Path.Combine(state, "data.json"));
			}
			process = Process.Start(info);
			Task<string> line = process.StandardOutput.ReadLineAsync();
			if (!line.Wait(TimeSpan.FromSeconds(20)) || line.Result == null || !line.Result.Contains("listening"))
			{
				process.Kill(true);
				throw new InvalidOperationException("the server stand-in did not start: " + dll);
			}
			Environment.SetEnvironmentVariable(ServerUtils.ServerSetting, "http://127.0.0.1:" + Port);
		}

		public static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable(ServerUtils.ServerSetting, setting);
			process.Kill(true);
			process.Dispose();
		}
	}
}
