using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// players and matches made through the game itself, for the play menu and the statistics
public abstract class MatchGame : GameTest
{
	protected static void Players(params string[] names) { foreach (string n in names) Register(n); }

	// me challenges friend with the game's ChallengeManager; the session of the new match
	protected string Challenge(string me, string friend, bool random = false)
	{
		LogIn(me);
		Add<ChallengeManager>("CHALLENGE_MANAGER").ChallengeUser(friend, random);
		Driver.Frame();
		return server.matches.Last().session;
	}

	// laps as the end of a race sends them: GameTimeIn with the time, GameTimeout for -1
	protected static void Laps(string user, string session, params float[] times)
	{
		LogIn(user);
		PlayerPrefs.SetString("session", session);
		// A time above 0 goes to GameTimeIn, and anything else, 0 included, goes to GameTimeout.
		// Each object is activated, waking with the saved time, and then switched off at once.
		foreach (float t in times)
		{
			PlayerPrefs.SetFloat("lastTrackTimer", t);
			(t > 0 ? (Component)Add<GameTimeIn>("GAME_TIME") : Add<GameTimeout>("GAME_TIME")).gameObject.SetActive(false);
		}
	}

	// an avatar mask: transparent in a corner, opaque elsewhere
	protected static Texture2D Mask()
	{
		// Tex is 64 by 64, so the 64 pixels with both x and y under 8 are clear.
		Texture2D mask = Tex();
		for (int x = 0; x < 64; x++)
			for (int y = 0; y < 64; y++)
				mask.SetPixel(x, y, x < 8 && y < 8 ? Color.clear : Color.black);
		return mask;
	}

	// the picture from the server (white) with the mask's transparent pixels
	protected static void AssertMasked(Texture avatar)
	{
		// (0, 0) lies in the clear corner, and (32, 32) in the opaque part.
		Assert.Equal(Color.clear, ((Texture2D)avatar).GetPixel(0, 0));
		Assert.Equal(Color.white, ((Texture2D)avatar).GetPixel(32, 32));
	}

	// the texts drawn in the last frame at this x, in drawing order
	protected static string[] Texts(float x) { return Driver.drawn.Where(d => d.rect.x == x && d.text != null).Select(d => d.text).ToArray(); }
}

public class MatchTests : MatchGame
{
	/// <summary>
	/// Light tells these textures apart by reference.
	/// </summary>
	readonly Texture2D green = Tex(), red = Tex(), yellow = Tex();
	/// <summary>
	/// Keys for the next lap's track, direction and sky, compared with the match's track, dir and
	/// sky arrays.
	/// </summary>
	static readonly string[] nextLap = { "lastTrack", "lastTrackVerse", "lastTrackSky" };

