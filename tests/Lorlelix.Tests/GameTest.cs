using System;
using System.IO;
using UnityEngine;
using Xunit;

// the engine's world is static: tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test: a new start of the game on the stand-in engine, with its own game-server stand-in reached through WWW_REDIRECT
public abstract class GameTest : IDisposable
{
	protected readonly GameServer server = new GameServer(0);
	readonly string data = Directory.CreateTempSubdirectory("lorlelix").FullName;

	protected GameTest()
	{
		server.Start();
		Environment.SetEnvironmentVariable("WWW_REDIRECT", "http://127.0.0.1:" + server.Port);
		Driver.Reset(data);
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(data, true);
	}

	// an object as a scene holds it: the fields set before it wakes
	protected static T Add<T>(string name, Action<T> setup = null) where T : Component, new()
	{
		GameObject go = new GameObject(name);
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
		return m != null && !string.IsNullOrEmpty(m.message) && Driver.Shows(m.message) ? m.message : null;
	}

	// a player made on the server as the game makes one (op register)
	protected static string Register(string username, string password = "password1")
	{
		return new WWW("localhost:8888/lorlelix.php?o=register&u=" + username + "&p=" + password + "&nome=Nome&cognome=Cognome&email=" + username + "%40mail.example").text;
	}

	protected static void LogIn(string username, string password = "password1")
	{
		PlayerPrefs.SetString("username", username);
		PlayerPrefs.SetString("password", password);
	}
}
