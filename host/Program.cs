using System;
using System.IO;

namespace Host
{
	/// <summary>
	/// The start: `dotnet run --project host -- [script]` loads the intro scene and runs the
	/// script's commands, or standard input's, one a line (see README).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			var host = new GameHost();
			host.Start();
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			string line;
			while ((line = input.ReadLine()) != null)
				host.Run(line);
			GameServer.Stop();
			return 0;
		}
	}
}