	[Fact]
	public void ListOfMyChallenges()
	{
		// mario challenges luigi and yoshi at random and peach directly, playing a lap of 40
		// against peach. mario beats toad's two 50s with 40.5 and loses both laps to wario's 30s.
		Players("mario", "luigi", "peach", "toad", "wario", "yoshi");
		server.players["luigi"].fbid = "123";
		server.players["peach"].twimg = "http://pbs.twimg.example/peach.png";
		Challenge("mario", "luigi", true);
		Challenge("mario", "yoshi", true);
		Laps("mario", Challenge("mario", "peach"), 40);
		string s = Challenge("toad", "mario");
		Laps("toad", s, 50, 50);
		Laps("mario", s, 40.5f, 40.5f);
		s = Challenge("wario", "mario");
		Laps("wario", s, 30, 30);
		Laps("mario", s, 40, 40);
		Messages();
		Texture2D[] lights = { Tex(), Tex(), Tex(), Tex() };
		Driver.Scene("MenuPlaySceneiPad", () =>
		{
			PlayNumeroInviti random = Add<PlayNumeroInviti>("RANDOM", n => n.pos = new Rect(600, 0, 200, 20));
			PlayNumeroInviti made = Add<PlayNumeroInviti>("MADE", n => n.pos = new Rect(600, 30, 200, 20));
			Add<AvatarsManager>("AVATARS_MANAGER");
			Add<ElencoSfide>("CHALLENGES", e =>
			{
				e.avatarMask = Mask();
				e.pallinoTextures = lights;
				e.numberInvitiRandom = random;
				e.numberInvitiMade = made;
				e.scrollRectPosition = new Rect(0, 0, 1024, 768);
				e.rowsDeltaY = 40;
				e.iconPos = new Rect(300, 0, 64, 64);
				e.lightsRect = new Rect(100, 0, 10, 10);
				e.lightDeltaBetween = 20;
				e.gotoDetailsSection = "MenuFinePartitaScene";
			});
		});
		Driver.Load("MenuPlaySceneiPad");
		Driver.Frames(3);
		Assert.Equal(new[] { "2 IN ATTESA", "1 IN ATTESA" }, Texts(600));
		// Three frames after the load, the counters and avatars are ready, and the downloaded
		// picture is cached in persistentDataPath.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "avatar_luigi.png")));

		// again: the pictures come from the cache
		Driver.Load("MenuPlaySceneiPad");
		Driver.Frames(3);
		// Across both loads each picture was fetched once: luigi's through its fbid and peach's
		// through its twimg path.
		Assert.Single(server.requests, r => r.StartsWith("/123/picture"));
		Assert.Single(server.requests, r => r == "/peach.png");
		// each row: three lights (not played, waiting, won, lost; the third the match result), then the avatar
		Texture[] Row(string name)
		{
			float y = Driver.drawn.Find(d => d.text == name).rect.y;
			return Driver.drawn.Where(d => d.texture != null && d.rect.y == y).OrderBy(d => d.rect.x).Select(d => d.texture).ToArray();
		}
		// Against luigi nothing has been played (000), and peach has not answered mario's lap
		// (100). mario won both laps and the match against toad (222), and lost all of them
		// against wario (333).
		string[] names = { "luigi", "peach", "toad", "wario" }, shown = { "000", "100", "222", "333" };
		for (int i = 0; i < names.Length; i++)
			Assert.Equal(shown[i].Select(c => lights[c - '0']), Row(names[i]).Take(3));
		AssertMasked(Row("luigi")[3]);
		AssertMasked(Row("peach")[3]);
		// toad has neither an fbid nor a twimg, so its row shows the built-in a0.
		Assert.Same(Resources.Load("a0"), Row("toad")[3]);

		Pick("toad");
		Assert.StartsWith("1;toad;", PlayerPrefs.GetString("challenge"));
		// Matches are kept in creation order, so index 3 is toad's, after those with luigi, yoshi
		// and peach.
		Assert.Equal(server.matches[3].session, PlayerPrefs.GetString("session"));
		Assert.Equal("1", PlayerPrefs.GetString("showchallenge"));
		Assert.Equal("MenuFinePartitaSceneiPad", Application.loadedLevelName);

		server.Stop();
		Driver.Load("MenuPlaySceneiPad");
		// With the server stopped, the list shows the connection error.
		Assert.Equal("Impossibile stabilire una connessione con il server", Message());
		Assert.Empty(Driver.errors);
	}

	// the play menu's friend chooser: three filter buttons (all, Facebook, Twitter) over a hidden list of friends
	static PlayNewChallengeChooserButton[] Friends()
	{
		GameObject box = new GameObject("FRIENDS");
		box.SetActive(false);
		PlayListFriends list = Add<PlayListFriends>("LIST", l =>
		{
			l.transform.parent = box.transform;
			l.scrollRectPosition = new Rect(0, 100, 400, 600);
			l.rowsDeltaY = 40;
			l.ClosePos = new Rect(900, 700, 50, 50);
		});
		Add<ChallengeManager>("CHALLENGE_MANAGER");
		PlayNewChallengeChooserButton[] b = new PlayNewChallengeChooserButton[3];
		// Filter i is 0 for all, 1 for Facebook and 2 for Twitter. Each button then gets the other
		// two to switch off, which needs all three buttons built first.
		for (int i = 0; i < 3; i++)
			b[i] = Add<PlayNewChallengeChooserButton>("CHOOSER", c =>
			{
				c.position = new Rect(500 + 100 * i, 0, 90, 50);
				c.friendsManager = list;
				c.filter = (PlayListFriends.FriendsFilterMode)i;
			});
		foreach (PlayNewChallengeChooserButton c in b)
			c.toggleToDeactivate = b.Where(o => o != c).ToArray();
		Driver.Frame();
		return b;
	}

