using System;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
	/// <summary>
	/// Rectangle of each test's submit button.
	/// </summary>
	static readonly Rect At = new Rect(20, 600, 100, 40);

	/// <summary>
	/// Every field is at x 20, 300 wide and 40 high, so tests set fields apart by y alone; kind
	/// sets the filter flags before the field wakes.
	/// </summary>
	static InputTextField Field(string name, float y, Action<InputTextField> kind = null)
	{
		return Add<InputTextField>(name, f => { f.position = new Rect(20, y, 300, 40); f.maxWidth = 60; kind?.Invoke(f); });
	}

	static CheckBoxToggle Box(string name, float y) { return Add<CheckBoxToggle>(name, c => c.statusPosition = new Rect(700, y, 40, 40)); }

	/// <summary>
	/// The click focuses the field, and the text is appended to what the field already holds; a
	/// backspace character deletes the last character, as the registration steps show.
	/// </summary>
	static void Fill(InputTextField field, string text)
	{
		Driver.Click(field.position);
		Driver.Type(text);
	}

	// a click at the button, then what the message box shows
	static string Submit(Rect button)
	{
		Driver.Click(button);
		return Message();
	}

	/// <summary>
	/// The credentials are saved before the message manager and the SocialManager are created.
	/// </summary>
	static SocialManager Social()
	{
		Register("mario");
		LogIn("mario");
		Messages();
		return Add<SocialManager>("SOCIAL_MANAGER");
	}

	[Fact]
	public void Registration()
	{
		// With mario taken, the username typed below is refused until a 2 makes it mario2. An
		// email that matches mario's apart from its capital M is refused too.
		Register("mario");
		Messages();
		// The fields are name, surname, email, username and password, at y 20, 70, 120, 170 and
		// 220.
		InputTextField[] fields = new Action<InputTextField>[]
		{
			f => f.onlyLettersWithSpaceField = true, f => f.onlyLettersWithSpaceField = true,
			f => f.emailField = true, f => f.usernameField = true, f => f.password = true,
		}.Select((kind, i) => Field("F" + i, 20 + 50 * i, kind)).ToArray();
		CheckBoxToggle privacy = Box("PRIVACY", 270);
		Add<RegistratiButton>("REGISTRATI", b =>
		{
			b.position = At;
			b.nomeGO = fields[0].gameObject; b.cognomeGO = fields[1].gameObject; b.emailGO = fields[2].gameObject;
			b.usernameGO = fields[3].gameObject; b.passwordGO = fields[4].gameObject; b.checkPrivacy = privacy.gameObject;
			b.gotoSection = "MenuLogin";
		});
		// field typed into (5: privacy ticked), text, then the message of the click
		(int field, string text, string message)[] steps =
		{
			(0, "", "Il campo nome è obbligatorio"),
			(0, " ", "Il campo cognome è obbligatorio"),
			(1, " ", "Il campo email è obbligatorio"),
			(2, "Mario", "Il campo email non è valido"),
			(2, "@mail.example", "Il campo username è obbligatorio"),
			(3, "mario", "Il campo password è obbligatorio"),
			(4, "pass", "Il campo password deve contenere almeno 8 caratteri"),
			(4, "word1", "E' richiesto accettare l'informativa della privacy"),
			(5, "", "Nome non valido"),
			(0, "\bMario", "Cognome non valido"),
			(1, "\bRossi", "Nome utente non disponibile."),
			(3, "2", "Indirizzo email non disponibile. Se hai smarrito la password utilizza il tasto 'password smarrita' nell'area di login."),
		};
		// Text builds up across steps. The name, a single space, passes the required check but
		// fails as Nome non valido until a backspace and Mario replace it. The password pass, 4
		// characters, is too short until word1 makes the 9 characters of password1.
		foreach (var step in steps)
		{
			if (step.field == 5) Driver.Click(privacy.statusPosition); else Fill(fields[step.field], step.text);
			Assert.Equal(step.message, Submit(At));
			// A refused submission saves no username.
			Assert.False(PlayerPrefs.HasKey("username"));
		}
		Fill(fields[2], ".it");
		Driver.Click(At);
		Driver.Frame();
		// MenuLogin loads with the suffix iPad; the Login test shows that an 800 by 480 screen
		// gives SP instead.
		Assert.Equal("MenuLoginiPad", Application.loadedLevelName);
		Player player = server.players["mario2"];
		Assert.Equal(("Mario", "Rossi", "mario@mail.example.it", "password1"), (player.nome, player.cognome, player.email, player.password));
		// PlayerPrefs keep the email as typed, capital M included, while the server holds it in
		// lower case.
		Assert.Equal(new[] { "mario2", "password1", "Mario@mail.example.it" }, new[] { "username", "password", "email" }.Select(k => PlayerPrefs.GetString(k)));
	}

	[Fact]
	public void TypedFieldFilteringAndShowPassword()
	{
		(Action<InputTextField> kind, string kept)[] kinds =
		{
			(f => f.onlyNumbersField = true, "9"),
			(f => f.onlyLettersField = true, "aZ"),
			(f => f.onlyLettersWithSpaceField = true, "aZ "),
			(f => f.onlyLettersAndNumbersField = true, "aZ9"),
			(f => f.onlyLettersAndNumbersWithSpaceField = true, "aZ 9"),
			(f => f.onlyLettersAndNumbersWithUnderscoreField = true, "aZ9_"),
			(f => f.onlyLettersAndNumbersWithSpaceAndUnderscoreField = true, "aZ 9_"),
			(f => f.emailField = true, "aZ9_@."),
			(f => f.usernameField = true, "aZ9_"),
			(f => { }, "aZ 9_@.-"),
		};
		// Every field gets the same input aZ 9_@.-. The last field, which has no flag, keeps every
		// character; the others keep only the characters listed with their flag.
		for (int i = 0; i < kinds.Length; i++)
		{
			InputTextField field = Field("F" + i, 20 + 50 * i, kinds[i].kind);
			Fill(field, "aZ 9_@.-");
			Assert.Equal(kinds[i].kept, field.inputText);
			Driver.Frame();
			// The fields lie at y 20 to 470 in steps of 50, so exactly one drawn text matches each
			// field.
			Assert.Equal(kinds[i].kept, Driver.drawn.Single(d => d.rect.y == field.position.y).text);
		}

		InputTextField password = Field("PASSWORD", 560, f => f.password = true);
		Add<EyeButton>("EYE", e => { e.controlled = password; e.position = new Rect(400, 560, 40, 40); e.selected = true; });
		Fill(password, "my pass_1");
		// The space is dropped, so my pass_1 becomes mypass_1, which is drawn as eight asterisks.
		Assert.Equal("mypass_1", password.inputText);
		Assert.True(Driver.Shows("********"));
		// Each click at 400, 570 lies inside the eye and flips the field between plain and masked
		// text, starting from masked.
		foreach (string shown in new[] { "mypass_1", "********" })
		{
			Driver.Click(400, 570);
			Driver.Frame();
			Assert.True(Driver.Shows(shown));
		}
	}

	[Fact]
	public void Login()
	{
		Register("mario");
		Messages();
		// The builder runs when MenuLoginiPad loads, so the fields are found by name afterwards.
		Driver.Scene("MenuLoginiPad", () =>
		{
			InputTextField username = Field("USERNAME", 20, f => f.usernameField = true), password = Field("PASSWORD", 70, f => f.password = true);
			Add<GotoSectionButton>("LOGIN", b => { b.position = At; b.usernameGO = username.gameObject; b.passwordGO = password.gameObject; });
		});
		Driver.Load("MenuLoginiPad");
		Driver.Frame();
		Assert.Equal("Username e/o password mancanti.", Submit(At));
		Fill(GameObject.Find("USERNAME").GetComponent<InputTextField>(), "mario");
		Fill(GameObject.Find("PASSWORD").GetComponent<InputTextField>(), "password");
		Assert.Equal("Username e/o password non validi", Submit(At));
		Assert.False(PlayerPrefs.HasKey("uid"));
		// Focus is still in the password field from the last Fill, so this makes the password
		// password1.
		Driver.Type("1");
		Assert.Null(Submit(At));
		Assert.Equal("MenuHomeiPad", Application.loadedLevelName);
		Assert.Equal(new[] { server.players["mario"].id.ToString(), "mario", "password1" }, new[] { "uid", "username", "password" }.Select(k => PlayerPrefs.GetString(k)));

		// automatic login, in a scene without the message manager
		UnityEngine.Object.Destroy(MessageManager.Instance.gameObject);
		// In Unity, Destroy takes effect at the end of the frame, so one frame runs before the
		// next scene loads.
		Driver.Frame();
		Driver.Scene("MenuFirstScreenSceneiPad", () => Add<GotoSectionButton>("LOGIN", b => { b.position = At; b.autoLogin = true; }));
		Driver.Load("MenuFirstScreenSceneiPad");
		Driver.Frame();
		Assert.Equal("MenuHomeiPad", Application.loadedLevelName);
		Assert.Equal(3, server.requests.Count(r => r.Contains("o=login&u=mario")));	// wrong password, right one, automatic
		Screen.width = 800;
		Screen.height = 480;
		Driver.Load("MenuFirstScreenSceneiPad");
		Driver.Frame();
		Assert.Equal("MenuHomeSP", Application.loadedLevelName);
	}

	[Fact]
	public void LostPassword()
	{
		Register("mario");
		Messages();
		InputTextField username = Field("USERNAME", 20, f => f.usernameField = true);
		Add<LostPasswordRequest>("LOST_PASSWORD", b => { b.position = At; b.usernameField = username; });
		// The attempt with an empty field adds nothing to the server's count, which ends at 1.
		Assert.Equal("Per richiedere la password è necessario compilare il campo dello username.", Submit(At));
		Fill(username, "mario");
		Assert.Equal("Abbiamo provveduto ad inviare la password alla tua casella email.", Submit(At));
		Assert.Equal(1, server.players["mario"].lostPasswordRequests);
	}

	[Fact]
	public void Logout()
	{
		LogIn("mario");
		PlayerPrefs.SetString("email", "mario@mail.example");
		Add<TrophyManagement>("TROPHY_MANAGER");
		Add<LogoutToggle>("LOGOUT", l =>
		{
			// This rectangle has zero height. The click at 30, 610 is 10 below its top, within the
			// 40-pixel height of the 80 by 40 background.
			l.statusPosition = new Rect(20, 600, 80, 0);
			l.skin.normal.background = Tex(80, 40);
			l.levelToLoad = "MenuFirstScreenScene";
		});
		Driver.Frame();
		Driver.Click(30, 610);
		Assert.Equal("MenuFirstScreenSceneiPad", Application.loadedLevelName);
		Assert.DoesNotContain(new[] { "username", "password", "email", "" }, PlayerPrefs.HasKey);
		Assert.Null(GameObject.Find("TROPHY_MANAGER"));
	}

	[Fact]
	public void AccountLabelsInSettings()
	{
		Driver.Scene("MenuSettingsiPad", () => Add<SettingsAccountLabels>("ACCOUNT", s =>
		{
			s.usernameRect = new Rect(20, 20, 200, 40); s.emailRect = new Rect(20, 70, 200, 40); s.passwordRect = new Rect(20, 120, 200, 40);
		}));
		Func<string[]> labels = () => { Driver.Load("MenuSettingsiPad"); Driver.Frame(); return Driver.drawn.Select(d => d.text).ToArray(); };
		// The password label shows ten asterisks whether or not a password is saved; password1 has
		// nine characters.
		Assert.Equal(new[] { "", "", "**********" }, labels());
		LogIn("mario");
		PlayerPrefs.SetString("email", "mario@mail.example");
		Assert.Equal(new[] { "mario", "mario@mail.example", "**********" }, labels());
	}

	[Fact]
	public void ChoiceOfControls()
	{
		Texture2D[] com = { Tex(), Tex(), Tex() };
		Rect previous = new Rect(20, 600, 60, 40), next = new Rect(900, 600, 60, 40);
		Add<SettingsSceltaComandiButton>("COMANDI", s =>
		{
			s.gameObject.AddComponent<TextureCroppable>().position = new Rect(0, 0, 200, 100);
			s.com0 = com[0]; s.com1 = com[1]; s.com2 = com[2];
			s.prevButtonPos = previous; s.nextButtonPos = next;
		});
		Func<Texture> shown = () => { Driver.Frame(); return Driver.drawn.Single(d => d.texture != null).texture; };
		// With no controls key saved, com[1] is shown.
		Assert.Same(com[1], shown());
		// The index wraps across 0 to 2. Next goes from 1 to 2 and from 2 to 0; previous goes from
		// 0 to 2 and from 2 to 1. Each step saves the index and shows its picture.
		foreach ((Rect button, int controls) in new[] { (next, 2), (next, 0), (previous, 2), (previous, 1) })
		{
			Driver.Click(button);
			Assert.Equal(controls, PlayerPrefs.GetInt("controls"));
			Assert.Same(com[controls], shown());
		}
	}

	[Fact]
	public void MusicAndEffectsVolume()
	{
		MenuManager menu = Add<MenuManager>("MENU_MANAGER", m => m.gameObject.AddComponent<AudioSource>());
		Texture2D knob = Tex(20, 40);
		// Each slider spans x 100 to 300 at its y, and valueName is the PlayerPrefs key that its
		// knob writes.
		Func<string, float, AudioSlider> slider = (name, y) => Add<AudioSlider>(name.ToUpper(), s =>
		{
			s.dims = new Rect(100, y, 200, 40);
			s.dragger = Add<DraggerTexture>(name + "_DRAGGER", d => { d.manager = s; d.valueName = name; d.dragger = knob; d.movingArea = new Rect(0, y, 200, 40); });
		});
		slider("music", 500);
		slider("effects", 600);

		// A click sets the value from x: (150 − 100) / 200 = 0.25 for effects. Only music changes
		// the AudioSource volume, so the volume stays 1.
		Driver.Click(150, 620);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("effects"));
		Assert.Equal(1f, menu.audio.volume);
		Driver.Click(250, 520);
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("music"));
		Assert.Equal(0.75f, menu.audio.volume);
		Driver.Frame();
		// Knobs are drawn at x = 100 + 200 × value: 250 for music at 0.75, and 150 for effects at
		// 0.25.
		Assert.Equal(new[] { 250f, 150f }, Driver.drawn.Select(d => d.rect.x));

		// Touch y counts up from the bottom of the 768-high screen. Dragging from x 200 to 40
		// passes the slider's left end at 100, so music clamps at 0.
		Driver.Touch(new Vector2(200, 768 - 520), TouchPhase.Began, Vector2.zero);
		Driver.Touch(new Vector2(40, 768 - 520), TouchPhase.Moved, new Vector2(-160, 0));
		Assert.Equal(0f, PlayerPrefs.GetFloat("music"));
		Assert.Equal(0f, menu.audio.volume);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("effects"));
		Driver.Click(40, 620);
		Assert.Equal(0f, PlayerPrefs.GetFloat("effects"));
	}

	[Fact]
	public void FacebookAndTwitterAccount()
	{
		Social();
		FacebookAndroid.accountId = "100001";
		TwitterAndroid.accountId = "200002";
		TwitterAndroid.imageUrl = "http://pbs.twimg.example/200002.png?size=normal&v=2";
		Add<NotificheToggle>("FACEBOOK", t => { t.keyName = "FB"; t.isFacebook = true; t.statusPosition = new Rect(20, 500, 40, 40); });
		Add<NotificheToggle>("TWITTER", t => { t.keyName = "TW"; t.statusPosition = new Rect(20, 600, 40, 40); });
		Driver.Frame();
		Player mario = server.players["mario"];

		Driver.Click(30, 510);
		Assert.Equal(1, PlayerPrefs.GetInt("FB"));
		Assert.Equal("100001", mario.fbid);

		// While sign-in fails, the toggle stays off and no TWID key is written. Only the state
		// after the third click, the first one after sign-in works again, is checked.
		TwitterAndroid.signInFails = true;
		Driver.Click(30, 610);
		Assert.Equal(0, PlayerPrefs.GetInt("TW"));
		Assert.False(PlayerPrefs.HasKey("TWID"));
		Driver.Click(30, 610);
		TwitterAndroid.signInFails = false;
		Driver.Click(30, 610);
		Driver.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("TW"));
		Assert.Equal(("100001", "200002", "http://pbs.twimg.example/200002.png?size=normal&v=2"), (mario.fbid, mario.twid, mario.twimg));

		// Clicking both toggles again signs out of both accounts: the FB key is removed, while TW
		// is kept as 0.
		Driver.Click(30, 510);
		Driver.Click(30, 610);
		Assert.False(PlayerPrefs.HasKey("FB") || FacebookAndroid.loggedIn || TwitterAndroid.isLoggedIn());
		Assert.Equal(0, PlayerPrefs.GetInt("TW"));
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void ShareOnFacebookAndTwitter()
	{
		SocialManager social = Social();
		Add<TrophyManagement>("TROPHY_MANAGER", t => t.trophies = new[] { "Pilota:played:1" });
		social.loginFacebook();
		social.loginTwitter();
		Driver.Frame();
		(Action post, string message)[] shares =
		{
			(social.PostFacebook, "Complimenti hai sbloccato il trofeo: Fan - Piu' condividi, piu' punti ricevi"),
			(social.PostFacebook, "Complimenti, hai guadagnato punti per aver condiviso su Facebook Drabetix Juke Lorlelix Challenge"),
			(social.PostTwitter, "Complimenti, hai guadagnato punti per aver condiviso su Twitter Drabetix Juke Lorlelix Challenge"),
			(social.PostTwitter, "Non e' possibile inviare messaggi identici in sequenza su Twitter."),
		};
		// The first Facebook post unlocks a trophy, the second only earns points, and a tweet that
		// repeats the previous one is refused.
		foreach (var share in shares)
		{
			share.post();
			Assert.Equal(share.message, Message());
		}
		Assert.Equal(3, PlayerPrefs.GetInt("t0"));
		Assert.Equal("3", server.players["mario"].trophies["t0"]);
		Assert.Equal("no", server.players["mario"].trophies["t1"]);
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void ContestEntry()
	{
		Register("mario");
		LogIn("mario");
		Messages();
		InputTextField phone = Field("CELLULARE", 20, f => f.onlyNumbersField = true);
		CheckBoxToggle privacy = Box("PRIVACY", 100), rules = Box("REGOLAMENTO", 200);
		Add<AccettaContestButton>("ACCETTA", b => { b.position = At; b.cellulareField = phone; b.privacy = privacy; b.regolamento = rules; b.gotoSection = "MenuPlayScene"; });
		Assert.Equal("Il campo cellulare è obbligatorio", Submit(At));
		// This field keeps only digits, so 333 1234567 becomes 3331234567.
		Fill(phone, "333 1234567");
		// The refusal comes once with no box ticked and once with only privacy ticked.
		foreach (CheckBoxToggle box in new[] { privacy, rules })
		{
			Assert.Equal("E' necessario accettare l'Informativa Privacy e il Regolamento.", Submit(At));
			Driver.Click(box.statusPosition);
		}
		Assert.False(PlayerPrefs.HasKey("telephone"));
		Driver.Click(At);
		Driver.Frame();
		Assert.Equal("MenuPlaySceneiPad", Application.loadedLevelName);
		Assert.Equal("3331234567", PlayerPrefs.GetString("telephone"));
		Assert.Equal("3331234567", server.players["mario"].tel);
	}

	[Fact]
	public void FirstRegistrationScreenSketch()
	{
		// Clicking the show-password rectangle loads the registration scene, which is level 1.
		Driver.Scene("MenuFirstScreenSceneiPad", () => Add<RegistrationForm>("FORM", f => f.rectShowPassword = At));
		Driver.Scene("MenuRegistrazioneiPad", () => { });
		Driver.Load("MenuFirstScreenSceneiPad");
		Driver.Frame();
		Assert.True(Driver.Shows("mostrapassword"));
		Driver.Click(At);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("MenuRegistrazioneiPad", Application.loadedLevelName);
	}
}
