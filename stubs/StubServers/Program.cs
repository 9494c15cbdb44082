//Starts the stand-ins for the Octane server and the Spira server on this machine
using System;
using System.IO;
using System.Threading;

namespace StubServers
{
	static class Program
	{
		/// <summary>
		/// Arguments: [octane port] [spira port] [spira login] [spira password] [octane data file]
		/// </summary>
		static void Main(string[] args)
		{
			int octanePort = args.Length > 0 ? int.Parse(args[0]) : 8081;
			int spiraPort = args.Length > 1 ? int.Parse(args[1]) : 8082;
			string spiraUserName = args.Length > 2 ? args[2] : "administrator";
			string spiraPassword = args.Length > 3 ? args[3] : "PleaseChange";
			string dataFile = args.Length > 4 ? args[4] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-octane.json");

			OctaneServer octane = new OctaneServer(octanePort, dataFile);
			SpiraServer spira = new SpiraServer(spiraPort, spiraUserName, spiraPassword);
			Console.WriteLine("Octane stand-in: http://localhost:" + octanePort + " serving " + dataFile);
			Console.WriteLine("Spira stand-in: http://localhost:" + spiraPort + " (login " + spiraUserName + ")");
			Console.WriteLine("Stop with Ctrl+C");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
