using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// the engine's world is static: tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test: a new start of the game on the stand-in engine, on an Italian device, with its own game-server stand-in
// reached through WWW_REDIRECT; no request may carry the password in its address
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// port 0 lets the system pick a free port, read back as server.Port after Start
	/// </summary>
	protected readonly GameServer server = new GameServer(0);
	readonly string data = Directory.CreateTempSubdirectory("lorlelix").FullName;

	protected GameTest()
	{
		server.Start();
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:" + server.Port);
		Driver.Reset(data);
		// both cultures are set, so threads started later are Italian too; it-IT writes decimals
		// with a comma
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("it-IT");
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(data, true);
		// Send puts the password in the form body; an "&p=" in any address fails the test
		Assert.DoesNotContain(server.requests, r => r.Contains("&p="));
	}

	// an object as a scene holds it: the fields set before it wakes
	protected static T Add<T>(string name, Action<T> setup = null) where T : Component, new()
	{
		GameObject go = new GameObject(name);
		// an inactive object holds back Awake and OnEnable of its components until
		// SetActive(true), so they see what setup sets
		go.SetActive(false);
		T c = go.AddComponent<T>();
		setup?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	protected static Texture2D Tex(int width = 64, int height = 64) { return new Texture2D(width, height); }

	protected static MessageManager Messages()
	{
		return Add<MessageManager>("MESSAGE_MANAGER", m => { m.normalStyle.normal.background = Tex(300, 100); m.cup = Tex(); m.boxwidth = 300; });
	}

	// the text of the message box on screen, null when none
	protected static string Message()
	{
		Driver.Frame();
		MessageManager m = MessageManager.Instance;
		// a message counts only if it is also drawn this frame
		return m != null && !string.IsNullOrEmpty(m.message) && Driver.Shows(m.message) ? m.message : null;
	}

	// a request of the game with the password in its form
	protected static string Send(string query, string password = "password1")
	{
		WWWForm form = new WWWForm();
		form.AddField("p", password);
		return new WWW("localhost:8888/lorlelix.php?o=" + query, form).text;
	}

	// a player made on the server as the game makes one (op register)
	protected static string Register(string username, string password = "password1")
	{
		return Send("register&u=" + username + "&nome=Nome&cognome=Cognome&email=" + username + "%40mail.example", password);
	}

	protected static void LogIn(string username, string password = "password1")
	{
		PlayerPrefs.SetString("username", username);
		PlayerPrefs.SetString("password", password);
	}
}
