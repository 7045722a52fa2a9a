// Stand-in for the game's server (lorlelix.php, contest.php): answers the wire format the game's scripts read,
// computed from what it is sent (the query, and the form body of a POST) and its in-memory state, plus blank PNG
// pictures for the avatars.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using StbImageWriteSharp;

public class Player
{
	public int id;
	public string username, password, nome, cognome, email;
	public bool commercial;
	public string fbid = "", twid = "", twimg = "", tel = "";
	public int icon, points, lostPasswordRequests;
	public Dictionary<string, string> trophies = new Dictionary<string, string>();
}

public class Match
{
	public string session, u1, u2, winner = "";
	public float[] t1 = new float[3], t2 = new float[3];
	public int[] track = new int[3], dir = new int[3], sky = new int[3];
	public bool random;
	public DateTime time;
	public int points;
}

public class GameServer
{
	// A timeout is stored as this lap time: the scripts show TIMEOUT and it loses against any real time.
	const float Timeout = 120f;

	public bool contestStarted;
	public List<string> requests = new List<string>();
	public Dictionary<string, Player> players = new Dictionary<string, Player>(StringComparer.OrdinalIgnoreCase);
	public List<Match> matches = new List<Match>();

	readonly object state = new object();
	readonly Random rng = new Random();
	HttpListener listener;
	Thread loop;
	int port, nextSession = 1;

	public GameServer(int port) { this.port = port; }

	public int Port => port;

