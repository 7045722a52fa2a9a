/*
 * Tests the statistics, chart and trophy screens against the test server. Each test seeds players,
 * challenges and lap times, then either registers a scene or adds a component with fixed draw
 * rects. It runs frames and reads back the texts drawn at one x coordinate, top to bottom. Several
 * tests then stop the server and reload to check the connection error and what is still shown.
 * Each test ends by asserting that the driver recorded no errors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StatisticsTests : MatchGame
{
	/// <summary>
	/// This is the translated "Could not connect to host" text, as the start test expects it.
	/// </summary>
	const string NoServer = "Impossibile stabilire una connessione con il server";

	// the slot of a lap in the six best times: track 0-2, normal direction then reversed
	static int Slot(Match m, int lap) { return m.track[lap] * 2 + 1 - m.dir[lap]; }

	[Fact]
	public void MyMatchStatistics()
	{
		Players("mario", "luigi", "peach");
		string s = Challenge("mario", "luigi");
		Laps("mario", s, 40, 40);
		Laps("luigi", s, 50, 50);
		s = Challenge("peach", "mario");
		Laps("peach", s, 30, 30);
		Laps("mario", s, 40, 40);
		Messages();
		// The builder runs on each Load, so the reload after the server stops rebuilds the same
		// screen. The rects put the total, won and lost counters in one column at x 700.
		Driver.Scene("MenuStatisticheSfideSceneiPad", () => Add<StatisticheSfide>("STATS", st =>
		{
			st.totalMatchesRect = new Rect(700, 0, 100, 20);
			st.matchesWonRect = new Rect(700, 30, 100, 20);
			st.matchesLostRect = new Rect(700, 60, 100, 20);
		}));
		Driver.Load("MenuStatisticheSfideSceneiPad");
		Assert.Null(Message());
		// Mario played both challenges: 80 against luigi's 100, and 80 against peach's 60.
		Assert.Equal(new[] { "2", "1", "1" }, Texts(700));

		server.Stop();
		Driver.Load("MenuStatisticheSfideSceneiPad");
		Assert.Equal(NoServer, Message());
		// With no server the counters fall back to zero, without any errors.
		Assert.Equal(new[] { "0", "0", "0" }, Texts(700));
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void MyBestTimes()
	{
		Players("mario", "luigi");
		float[] laps = { 40.5f, 50.25f, 61.125f };
		Laps("mario", Challenge("mario", "luigi"), laps);
		// Seconds are formatted as minutes:seconds:milliseconds, so 61.125 becomes 01:01:125. Zero
		// stands for an empty slot.
		Dictionary<float, string> shown = new Dictionary<float, string> { { 0, "00:00:000" }, { 40.5f, "00:40:500" }, { 50.25f, "00:50:250" }, { 61.125f, "01:01:125" } };
		float[] best = new float[6];
		// The loop runs from the last lap to the first, so if two laps share a slot, the first
		// lap's time is the one expected. Slots with no lap stay 0.
		for (int i = 2; i >= 0; i--)
			best[Slot(server.matches[0], i)] = laps[i];
		Messages();
		Driver.Scene("MenuStatisticheTempiSceneiPad", () => Add<StatisticheUserTimes>("TIMES", t => t.startingPosition = new Rect(700, 0, 100, 20)));
		Driver.Load("MenuStatisticheTempiSceneiPad");
		Driver.Frame();
		Assert.Equal(best.Select(t => shown[t]), Texts(700));
		// The six slots are also stored in PlayerPrefs, in the same order as on screen.
		Assert.Equal(best, new[] { "t0Time", "t0RTime", "t1Time", "t1RTime", "t2Time", "t2RTime" }.Select(k => PlayerPrefs.GetFloat(k)));

		server.Stop();
		Driver.Load("MenuStatisticheTempiSceneiPad");
		Assert.Equal(NoServer, Message());
		// Unlike the match counters, the best times stay on screen after the connection is lost,
		// matching the stored values checked above.
		Assert.Equal(best.Select(t => shown[t]), Texts(700));
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void GlobalChart()
	{
		Players("mario", "luigi");
		// Only mario has an fbid, so only his avatar is expected to be masked.
		server.players["mario"].fbid = "123";
		string s = Challenge("mario", "luigi");
		Laps("mario", s, 40.5f);
		Laps("luigi", s, 45.75f);
		// k is the slot of the single lap each player raced. Mario's 40.5 beats luigi's 45.75
		// there.
		int k = Slot(server.matches[0], 0);
		Add<AvatarsManager>("AVATARS_MANAGER");
		Add<StatisticheGlobalTimes>("CHART", c =>
		{
			c.avatarMask = Mask();
			c.startingPosition = new Rect(600, 0, 100, 20);
			c.recordDisplacementX = 800;
			c.userImagesStartPosition = new Rect(900, 0, 0, 0);
			c.userImagesDeltaY = 50;
		});
		Driver.Frames(3);
		// the tracks nobody finished ("0^0"): no holder, no time, the built-in avatar
		string[] names = Enumerable.Repeat("-", 6).ToArray(), times = Enumerable.Repeat("00:00:000", 6).ToArray();
		names[k] = "mario";
		times[k] = "00:40:500";
		Assert.Equal(names, Texts(600));
		Assert.Equal(times, Texts(800));
		// One avatar is drawn per slot in the column at x 900.
		Texture[] avatars = Driver.drawn.Where(d => d.rect.x == 900).Select(d => d.texture).ToArray();
		Assert.Equal(6, avatars.Length);
		AssertMasked(avatars[k]);
		Assert.All(avatars.Where((a, i) => i != k), a => Assert.Same(Resources.Load("a0"), a));
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void FriendsChart()
	{
		Players("mario", "luigi", "peach");
		// Luigi has the fbid, so row 0 carries the masked avatar.
		server.players["luigi"].fbid = "123";
		string s = Challenge("luigi", "mario");
		Laps("luigi", s, 40, 40);
		Laps("mario", s, 50, 50);
		LogIn("mario");
		// rows 50 apart, two in view
		ChartFriendsList chart = Add<ChartFriendsList>("CHART", c =>
		{
			c.avatarMask = Mask();
			c.scrollRectPosition = new Rect(0, 0, 400, 100);
			c.rowStartPosition = new Rect(0, -20, 0, 0);
			c.rowStartPositionDeltaY = 50;
			c.avatarDeltaX = 50;
			c.usernameDeltaX = 100;
			c.pointsDeltaX = 200;
		});
		Driver.Frames(3);
		// Rows are 50 apart in a view 100 tall, so peach's third row is out of view.
		Assert.Equal(new[] { "1°", "2°" }, Texts(0));
		Assert.Equal(new[] { "luigi", "mario" }, Texts(100));
		// The winner scores 10 points and the loser 0.
		Assert.Equal(new[] { "10 pt", "0 pt" }, Texts(200));
		Texture[] avatars = Driver.drawn.Where(d => d.rect.x == 50 && d.texture != null).Select(d => d.texture).ToArray();
		AssertMasked(avatars[0]);
		Assert.Same(Resources.Load("a0"), avatars[1]);

		// The name is matched whatever its case: "PEACH" finds peach, and scrolling leaves only
		// her row in view.
		chart.ScrollToUser("PEACH");
		Driver.Frame();
		Assert.Equal(new[] { "peach" }, Texts(100));
		// An unknown name scrolls past every row, so no username is drawn.
		chart.ScrollToUser("nobody");
		Driver.Frame();
		Assert.Empty(Texts(100));
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void TrophyRoom()
	{
		Texture2D cup = Tex();
		Driver.Scene("MenuTrophyRoomSceneiPad", () => Add<TrophyList>("TROPHIES", t =>
		{
			// Each entry is name:points.
			t.trophies = new[] { "Fan:5", "Pilota:10", "Campione:20" };
			t.cup = cup;
			t.row = Tex();
			t.scrollRectPosition = new Rect(0, 0, 600, 400);
		}));
		// The int in t0 is shown as the share count at x 400. A string in a trophy key marks that
		// trophy as earned.
		PlayerPrefs.SetInt("t0", 3);
		PlayerPrefs.SetString("t1", "ok");
		Driver.Load("MenuTrophyRoomSceneiPad");
		Driver.Frame();
		Assert.Equal(new[] { "Fan", "Pilota", "Campione" }, Texts(75));
		Assert.Equal(new[] { "5 pt", "10 pt", "20 pt" }, Texts(530));
		Assert.Equal(new[] { "Condiviso 3 volte" }, Texts(400));
		// Two cups are drawn, 40 apart.
		Assert.Equal(new[] { 10f, 50f }, Driver.drawn.Where(d => d.texture == cup).Select(d => d.rect.y));

		// nothing earned
		PlayerPrefs.DeleteAll();
		Driver.Load("MenuTrophyRoomSceneiPad");
		Driver.Frame();
		Assert.Empty(Texts(400));
		Assert.DoesNotContain(Driver.drawn, d => d.texture == cup);
		Assert.Empty(Driver.errors);
	}

	[Fact]
	public void TrophiesEarnedByRacing()
	{
		Players("mario");
		LogIn("mario");
		Messages();
		// Each entry is name:counter:threshold. On the server the three trophies map to t1 to t3,
		// while t0 holds the share count.
		TrophyManagement trophies = Add<TrophyManagement>("TROPHY_MANAGER", t => t.trophies = new[] { "Pilota:played:1", "Campione:finished:2", "Maratoneta:meters:1000" });
		string Remote() { return string.Join(" ", new[] { "t0", "t1", "t2", "t3" }.Select(k => server.players["mario"].trophies[k])); }

		// race start
		trophies.CheckTrophyStatus();
		Assert.Equal("Complimenti hai sbloccato il trofeo: Pilota", Message());
		Assert.Equal("0 ok no no", Remote());
		// Dismissing the message lets the next check expect none.
		Driver.Click(Screen.width / 2, Screen.height / 2);

		// a finish: Campione and Maratoneta not yet, Pilota already taken
		PlayerPrefs.SetString("finishedTrack", "1");
		PlayerPrefs.SetInt("meters", 600);
		trophies.CheckTrophyStatus();
		// 600 meters is under 1000 and one finish is under 2, and Pilota is already earned, so
		// nothing new appears.
		Assert.Null(Message());
		Assert.Equal("0 ok no no", Remote());

		PlayerPrefs.SetInt("meters", 1200);
		trophies.CheckTrophyStatus();
		Assert.Equal("Complimenti hai sbloccato il trofeo: Maratoneta", Message());
		// The start counted once as played. Each call made with finishedTrack set counted a
		// finish, so the second finish reaches Campione's 2.
		Assert.Equal(new[] { 1, 2 }, new[] { "played", "finished" }.Select(k => PlayerPrefs.GetInt(k)));
		Assert.Equal("0 ok ok ok", Remote());

		// a share counted elsewhere, then sent
		PlayerPrefs.SetInt("t0", 2);
		// This pushes the local t0 share count to the server.
		trophies.UpdateRemoteTrophyStatus();
		Assert.Equal("2 ok ok ok", Remote());
		Assert.Empty(Driver.errors);
	}
}
