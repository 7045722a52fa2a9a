// Plays Unity's part for the game's first screens on the stand-in engine: it builds the scenes, types and clicks.
// Usage: Example USERNAME PASSWORD, or Example register NOME COGNOME EMAIL USERNAME PASSWORD (registers, then logs in).
// The game's server calls reach the server stand-in through WWW_REDIRECT (http://127.0.0.1:8888).
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static T Add<T>(string name, Action<T> setup) where T : Component, new()
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		setup(c);
		go.SetActive(true);
		return c;
	}

	static InputTextField Field(string name, float y, Action<InputTextField> kind)
	{
		// Every field sits at x 300 and is 400 wide and 40 high, so only y tells the fields apart;
		// kind sets the one flag that differs per field.
		return Add<InputTextField>(name, f => { f.position = new Rect(300, y, 400, 40); f.maxWidth = 60; kind(f); });
	}

	static void Fill(string field, string text)
	{
		// Clicking the centre of the field's rect gives it keyboard focus, and Type then spends
		// one frame per character, so the field must be active in the loaded scene.
		Driver.Click(GameObject.Find(field).GetComponent<InputTextField>().position);
		Driver.Type(text);
	}

	// runs frames until the scene changes or a message is shown; tells what the player sees
	static string Outcome(string scene)
	{
		MessageManager messages = MessageManager.Instance;
		// Stops on a level change, or on a message that is neither empty nor that one fixed text;
		// after 200 frames it gives up and reports whatever message is showing, which may be
		// empty.
		Driver.RunUntil(() => Application.loadedLevelName != scene || messages.message != "Accesso al server in corso..." && !string.IsNullOrEmpty(messages.message), 200);
		return Application.loadedLevelName != scene ? "scene " + Application.loadedLevelName : "message \"" + messages.message + "\"";
	}

	static int Main(string[] args)
	{
		// A register run needs exactly six arguments with "register" first; any other six-argument
		// call, or any count other than two, gets the usage error and exit code 2.
		bool register = args.Length == 6 && args[0] == "register";
		if (!register && args.Length != 2)
		{
			Console.Error.WriteLine("usage: Example USERNAME PASSWORD | Example register NOME COGNOME EMAIL USERNAME PASSWORD");
			return 2;
		}
		// A new temporary directory for each run means the preferences read back start from
		// nothing.
		Driver.Reset(Directory.CreateTempSubdirectory("lorlelix").FullName);
		Add<MessageManager>("MESSAGE_MANAGER", m => { m.normalStyle.normal.background = new Texture2D(300, 100); m.cup = new Texture2D(64, 64); m.boxwidth = 300; m.message = string.Empty; m.depth = -10; });
		Driver.Scene("MenuRegistrazioneiPad", () =>
		{
			Field("nome", 100, f => f.onlyLettersWithSpaceField = true);
			Field("cognome", 150, f => f.onlyLettersWithSpaceField = true);
			Field("email", 200, f => f.emailField = true);
			Field("username", 250, f => f.usernameField = true);
			Field("password", 300, f => f.password = true);
			CheckBoxToggle privacy = Add<CheckBoxToggle>("privacy", c => c.statusPosition = new Rect(300, 350, 40, 40));
			Add<RegistratiButton>("REGISTRATI", b =>
			{
				b.position = new Rect(300, 450, 200, 60);
				b.nomeGO = GameObject.Find("nome"); b.cognomeGO = GameObject.Find("cognome"); b.emailGO = GameObject.Find("email");
				b.usernameGO = GameObject.Find("username"); b.passwordGO = GameObject.Find("password"); b.checkPrivacy = privacy.gameObject;
				b.gotoSection = "MenuLogin";
			});
		});
		Driver.Scene("MenuLoginiPad", () =>
		{
			Field("username", 250, f => f.usernameField = true);
			Field("password", 300, f => f.password = true);
			Add<GotoSectionButton>("LOGIN", b => { b.position = new Rect(300, 450, 200, 60); b.usernameGO = GameObject.Find("username"); b.passwordGO = GameObject.Find("password"); });
		});
		Driver.Scene("MenuHomeiPad", () => Add<HomeButtons>("HOME", h => h.btPlay = new Rect(300, 200, 200, 60)));

		if (register)
		{
			Driver.Load("MenuRegistrazioneiPad");
			string[] fields = { "nome", "cognome", "email", "username", "password" };
			// args[1] to args[5] go to the fields in this order, skipping args[0], the word
			// register.
			for (int i = 0; i < fields.Length; i++) Fill(fields[i], args[i + 1]);
			Driver.Click(GameObject.Find("privacy").GetComponent<CheckBoxToggle>().statusPosition);
			Driver.Click(GameObject.Find("REGISTRATI").GetComponent<RegistratiButton>().position);
			string registered = Outcome("MenuRegistrazioneiPad");
			Console.WriteLine("registration: " + registered);
			// Registration counts as done only when the login level is loaded; the login below
			// then runs in that level.
			if (Application.loadedLevelName != "MenuLoginiPad") return 1;
		}
		else Driver.Load("MenuLoginiPad");

		// In both forms the username and password are the last two arguments.
		Fill("username", args[args.Length - 2]);
		Fill("password", args[args.Length - 1]);
		Driver.Click(GameObject.Find("LOGIN").GetComponent<GotoSectionButton>().position);
		Console.WriteLine("login: " + Outcome("MenuLoginiPad"));
		// Exit code 0 only when the home level is reached.
		return Application.loadedLevelName == "MenuHomeiPad" ? 0 : 1;
	}
}
