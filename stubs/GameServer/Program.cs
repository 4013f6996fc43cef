// Stands in for the game server: a console program on 127.0.0.1, port from its argument; runs until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Server pServer = new Server(AppContext.BaseDirectory);
			pServer.Start(args.Length > 0 ? int.Parse(args[0]) : 7000);
			Console.WriteLine("GameServer on 127.0.0.1:" + pServer.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
