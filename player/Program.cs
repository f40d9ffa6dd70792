using System;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.WriteLine("The player has no boot scene yet.");
			return 0;
		}
	}
}
