/*
 * Tests of the menu and navigation scripts. Each test builds only the objects it needs with Add,
 * drives frames, clicks and mouse-ups through Driver, and then checks one of these: the loaded
 * level name, PlayerPrefs, the fake server's requests, or what Driver recorded. Press and MouseUp
 * turn one input into the name of the level that follows it, so a test can chain several
 * navigations. Caller is the object that ConnectionManager and PopupYesNo report back to, and its
 * got field records which callback ran. Later steps in a test rely on state left by earlier ones,
 * such as the current level and saved keys.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class NavigationTests : GameTest
{
	/// <summary>
	/// The message Message() is expected to show whenever the server can't be reached.
	/// </summary>
	const string NoServer = "Impossibile stabilire una connessione con il server";
	/// <summary>
	/// One shared button rectangle, so the same Press(() =&gt; At) serves each button a test places
	/// there in turn.
	/// </summary>
	static readonly Rect At = new Rect(20, 600, 100, 40);

	// a scene object that receives the calls of ConnectionManager and PopupYesNo
	public class Caller : MonoBehaviour
	{
		/// <summary>
		/// Holds the answer from the last callback that ran, so a test must clear it or make
		/// answers alternate for a missing call to show up.
		/// </summary>
		public string got;
		/// <summary>
		/// These private methods are never called in this file, so they are reached only by name
		/// from ConnectionManager and PopupYesNo.
		/// </summary>
		void ContestOK() { got = "OK"; }
		void ContestNO() { got = "NO"; }
		void ConfirmAction() { got = "Yes"; }
		void CancelAction() { got = "No"; }
	}

	/// <summary>
	/// The MenuManager gets an AudioSource with a clip because MenuMusicAcrossScenes reads its
	/// volume and playing state.
	/// </summary>
	static MenuManager Menu() { return Add<MenuManager>("MENU_MANAGER", m => m.gameObject.AddComponent<AudioSource>().clip = new AudioClip()); }

	// the section the click at that place leads to
	static string Press(Func<Rect> at)
	{
		// The frame first lets newly added objects start, and at is a Func so the rectangle is
		// read after that frame, as picture.position is in GoToASection.
		Driver.Frame();
		Driver.Click(at());
		return Application.loadedLevelName;
	}

	static string MouseUp(Component c)
	{
		// Unlike Press, the frame comes after the input, so whatever the mouse-up handler started
		// gets a frame before the level name is read.
		Driver.MouseUp(c.gameObject);
		Driver.Frame();
		return Application.loadedLevelName;
	}

	[Fact]
	public void ServerSettingAndAdReport()
	{
		// The platform is set before the component is added, because the Android report call is
		// what the last assertion looks for.
		Application.platform = RuntimePlatform.Android;
		Add<ServerInitializations>("SERVER_INIT");
		Assert.Equal("https://www.gameserver.example", PlayerPrefs.GetString("server"));
		Assert.EndsWith("reportAppDownloadGoal", Driver.androidCalls.Last());
	}

	[Fact]
	public void ResetOfAllUserData()
	{
		// Logging in and setting an avatar makes username, password and avatar exist, so the reset
		// has something to delete while the server address must remain.
		LogIn("mario");
		PlayerPrefs.SetInt("avatar", 3);
		Add<ResetAllUserInformations>("RESET");
		Assert.False(PlayerPrefs.HasKey("username") || PlayerPrefs.HasKey("password") || PlayerPrefs.HasKey("avatar"));
		Assert.Equal("https://www.gameserver.example", PlayerPrefs.GetString("server"));
	}

	[Fact]
	public void MenuMusicAcrossScenes()
	{
		// The first manager is made outside any menu scene and starts at full volume, then it is
		// destroyed and a frame run before the music setting changes.
		MenuManager first = Menu();
		Assert.Equal(1f, first.audio.volume);
		UnityEngine.Object.Destroy(first.gameObject); // as a game scene does
		Driver.Frame();

		PlayerPrefs.SetFloat("music", 0.4f);
		MenuManager copy = null;
		// copy is the manager that MenuHomeiPad builds when it loads, while menu is made directly
		// and already exists at that point.
		Driver.Scene("MenuHomeiPad", () => copy = Menu());
		MenuManager menu = Menu();
		Assert.Equal(0.4f, menu.audio.volume);
		Assert.True(menu.audio.isPlaying);
		Driver.Load("MenuHomeiPad");
		Driver.Frame();
		// Destroyed Unity objects compare equal to null, so this checks that the scene's own
		// manager was removed and the earlier one kept.
		Assert.True(menu && copy == null);
		Assert.Same(menu.gameObject, GameObject.Find("MENU_MANAGER"));
	}

	[Fact]
	public void ServerReachabilityAtStart()
	{
		Messages();
		ConnectionManager connection = Add<ConnectionManager>("CONNECTION_MANAGER");
		// Adding the manager alone pings the server, and with the server up no failure message
		// appears.
		Assert.NotEqual(NoServer, Message());
		Assert.Contains("/lorlelix.php?o=ping", server.requests);

		server.Stop();
		connection.CheckConnection();
		Assert.Equal(NoServer, Message());
	}

	[Fact]
	public void ContestStarted()
	{
		Messages();
		ConnectionManager connection = Add<ConnectionManager>("CONNECTION_MANAGER");
		Caller caller = Add<Caller>("CALLER");
		// Clears got, asks on behalf of caller and waits two frames for the reply, so each result
		// stands alone and null would mean no callback came.
		Func<string> ask = () => { caller.got = null; connection.CheckContestHasStarted(caller); Driver.Frames(2); return caller.got; };
		Assert.Equal("NO", ask());
		server.contestStarted = true;
		Assert.Equal("OK", ask());
		// A stopped server still answers the caller with NO, and it also raises the connection
		// message.
		server.Stop();
		Assert.Equal("NO", ask());
		Assert.Equal(NoServer, Message());
	}

	[Fact]
	public void YesNoPopup()
	{
		Caller caller = Add<Caller>("CALLER");
		PopupYesNo popup = Add<PopupYesNo>("POPUP", p =>
		{
			// okPos and noPos are offsets inside the popup box, which is why the click below adds
			// boxRect's origin to them.
			p.okStyle.normal.background = p.noStyle.normal.background = Tex(100, 50);
			p.okPos = new Rect(10, 100, 100, 0);
			p.noPos = new Rect(150, 100, 100, 0);
			p.messagePos = new Rect(10, 10, 280, 80);
			p.boxwidth = 300;
			p.boxheight = 200;
			p.caller = caller.gameObject;
		});
		// No is answered before Yes, so got changes every round and a leftover value can't pass.
		foreach (string answer in new[] { "No", "Yes" })
		{
			popup.ShowMessage("Vuoi abbandonare la sfida?");
			Driver.Frame();
			Assert.True(Driver.Shows("Vuoi abbandonare la sfida?"));
			Rect button = answer == "Yes" ? popup.okPos : popup.noPos;
			// Clicks 5 pixels inside the chosen button; for No, with noPos.x 150, that is
			// boxRect.x + 155.
			Driver.Click(popup.boxRect.x + button.x + 5, popup.boxRect.y + button.y + 5);
			// The callback must come on the click itself, but the popup disappears only after the
			// following frame.
			Assert.Equal(answer, caller.got);
			Driver.Frame();
			Assert.False(Driver.Shows("Vuoi abbandonare la sfida?"));
		}
	}

	[Fact]
	public void HomeMenu()
	{
		Register("mario");
		LogIn("mario");
		// The server's icon 3 for mario must end up as the saved avatar once the home menu has
		// run.
		server.players["mario"].icon = 3;
		Rect[] buttons = { new Rect(20, 100, 100, 40), new Rect(20, 200, 100, 40), new Rect(20, 300, 100, 40), new Rect(20, 400, 100, 40) };
		Driver.Scene("MenuHomeiPad", () => Add<HomeButtons>("HOME", h =>
		{
			h.gameObject.AddComponent<AudioSource>();
			h.btPlay = buttons[0]; h.btSt = buttons[1]; h.btTr = buttons[2]; h.btCl = buttons[3];
		}));
		string[] sections = { "MenuPlayScene", "MenuStatisticheTempiScene", "MenuTrophyRoomScene", "MenuChartGlobalScene" };
		for (int i = 0; i < 4; i++)
		{
			// Reloading home before each press makes every button start from the same menu; the
			// loaded name is the section plus the iPad suffix.
			Driver.Load("MenuHomeiPad");
			Assert.Equal(sections[i] + "iPad", Press(() => buttons[i]));
		}
		Assert.Equal(3, PlayerPrefs.GetInt("avatar"));
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void GoToASection()
	{
		// Starting in the play menu gives the later buttons a previous section to record and
		// return to.
		Driver.Load("MenuPlaySceneiPad");
		// With the checked box, the button writes tutorial = done when it is pressed.
		CheckBoxToggle box = Add<CheckBoxToggle>("CHECK", c => c.status = true);
		Add<GotoSectionButton>("GOTO", b =>
		{
			b.position = At; b.gotoSection = "MenuSettings";
			b.checkBoxToCheckToWriteKey = box; b.keyToSetOnClick = "tutorial"; b.valueToSetOnClick = "done";
		});
		Assert.Equal("MenuSettingsiPad", Press(() => At));
		Assert.Equal("done", PlayerPrefs.GetString("tutorial"));
		Add<GotoSectionButton>("GOTO", b => { b.position = At; b.gotoSection = "MenuHome"; });
		Assert.Equal("MenuHomeiPad", Press(() => At));
		Assert.Equal("MenuPlaySceneiPad", PlayerPrefs.GetString("from")); // not from settings
		// GotoPreviousSectionButton follows the saved from key, so this press goes back to the
		// play menu.
		Add<GotoPreviousSectionButton>("PREVIOUS", b => b.position = At);
		Assert.Equal("MenuPlaySceneiPad", Press(() => At));
		Add<GoHomeButton>("HOME", b => b.position = At);
		Assert.Equal("MenuHomeiPad", Press(() => At));
		TextureCroppable picture = Add<TextureCroppable>("PICTURE", t => { t.texture = Tex(); t.position = new Rect(0, 0, 100, 50); t.gotoSection = "MenuTrophyRoomScene"; });
		Assert.Equal("MenuTrophyRoomSceneiPad", Press(() => picture.position));

		// These GUITexture variants act on mouse-up, and customPrevArea overrides the recorded
		// previous section.
		Assert.Equal("MenuHomeiPad", MouseUp(Add<GoHomeGUITexture>("HOME_TEXTURE")));
		Assert.Equal("MenuPlaySceneiPad", MouseUp(Add<GoPrevAreaGUITexture>("PREV_TEXTURE", g => g.gameObject.AddComponent<AudioSource>())));
		Assert.Equal("MenuChartGlobalSceneiPad", MouseUp(Add<GoPrevAreaGUITexture>("PREV_TEXTURE", g => { g.gameObject.AddComponent<AudioSource>(); g.customPrevArea = "MenuChartGlobalScene"; })));
		Assert.Equal("MenuStatisticheTempiSceneiPad", MouseUp(Add<GoToAreaGUITexture>("AREA_TEXTURE", g => g.section = "MenuStatisticheTempiScene")));

		// At 480 pixels wide the same section loads with the SP suffix instead of iPad.
		Screen.width = 480;
		Add<GotoSectionButton>("GOTO", b => { b.position = At; b.gotoSection = "MenuHome"; });
		Assert.Equal("MenuHomeSP", Press(() => At));
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void OpenAWebPage()
	{
		Add<GotoURLButton>("URL", b => { b.position = At; b.url = "http://www.racechallenge.example/regolamento"; });
		Press(() => At);
		// Exactly one page must be opened, the one the button was given.
		Assert.Equal(new[] { "http://www.racechallenge.example/regolamento" }, Driver.urlsOpened);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ShowAndHidePanels(bool hideParent)
	{
		GameObject parent = new GameObject("INFO");
		// The panel sits under an inactive parent, so it stays hidden until the button activates
		// that parent.
		parent.SetActive(false);
		ShowGameObjectOnTouch show = Add<ShowGameObjectOnTouch>("INFO_BUTTON", s => { s.position = At; s.showObject = parent; });
		HideOnTouchTexture panel = Add<HideOnTouchTexture>("INFO_PANEL", h => { h.transform.parent = parent.transform; h.caller = show.gameObject; h.hideParent = hideParent; });
		Press(() => At);
		Assert.True(panel.gameObject.activeInHierarchy);
		Assert.False(show.gameObject.activeSelf);
		// With hideParent a mouse-up on the panel closes the whole parent; otherwise a click at
		// (500, 100), outside At, hides only the panel.
		if (hideParent) Driver.MouseUp(panel.gameObject); else Driver.Click(500, 100);
		Assert.False((hideParent ? parent : panel.gameObject).activeSelf);
		Assert.True(show.gameObject.activeSelf);
	}
}
