using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
	/// <summary>
	/// Runs one of the project's programs under Mono, as its users start it, and returns what it
	/// printed.
	/// </summary>
	static class Program
	{
		public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

		public static string Run(string exe, params string[] args)
		{
			var info = new ProcessStartInfo("mono", Quote(Path.Combine(Dir, exe)) + " " + string.Join(" ", Array.ConvertAll(args, Quote)))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
			};
			using (var process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				if (!process.WaitForExit(60000))
					process.Kill();
				return output;
			}
		}

		static string Quote(string arg)
		{
			return "\"" + arg + "\"";
		}
	}
}
