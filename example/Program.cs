// The host's part: it starts the game as the engine would and turns typed commands into touches,
// keys and frames (see Host.Run for the commands).
using System;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Engine.LevelLoaded = name => Console.WriteLine("[scene] " + name);
			Host.Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == string.Empty || line.StartsWith("#"))
					continue;
				if (line == "quit")
					break;
				Console.WriteLine("> " + line);
				try
				{
					string output = Host.Run(line);
					if (output != string.Empty)
						Console.Write(output);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e);
				}
			}
		}
	}
}
