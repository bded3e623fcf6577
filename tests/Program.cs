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
		public static readonly string Dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);

		public static string Run(string exe, params string[] args)
		{
			return Finish(Start(exe, false, args));
		}

		/// <summary>Starts a program; with ioMap, under MONO_IOMAP=all as the README starts it.</summary>
		public static Process Start(string exe, bool ioMap, params string[] args)
		{
			var info = new ProcessStartInfo("mono", Quote(Path.Combine(Dir, exe)) + " " + string.Join(" ", Array.ConvertAll(args, Quote)))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
			};
			if (ioMap)
				info.EnvironmentVariables["MONO_IOMAP"] = "all";
			return Process.Start(info);
		}

		/// <summary>Waits at most a minute for the program to end and returns what it printed.</summary>
		public static string Finish(Process process)
		{
			using (process)
			{
				var output = process.StandardOutput.ReadToEndAsync();
				if (!process.WaitForExit(60000))
					process.Kill();
				return output.Result;
			}
		}

		/// <summary>Quotes an argument; a backslash before the closing quote is doubled to stay one.</summary>
		static string Quote(string arg)
		{
			return "\"" + (arg.EndsWith("\\") ? arg + "\\" : arg) + "\"";
		}
	}
}
