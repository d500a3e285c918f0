using System;

namespace Host
{
	// The start. Until the scene lists exist it only says so.
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("host: no scenes yet");
			return 0;
		}
	}
}
