/*
 * Gives each scene test a fresh game. One shared apps server runs on a free local port. Before
 * each test the engine is reset, icons are cached in a new temporary folder and the random seed is
 * fixed. Console output goes into `log`, which the tests search for server requests, platform
 * calls and spin results.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game anew, as the host builds it, against the apps server stand-in.
public abstract class SceneTest : IDisposable
{
	/// <summary>
	/// One server serves every test. Tests run one at a time because they share the engine, the
	/// console and this server.
	/// </summary>
	static readonly int port = FreePort();
	static readonly HttpListener server = AppsServer.Start(port);
	protected static readonly string Server = "http://127.0.0.1:" + port + "/";
	protected readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;
	protected UiController ui;

	protected SceneTest()
	{
		Engine.Reset();
		// A new folder for each test, so one test's icon cache does not carry into the next.
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		// Everything printed to Console goes to `log` until Dispose restores the console.
		Console.SetOut(log);
		UnityEngine.Random.InitState(7);
	}

	public void Dispose() => Console.SetOut(console);

	protected static int FreePort()
	{
		// Port 0 lets the system pick an unused port, which is read back and then released.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	protected void Start(string url = null)
	{
		ui = Scene.Build(url ?? Server);
		// Runs enough frames for the apps dialog to open and fetch its list.
		Engine.Run(0.1f);
	}

	protected static string Text(string name) => Scene.Find(name).GetComponent<TextMesh>().text;

	protected static float Credits
	{
		get => SlotsPreferences.Instance.Credits;
		set => SlotsPreferences.Instance.Credits = value;
	}

	// the line and the win that the machine logged last
	protected (string line, float win) LastResult()
	{
		// Matches the "a b c wins N" lines that UiController logs. The last match is the latest
		// spin.
		MatchCollection results = Regex.Matches(log.ToString(), @"(\S+ \S+ \S+) wins (\d+)");
		Match last = results[results.Count - 1];
		return (last.Groups[1].Value, float.Parse(last.Groups[2].Value));
	}
}