	public void Start()
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		loop = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
		loop.Start();
	}

	public void Stop()
	{
		if (listener == null)
			return;
		listener.Close();
		loop.Join(2000);
		listener = null;
	}

	void Loop()
	{
		while (true)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		try
		{
			string raw = ctx.Request.RawUrl;
			lock (requests)
				requests.Add(raw);
			int qmark = raw.IndexOf('?');
			string path = qmark < 0 ? raw : raw.Substring(0, qmark);
			Dictionary<string, string> q = ParseQuery(qmark < 0 ? "" : raw.Substring(qmark + 1));
			using (StreamReader form = new StreamReader(ctx.Request.InputStream))
				foreach (KeyValuePair<string, string> field in ParseQuery(form.ReadToEnd()))
					q[field.Key] = field.Value;
			byte[] body;
			if (path.EndsWith(".php", StringComparison.OrdinalIgnoreCase))
			{
				string text;
				lock (state)
					text = path.EndsWith("/contest.php", StringComparison.OrdinalIgnoreCase) ? Contest(q) : Answer(q);
				body = Encoding.UTF8.GetBytes(text);
				ctx.Response.ContentType = "text/plain; charset=utf-8";
			}
			else
			{
				body = Picture(ToInt(Get(q, "width"), 64), ToInt(Get(q, "height"), 64));
				ctx.Response.ContentType = "image/png";
			}
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("GameServer: " + e.Message);
			try { ctx.Response.Abort(); } catch (Exception) { }
		}
	}

	static Dictionary<string, string> ParseQuery(string query)
	{
		Dictionary<string, string> q = new Dictionary<string, string>();
		foreach (string pair in query.Split('&'))
		{
			if (pair.Length == 0)
				continue;
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			q[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
		}
		return q;
	}

	static string Get(Dictionary<string, string> q, string key) => q.TryGetValue(key, out string v) ? v : "";

	static int ToInt(string s, int fallback) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) && v > 0 ? Math.Min(v, 2048) : fallback;

	static string FloatText(float f) => f.ToString(CultureInfo.InvariantCulture);

	static string IntText(int i) => i.ToString(CultureInfo.InvariantCulture);

	static byte[] Picture(int w, int h)
	{
		byte[] pixels = new byte[w * h * 4];
		Array.Fill(pixels, (byte)255);
		using (MemoryStream ms = new MemoryStream())
		{
			new ImageWriter().WritePng(pixels, w, h, ColorComponents.RedGreenBlueAlpha, ms);
			return ms.ToArray();
		}
	}

	// The player named by u when p is its password (nobody has an empty name or password).
	Player Auth(Dictionary<string, string> q) => players.TryGetValue(Get(q, "u"), out Player p) && p.password == Get(q, "p") ? p : null;

	Player Find(string username) => players.TryGetValue(username ?? "", out Player p) ? p : null;

	string Avatar(Player p) { return p.fbid + ";" + p.twimg + ";" + p.icon; }

	string Row(Player p) { return p.username + ";" + Avatar(p); }

	Match FindMatch(Player p, string session) => matches.FirstOrDefault(m => m.session == session && (m.u1 == p.username || m.u2 == p.username));

	string Contest(Dictionary<string, string> q)
	{
		if (Get(q, "o") != "profile")
			return "";
		Player p = Auth(q);
		if (p != null)
			p.tel = Get(q, "tel");
		return "1";
	}

	string Answer(Dictionary<string, string> q)
	{
		Player me;
		switch (Get(q, "o"))
		{
		case "ping":
			return "1";
		case "contest":
			return contestStarted ? "1" : "0";
		case "register":
			return Register(q);
		case "login":
			if (Get(q, "u").Length == 0 || Get(q, "p").Length == 0)
				return "-1";
			me = Auth(q);
			return me == null ? "-2" : IntText(me.id);
		case "lostpassword":
			me = Find(Get(q, "u"));
			if (me != null)
				me.lostPasswordRequests++;
			return "1";
		case "avatar":
			me = Find(Get(q, "get"));
			return me == null ? ";;0" : Avatar(me);
		case "userInfoSave":
			me = Auth(q);
			if (me != null)
			{
				me.fbid = Get(q, "fbid");
				me.twid = Get(q, "twid");
				me.twimg = Get(q, "twimg");
			}
			return "1";
		case "challenge":
			return Challenge(q);
		case "challengelist":
			return ChallengeList(q);
		case "tracktime":
			return TrackTime(q);
		case "forfeit":
			return Forfeit(q);
		case "friends":
			{
				List<Player> ranked = players.Values.OrderByDescending(p => p.points).ThenBy(p => p.username, StringComparer.Ordinal).ToList();
				return string.Join("#", ranked.Select((p, i) => p.username + ";" + (i + 1) + ";" + p.points + ";" + Avatar(p)));
			}
		case "search":
			{
				string text = Get(q, "username"), u = Get(q, "u");
				return string.Join("#", players.Values
					.Where(p => !p.username.Equals(u, StringComparison.OrdinalIgnoreCase) && p.username.Contains(text, StringComparison.OrdinalIgnoreCase))
					.Select(Row));
			}
		case "random":
			{
				string u = Get(q, "username");
				List<Player> others = players.Values.Where(p => !p.username.Equals(u, StringComparison.OrdinalIgnoreCase)).ToList();
				return others.Count == 0 ? "" : Row(others[rng.Next(others.Count)]);
			}
		case "stats":
			{
				me = Auth(q);
				if (me == null)
					return "";
				List<Match> decided = matches.Where(m => m.winner != "" && (m.u1 == me.username || m.u2 == me.username)).ToList();
				int won = decided.Count(m => m.winner == me.username);
				return decided.Count + ";" + won + ";" + (decided.Count - won);
			}
		case "usertimes":
			me = Auth(q);
			return me == null ? "" : string.Join(";", Enumerable.Range(0, 6).Select(k => FloatText(Best(k, me.username, out _))));
		case "chart":
			return string.Join("#", Enumerable.Range(0, 6).Select(k =>
			{
				float best = Best(k, null, out string who);
				return best == 0 ? "0^0" : FloatText(best) + "^" + who + ";" + Find(who).id;
			}));
		case "trophies":
			me = Auth(q);
			if (me != null)
				foreach (KeyValuePair<string, string> kv in q)
					if (kv.Key.Length > 1 && kv.Key[0] == 't' && kv.Key.Skip(1).All(char.IsDigit))
						me.trophies[kv.Key] = kv.Value;
			return "1";
		default:
			return "";
		}
	}

	string Register(Dictionary<string, string> q)
	{
		string u = Get(q, "u"), pw = Get(q, "p"), email = Get(q, "email").Trim();
		if (!email.Contains('@'))
			return "-1";
		if (Get(q, "nome").Trim().Length == 0)
			return "-2";
		if (u.Length == 0 || !u.All(c => c == '_' || char.IsLetterOrDigit(c)))
			return "-3";
		if (Get(q, "cognome").Trim().Length == 0)
			return "-4";
		if (pw.Length < 8)
			return "-5";
		if (players.ContainsKey(u))
			return "-6";
		if (players.Values.Any(p => p.email.Equals(email, StringComparison.OrdinalIgnoreCase)))
			return "-7";
		Player player = new Player { id = players.Count + 1, username = u, password = pw, email = email,
			nome = Get(q, "nome"), cognome = Get(q, "cognome"), commercial = Get(q, "commercial") == "1" };
		players[u] = player;
		return IntText(player.id);
	}

	string Challenge(Dictionary<string, string> q)
	{
		if (Get(q, "u").Length == 0 || Get(q, "p").Length == 0)
			return "ERROR -1";
		Player me = Auth(q);
		if (me == null)
			return "ERROR -2";
		Player friend = Find(Get(q, "f"));
		if (friend == null || friend == me)
			return "ERROR -3";
		// Open: no winner yet (and, so that a tied match does not block the pair forever, not all laps run).
		if (matches.Any(m => m.winner == "" && !AllRun(m)
			&& ((m.u1 == me.username && m.u2 == friend.username) || (m.u1 == friend.username && m.u2 == me.username))))
			return "ERROR -4";
		bool random = Get(q, "r") == "1";
		Match match = new Match { session = "s" + nextSession++, u1 = me.username, u2 = friend.username, random = random, time = DateTime.UtcNow, points = random ? 20 : 10 };
		for (int i = 0; i < 3; i++)
		{
			match.track[i] = rng.Next(3);
			match.dir[i] = rng.Next(2);
			match.sky[i] = rng.Next(2);
		}
		matches.Add(match);
		return "OK " + match.session;
	}

	string ChallengeList(Dictionary<string, string> q)
	{
		Player me = Auth(q);
		if (me == null)
			return "";
		string s = Get(q, "s");
		List<string> rows = new List<string>();
		for (int i = matches.Count - 1; i >= 0; i--)
		{
			Match m = matches[i];
			if ((m.u1 != me.username && m.u2 != me.username) || (s.Length > 0 && m.session != s))
				continue;
			bool meIsU1 = m.u1 == me.username;
			Player friend = Find(meIsU1 ? m.u2 : m.u1);
			IEnumerable<string> fields = new[] { meIsU1 ? "0" : "1", friend.username, IntText(friend.id), friend.fbid, friend.twimg, IntText(friend.icon) }
				.Concat(m.t1.Select(FloatText)).Concat(m.t2.Select(FloatText)).Concat(m.track.Select(IntText)).Concat(m.dir.Select(IntText)).Concat(m.sky.Select(IntText))
				.Concat(new[] { m.random ? "1" : "0", m.session, m.time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), IntText(m.points), m.winner });
			rows.Add(string.Join(";", fields));
		}
		return string.Join("#", rows);
	}

	string TrackTime(Dictionary<string, string> q)
	{
		Player me = Auth(q);
		Match m = me == null ? null : FindMatch(me, Get(q, "s"));
		if (m == null || !float.TryParse(Get(q, "t"), NumberStyles.Float, CultureInfo.InvariantCulture, out float t))
			return "";
		float[] laps = m.u1 == me.username ? m.t1 : m.t2;
		int lap = Array.IndexOf(laps, 0f);
		if (lap >= 0)
			laps[lap] = t <= 0 ? Timeout : t;
		if (m.winner == "")
			Decide(m);
		return "1";
	}

	string Forfeit(Dictionary<string, string> q)
	{
		Player me = Auth(q);
		Match m = me == null ? null : FindMatch(me, Get(q, "s"));
		if (m == null)
			return "";
		float[] laps = m.u1 == me.username ? m.t1 : m.t2;
		for (int i = 0; i < 3; i++)
			if (laps[i] == 0)
				laps[i] = Timeout;
		if (m.winner == "")
			SetWinner(m, m.u1 == me.username ? m.u2 : m.u1);
		return "1";
	}

	static bool AllRun(Match m) => m.t1.All(t => t != 0) && m.t2.All(t => t != 0);

	// For each lap run by both, the lower time wins it (equal: both); two wins alone decide the match.
	void Decide(Match m)
	{
		int w1 = 0, w2 = 0;
		for (int i = 0; i < 3; i++)
		{
			if (m.t1[i] == 0 || m.t2[i] == 0)
				continue;
			if (m.t1[i] <= m.t2[i])
				w1++;
			if (m.t2[i] <= m.t1[i])
				w2++;
		}
		if (w1 >= 2 && w2 < 2)
			SetWinner(m, m.u1);
		else if (w2 >= 2 && w1 < 2)
			SetWinner(m, m.u2);
	}

	void SetWinner(Match m, string username)
	{
		m.winner = username;
		Player p = Find(username);
		if (p != null)
			p.points += m.points;
	}

	// Best real lap (>0 and <120) on track k/2, normal direction for even k and reversed for odd k,
	// of one player or (username null) of everybody; 0 when none.
	float Best(int k, string username, out string who)
	{
		int track = k / 2, dir = k % 2 == 0 ? 1 : 0;
		float best = 0;
		who = "";
		foreach (Match m in matches)
			for (int i = 0; i < 3; i++)
			{
				if (m.track[i] != track || m.dir[i] != dir)
					continue;
				for (int side = 0; side < 2; side++)
				{
					string name = side == 0 ? m.u1 : m.u2;
					float t = side == 0 ? m.t1[i] : m.t2[i];
					if ((username == null || name == username) && t > 0 && t < Timeout && (best == 0 || t < best))
					{
						best = t;
						who = name;
					}
				}
			}
		return best;
	}
}