	static void Pick(string name) { Driver.Click(Driver.drawn.Find(d => d.text == name).rect); }

	[Fact]
	public void ChallengeAFriend()
	{
		Players("mario", "luigi", "peach", "toad");
		server.players["luigi"].fbid = "123";
		server.players["peach"].twimg = "http://pbs.twimg.example/peach.png";
		LogIn("mario");
		Messages();
		PlayNewChallengeChooserButton[] b = Friends();
		AudioSource click = b[1].gameObject.AddComponent<AudioSource>();
		// Only luigi has an fbid and only peach has a twimg. The all filter lists the four players
		// in name order, mario included.
		string[][] listed = { new[] { "luigi", "mario", "peach", "toad" }, new[] { "luigi" }, new[] { "peach" } };
		foreach (int i in new[] { 1, 2, 0 })
		{
			Driver.Click(b[i].position);
			Driver.Frame();
			Assert.Equal(listed[i], Texts(0));
			click.Stop();	// the sound of a click plays once
			Driver.Frame();
			Assert.False(click.isPlaying);
		}
		Pick("luigi");
		Assert.Equal("Hai sfidato:luigi.", Message());
		Assert.Equal("MenuPlaySceneiPad", Application.loadedLevelName);
		Assert.Equal(("mario", "luigi", false), (server.matches[0].u1, server.matches[0].u2, server.matches[0].random));

		// the server's refusals (the stand-in never answers ERROR -500)
		Driver.Click(Friends()[0].position);
		Driver.Frame();
		server.players.Remove("toad");
		// Every refusal comes back as a message, and none makes a match: a repeat challenge to
		// luigi, a removed player, a wrong password and empty credentials.
		foreach ((string user, string password, string friend, string error) in new[] {
			("mario", "password1", "luigi", "Non è possibile sfidare nuovamente il giocatore, attendere alcuni minuti."),
			("mario", "password1", "toad", "L'utente non è più disponibile per giocare a Rally Sfida Pro."),
			("mario", "wrongpass", "peach", "Nome utente e/o password errati, effettuare nuovamente il login."),
			("", "", "peach", "Nome utente e/o password mancanti, effettuare nuovamente il login.") })
		{
			LogIn(user, password);
			Pick(friend);
			Assert.Equal(error, Message());
		}
		Assert.Single(server.matches);
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void SearchAnOpponent()
	{
		Players("mario", "luigi", "lucia", "peach");
		LogIn("mario");
		Messages();
		GameObject box = new GameObject("SEARCH");
		box.SetActive(false);
		Add<PlaySearchUser>("SEARCH_USER", s =>
		{
			s.transform.parent = box.transform;
			s.userPos = new Rect(600, 100, 300, 40);
			s.scrollRectPosition = new Rect(0, 100, 400, 600);
			s.rowsDeltaY = 40;
			s.ClosePos = new Rect(900, 700, 50, 50);
		});
		Add<ChallengeManager>("CHALLENGE_MANAGER");
		PlayNewChallengeFindButton find = Add<PlayNewChallengeFindButton>("FIND", f => { f.position = new Rect(500, 0, 100, 50); f.box = box; });
		Driver.Frame();
		Driver.Click(find.position);
		// The click lies in userPos and focuses the search field.
		Driver.Click(650, 120);
		Driver.Type("xlu"); // the first key clears the placeholder "RICERCA AVVERSARIO"
		Driver.Frame();
		// lu matches luigi and lucia but not mario or peach; erasing it leaves an empty search,
		// which lists nobody.
		Assert.Equal(new[] { "luigi", "lucia" }, Texts(0));
		Driver.Type("\b\b");
		Driver.Frame();
		Assert.Empty(Texts(0));
		Driver.Type("lui");
		Driver.Frame();
		Assert.Equal(new[] { "luigi" }, Texts(0));
		Pick("luigi");
		Assert.Equal("Hai sfidato:luigi.", Message());
		Assert.Equal(("mario", "luigi"), (server.matches[0].u1, server.matches[0].u2));
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void RandomOpponent()
	{
		Players("mario", "luigi");
		LogIn("mario");
		Messages();
		Add<ChallengeManager>("CHALLENGE_MANAGER");
		Texture2D found = Tex();
		GameObject box = new GameObject("RANDOM_USER");
		box.SetActive(false);
		// The box is inactive, so the fields set after AddComponent are in place before
		// PlayRandomUserFind wakes.
		box.AddComponent<TextureCroppable>().texture = Tex();
		PlayRandomUserFind user = box.AddComponent<PlayRandomUserFind>();
		user.findTexture = found;
		user.userPos = new Rect(0, 500, 200, 40);
		user.PlayPos = new Rect(0, 600, 100, 50);
		user.ClosePos = new Rect(200, 600, 100, 50);
		PlayNewChallengeRandomButton random = Add<PlayNewChallengeRandomButton>("RANDOM", r => { r.position = new Rect(500, 0, 100, 50); r.box = box; });
		Driver.Frame();
		// luigi, the only other player, is offered both times. Closing makes no match, and playing
		// makes the single random one.
		foreach (Rect answer in new[] { user.ClosePos, user.PlayPos })
		{
			Driver.Click(random.position);
			Driver.Frame();
			Assert.True(Driver.Shows("luigi"));
			Assert.Contains(Driver.drawn, d => d.texture == found);
			Driver.Click(answer);
			Assert.False(box.activeSelf);
		}
		Assert.Equal("Hai sfidato:luigi.", Message());
		Assert.Equal(("mario", "luigi", true), (server.matches.Single().u1, server.matches[0].u2, server.matches[0].random));
		Assert.Empty(Driver.errors);
	}

	// the row chosen in the list of challenges, saved as ElencoSfide saves it
	static void Choose(string session)
	{
		// Send carries the password in the form, and Dispose fails the test if any request address
		// holds &p=.
		PlayerPrefs.SetString("challenge", Send("challengelist&u=" + PlayerPrefs.GetString("username") + "&s=" + session));
		PlayerPrefs.SetString("session", session);
		PlayerPrefs.SetString("showchallenge", "1");
	}

	// the match details scene: its labels, lights, avatars, panels and buttons, then FinePartita
	FinePartita Details()
	{
		// One counter numbers every light, label and avatar in creation order. Labels get y 20n,
		// avatars get y 70n, and lights get an x shift of 20n.
		int n = 0;
		GeneralLabel Label() { int i = n++; return Add<GeneralLabel>("LABEL", l => l.position = new Rect(0, 20 * i, 200, 20)); }
		TextureCroppable Light() { int i = n++; return Add<TextureCroppable>("LIGHT", t => { t.position = new Rect(0, 0, 10, 10); t.shift = new Vector2(20 * i, 0); }); }
		AvatarIcon Avatar() { int i = n++; return Add<AvatarIcon>("AVATAR", a => { a.texture = Tex(); a.position = new Rect(300, 70 * i, 64, 64); }); }
		// Panels start inactive; the test reads which of them FinePartita turned on.
		GameObject Panel() { GameObject go = new GameObject("PANEL"); go.SetActive(false); return go; }
		Add<AvatarsManager>("AVATARS_MANAGER");
		return Add<FinePartita>("FINE_PARTITA", f =>
		{
			f.pallinoTextureGreen = green;
			f.pallinoTextureRed = red;
			f.pallinoTextureYellow = yellow;
			f.palliniP1 = new[] { Light(), Light(), Light() };
			f.palliniP2 = new[] { Light(), Light(), Light() };
			f.recordsP1 = new[] { Label(), Label(), Label() };
			f.recordsP2 = new[] { Label(), Label(), Label() };
			f.usernameP1 = Label();
			f.usernameP2 = Label();
			f.pointsP1 = Label();
			f.pointsP2 = Label();
			f.avatarP1 = Avatar();
			f.avatarP2 = Avatar();
			f.winMessage = Panel();
			f.lostMessage = Panel();
			f.middleGameContainer = Panel();
			f.finishedGameContainer = Panel();
			f.waitingTexture = Light();
			f.playButton = Add<PlayMatchButton>("PLAY", b => { b.position = new Rect(0, 700, 100, 50); b.gotoSection = "GameScene"; });
			f.rivincitaButton = Add<GotoSectionButton>("RIVINCITA", b => { b.position = new Rect(200, 700, 100, 50); b.gotoSection = "MenuPlayScene"; b.sendRivincitaButton = true; });
			f.abbandonaButton = Add<AbbandonaButton>("ABBANDONA", b => { b.position = new Rect(400, 700, 100, 50); b.gotoSection = "MenuPlayScene"; b.isSendForfeitButton = true; });
		});
	}

	static Driver.Drawn At(Rect r) { return Driver.drawn.Find(d => d.rect.Equals(r)); }

	char Light(TextureCroppable t)
	{
		Texture x = At(t.position)?.texture;
		// Gives '-' when nothing is drawn at the light's rectangle, or when the drawn texture is
		// none of the three.
		return x == green ? 'G' : x == red ? 'R' : x == yellow ? 'Y' : '-';
	}

	// a match of u1 and u2 with their laps, seen by mario; next: the lap to play next (-1 none)
	[Theory]
	[InlineData("mario", "luigi", "40.25 50", "45 -1", "00:40:250 00:50:000 00:00:000 00:45:000 TIMEOUT 00:00:000", "GG-RR-", "10 0", "100101", 2)]
	[InlineData("peach", "mario", "30 50 30", "40 40 40", "00:30:000 00:50:000 00:30:000 00:40:000 00:40:000 00:40:000", "GRGRGR", "10 0", "010101", -1)]
	[InlineData("mario", "toad", "45 50", "45", "00:45:000 00:50:000 00:00:000 00:45:000 00:00:000 00:00:000", "GY-GY-", "0 0", "001010", 1)]
	[InlineData("mario", "toad", "45", "", "00:45:000 00:00:000 00:00:000 00:00:000 00:00:000 00:00:000", "Y--Y--", "0 0", "001010", 0)]
	public void MatchDetails(string u1, string u2, string laps1, string laps2, string records, string lights, string points, string shown, int next)
	{
		Players(u1, u2);
		string s = Challenge(u1, u2);
		// The thread culture is Italian, which uses a decimal comma, so times are parsed with the
		// invariant culture.
		Laps(u1, s, laps1.Split(' ').Select(t => float.Parse(t, CultureInfo.InvariantCulture)).ToArray());
		// Dropping empty entries lets an empty lap list give no laps instead of a parse error.
		Laps(u2, s, laps2.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(t => float.Parse(t, CultureInfo.InvariantCulture)).ToArray());
		LogIn("mario");
		Choose(s);
		string friend = u1 == "mario" ? u2 : u1;
		// The opponent's avatar is cached beforehand at 32 by 32, and its width identifies it
		// below.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "avatar_" + friend + ".png"), Tex(32, 32).EncodeToPNG());
		FinePartita f = Details();
		Driver.Frame();
		Assert.Equal(new[] { u1, u2 }, new[] { f.usernameP1, f.usernameP2 }.Select(l => At(l.position).text));
		// A time of 40.25 shows as 00:40:250, a -1 lap as TIMEOUT, and an unplayed lap as
		// 00:00:000. The lower time is green and the other red; a 45 to 45 tie makes both green,
		// and a lap that only one side has played is yellow on both sides.
		Assert.Equal(records.Split(' '), f.recordsP1.Concat(f.recordsP2).Select(l => At(l.position).text));
		Assert.Equal(lights, string.Concat(f.palliniP1.Concat(f.palliniP2).Select(Light)));
		Assert.Equal(points.Split(' '), new[] { f.pointsP1, f.pointsP2 }.Select(l => At(l.position).text));
		// win, lost, middle, finished, waiting sign, play button
		GameObject[] panels = { f.winMessage, f.lostMessage, f.middleGameContainer, f.finishedGameContainer, f.waitingTexture.gameObject, f.playButton.gameObject };
		// There is one character per activeSelf. In the first row, 100101 means the win panel, the
		// finished container and the play button are on.
		Assert.Equal(shown, string.Concat(panels.Select(o => o.activeSelf ? '1' : '0')));
		Match m = server.matches[0];
		// With no next lap, all three keys read -1.
		Assert.Equal(next < 0 ? new[] { -1, -1, -1 } : new[] { m.track[next], m.dir[next], m.sky[next] }, nextLap.Select(k => PlayerPrefs.GetInt(k)));
		// my avatar built in, the opponent's from the cache
		AvatarIcon[] avatars = u1 == "mario" ? new[] { f.avatarP1, f.avatarP2 } : new[] { f.avatarP2, f.avatarP1 };
		Assert.Same(Resources.Load("a0"), At(avatars[0].position).texture);
		Assert.Equal(32, At(avatars[1].position).texture.width);
		Assert.Empty(Driver.errors);
	}

	// mario's match with luigi, mario's laps and luigi's, chosen in the list
	string Chosen(float[] mine, params float[] his)
	{
		Players("mario", "luigi");
		string s = Challenge("mario", "luigi");
		Laps("mario", s, mine);
		Laps("luigi", s, his);
		LogIn("mario");
		Choose(s);
		return s;
	}

	[Fact]
	public void PlayTheNextLap()
	{
		// A lap of 40 against 45 completes the first lap for both players, so the click sets up
		// lap index 1.
		string s = Chosen(new[] { 40f }, 45);
		FinePartita f = Details();
		Driver.Frame();
		GameObject menu = new GameObject("MENU_MANAGER");
		// A persistent object survives the load. The click must destroy it, and a destroyed Unity
		// object compares equal to null.
		Object.DontDestroyOnLoad(menu);
		foreach (string k in nextLap.Append("session"))
			PlayerPrefs.DeleteKey(k);
		Driver.Click(f.playButton.position);
		Match m = server.matches[0];
		Assert.Equal(s, PlayerPrefs.GetString("session"));
		Assert.Equal(new[] { m.track[1], m.dir[1], m.sky[1] }, nextLap.Select(k => PlayerPrefs.GetInt(k)));
		Assert.True(menu == null);
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void Rematch()
	{
		Chosen(new[] { 40f, 40f }, 50, 50);
		Messages();
		FinePartita f = null;
		// Details runs in the scene builder, so f holds the components of the latest load, and the
		// second click uses them again.
		Driver.Scene("MenuFinePartitaSceneiPad", () => f = Details());
		Driver.Load("MenuFinePartitaSceneiPad");
		Driver.Frame();
		Driver.Click(f.rivincitaButton.position);
		Assert.Equal("Hai sfidato:luigi.", Message());
		Assert.Equal("MenuPlaySceneiPad", Application.loadedLevelName);
		Assert.Equal(("mario", "luigi", 2), (server.matches[1].u1, server.matches[1].u2, server.matches.Count));

		// no opponent: the section loads, nothing sent
		PlayerPrefs.DeleteKey("challenge");
		Driver.Load("MenuFinePartitaSceneiPad");
		Driver.Frame();
		Driver.Click(f.rivincitaButton.position);
		Assert.Equal("MenuPlaySceneiPad", Application.loadedLevelName);
		Assert.Equal(2, server.matches.Count);
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void ForfeitAMatch()
	{
		// Only mario has played: one lap of 40.
		string s = Chosen(new[] { 40f });
		PopupYesNo popup = Add<PopupYesNo>("POPUP_MANAGER", p =>
		{
			p.okStyle.normal.background = p.noStyle.normal.background = Tex();
			p.okPos = new Rect(0, 0, 50, 0);
			p.noPos = new Rect(50, 0, 50, 0);
			p.messagePos = new Rect(0, 50, 100, 50);
		});
		FinePartita f = Details();
		Driver.Frame();
		string question = "Sei sicuro di voler abbandonare la partita?";
		foreach (float x in new[] { 75, 25 }) // No, then Yes
		{
			Driver.Click(f.abbandonaButton.position);
			Driver.Frame();
			Assert.True(Driver.Shows(question));
			Assert.True(PlayerPrefs.HasKey("challenge"));
			// okPos spans x 0 to 50 and noPos spans 50 to 100 from the box's left, so 25 hits Yes
			// and 75 hits No.
			Driver.Click(popup.boxRect.x + x, popup.boxRect.y + 25);
			Assert.False(Driver.Shows(question));
			// The forfeit request goes out only after Yes, with the session in its address and no
			// password.
			Assert.Equal(x == 25, server.requests.Contains("/lorlelix.php?o=forfeit&u=mario&s=" + s));
		}
		// A frame later, luigi is the winner and both challenge keys are gone.
		Driver.Frame();
		Assert.Equal("luigi", server.matches[0].winner);
		Assert.False(PlayerPrefs.HasKey("challenge") || PlayerPrefs.HasKey("showchallenge"));
		Assert.Equal("MenuPlaySceneiPad", Application.loadedLevelName);
		Assert.Empty(Driver.errors);
	}
}
