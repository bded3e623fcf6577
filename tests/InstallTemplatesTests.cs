/*
 * Builds a throwaway Visual Studio 8.0 layout on disk and in the registry, runs
 * InstallTemplates.exe against it and checks what it leaves. Each Run call starts the installer
 * with one flag and, for -i, presses OK in its dialog through xdotool. The single test installs,
 * reinstalls, uninstalls and installs again in that order, each step relying on the state the
 * previous one left, and Dispose removes the keys and the temporary tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	/// <summary>
	/// One Visual Studio version (8.0) installed in a temporary folder, and a setup folder that holds
	/// its templates. No other version has a key, so each of them must be skipped: a version that was
	/// not would fail on its missing setup folder and the dialog would never show.
	/// </summary>
	public class InstallTemplatesTests : IDisposable
	{
		const string VSKey = @"Software\Microsoft\VisualStudio\8.0";
		const string ToolsKey = VSKey + @"\External Tools";
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own random folder under
		/// the temp path.
		/// </summary>
		readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		readonly string vs, setup;

		public InstallTemplatesTests()
		{
			vs = Path.Combine(root, "vs");
			setup = Path.Combine(root, "setup");
			// The asserts look for templates in vs/VC# and vs/VB, two levels above the Common7/IDE
			// folder that InstallDir names.
			Directory.CreateDirectory(Path.Combine(vs, "Common7", "IDE"));
			Directory.CreateDirectory(Path.Combine(vs, "VC#"));
			Directory.CreateDirectory(Path.Combine(vs, "VB"));
			foreach (string lang in new[] { "C#", "VB" })
			{
				Write(Path.Combine(setup, "src", "8.0", lang, "EZShellExtensions", "item.txt"), "item");
				// EZShellExtensionProject is only the source name; the asserts expect it installed
				// in the project folders as EZShellExtensions.
				Write(Path.Combine(setup, "src", "8.0", lang, "EZShellExtensionProject", "project.txt"), "project");
			}
			string wizard = Path.Combine(setup, "src", "Templates", "C#", "EZShellExtensionsWiz", "Templates", "1033");
			Write(Path.Combine(wizard, "AssemblyInfo.cs"), "old");
			// A plain and an 80 variant both exist so the asserts can tell that the 80 file was
			// installed under the plain name.
			Write(Path.Combine(wizard, "AssemblyInfo80.cs"), "80");
			wizard = Path.Combine(setup, "src", "Templates", "VB", "EZShellExtensionsWiz", "Templates", "1033");
			Write(Path.Combine(wizard, "AssemblyInfo.vb"), "old");
			Write(Path.Combine(wizard, "AssemblyInfo80.vb"), "80");
			Write(Path.Combine(wizard, "ClassLibrary.vbproj"), "old");
			Write(Path.Combine(wizard, "ClassLibrary80.vbproj"), "80");

			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(VSKey))
				key.SetValue("InstallDir", Path.Combine(vs, "Common7", "IDE") + "/");
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ToolsKey))
			{
				// Three counted tools take indexes 0 to 2, so the installer's two tools are
				// expected at indexes 3 and 4, raising the count to 5.
				key.SetValue("ToolNumKeys", 3);
				// Past ToolNumKeys, so it does not count as installed.
				key.SetValue("ToolTitle5", "Register Extension");
			}
		}

		public void Dispose()
		{
			// DeleteSubKeyTree with false does not throw if a key is already gone.
			Registry.LocalMachine.DeleteSubKeyTree(VSKey, false);
			Registry.CurrentUser.DeleteSubKeyTree(VSKey, false);
			Directory.Delete(root, true);
		}

		static void Write(string path, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
		}

		/// <summary>Runs InstallTemplates with the setup folder as the README gives it.</summary>
		bool Run(string flag)
		{
			Process process = Program.Start("InstallTemplates.exe", true, flag, setup + @"/src\");
			// Stays false for -u, which has no dialog to wait for, so Run("-u") returns false.
			bool dialogShown = false;
			if (flag == "-i")
			{
				// Presses OK in the dialog once it shows.
				using (Process xdotool = Process.Start("xdotool", "search --sync --name \" Item Temlates added\" key --window %1 Return"))
				{
					// search --sync blocks until a window with that exact title appears;
					// WaitForExit caps this at 30 seconds, and only a clean exit within that time
					// counts as the dialog shown.
					dialogShown = xdotool.WaitForExit(30000) && xdotool.ExitCode == 0;
					// After a timeout xdotool is still running, and disposing the Process does not
					// stop it, so it is killed here.
					if (!xdotool.HasExited)
						xdotool.Kill();
				}
			}
			Program.Finish(process);
			return dialogShown;
		}

		static object Tool(string name)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ToolsKey))
				return key.GetValue(name);
		}

		[Fact]
		public void InstallCopiesTemplatesAndWritesToolsAndUninstallRemovesTemplates()
		{
			Assert.True(Run("-i"));

			string cs = Path.Combine(vs, "VC#"), vb = Path.Combine(vs, "VB");
			Assert.Equal("item", File.ReadAllText(Path.Combine(cs, "CSharpProjectItems", "EZShellExtensions", "item.txt")));
			Assert.Equal("project", File.ReadAllText(Path.Combine(cs, "CSharpProjects", "EZShellExtensions", "project.txt")));
			// CSharpProjects must hold only the renamed folder, not one under the source name.
			Assert.False(Directory.Exists(Path.Combine(cs, "CSharpProjects", "EZShellExtensionProject")));
			Assert.Equal("80", File.ReadAllText(Path.Combine(cs, "VC#Wizards", "EZShellExtensionsWiz", "Templates", "1033", "AssemblyInfo.cs")));
			Assert.Equal("item", File.ReadAllText(Path.Combine(vb, "VBProjectItems", "EZShellExtensions", "item.txt")));
			Assert.Equal("project", File.ReadAllText(Path.Combine(vb, "VBProjects", "EZShellExtensions", "project.txt")));
			string vbWizard = Path.Combine(vb, "VBWizards", "EZShellExtensionsWiz", "Templates", "1033");
			Assert.Equal("80", File.ReadAllText(Path.Combine(vbWizard, "AssemblyInfo.vb")));
			Assert.Equal("80", File.ReadAllText(Path.Combine(vbWizard, "ClassLibrary.vbproj")));

			Assert.Equal(5, Tool("ToolNumKeys"));
			// ToolTitle5 already held this title, yet the tool lands at index 3 because only
			// indexes below ToolNumKeys count.
			Assert.Equal("Register Extension", Tool("ToolTitle3"));
			Assert.Equal(Path.Combine(setup, "RegisterExtensionDotNet20.exe"), Tool("ToolCmd3"));
			Assert.Equal("\"$(TargetPath)\"", Tool("ToolArg3"));
			Assert.Equal("Unregister Extension", Tool("ToolTitle4"));
			Assert.Equal("-u \"$(TargetPath)\"", Tool("ToolArg4"));
			Assert.Equal(26, Tool("ToolOpt4"));

			// Installed over the installed templates, the project templates are replaced.
			File.WriteAllText(Path.Combine(setup, "src", "8.0", "VB", "EZShellExtensionProject", "project.txt"), "new");
			Assert.True(Run("-i"));
			Assert.Equal("new", File.ReadAllText(Path.Combine(vb, "VBProjects", "EZShellExtensions", "project.txt")));
			Assert.False(Directory.Exists(Path.Combine(cs, "CSharpProjects", "EZShellExtensionProject")));
			// Still 5 after the second install, so the two tools were not appended again.
			Assert.Equal(5, Tool("ToolNumKeys"));

			Assert.False(Run("-u"));
			// Uninstall must remove the six template folders the install created.
			Assert.False(Directory.Exists(Path.Combine(cs, "CSharpProjectItems", "EZShellExtensions")));
			Assert.False(Directory.Exists(Path.Combine(cs, "CSharpProjects", "EZShellExtensions")));
			Assert.False(Directory.Exists(Path.Combine(cs, "VC#Wizards", "EZShellExtensionsWiz")));
			Assert.False(Directory.Exists(Path.Combine(vb, "VBProjectItems", "EZShellExtensions")));
			Assert.False(Directory.Exists(Path.Combine(vb, "VBProjects", "EZShellExtensions")));
			Assert.False(Directory.Exists(Path.Combine(vb, "VBWizards", "EZShellExtensionsWiz")));

			// Installed again, the templates come back and the counted tools are not added twice.
			Assert.True(Run("-i"));
			Assert.True(File.Exists(Path.Combine(cs, "CSharpProjects", "EZShellExtensions", "project.txt")));
			Assert.Equal(5, Tool("ToolNumKeys"));
		}
	}
}
