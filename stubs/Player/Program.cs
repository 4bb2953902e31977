// Unity player stand-in: loads the game's first scene, then reads commands, one a line, from
// standard input and prints what they show.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		PlayerSession session = PlayerSession.Boot();
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			Console.Write(session.Execute(line));
			Console.Out.Flush();
		}
		session.Quit();
		return 0;
	}
}
