// Stand-in for the game's server (lorlelix.php, contest.php): command line entry point.
// Usage: dotnet run --project stubs/GameServer -- [--port 8888] [--contest]

public static class Program
{
	public static void Main(string[] args)
	{
		int port = 8888;
		bool contest = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--port" && i + 1 < args.Length)
				port = int.Parse(args[++i]);
			else if (args[i] == "--contest")
				contest = true;
		}
		GameServer server = new GameServer(port);
		server.contestStarted = contest;
		server.Start();
		Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + server.Port + "/");
		ManualResetEventSlim quit = new ManualResetEventSlim(false);
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
		quit.Wait();
		server.Stop();
	}
}
