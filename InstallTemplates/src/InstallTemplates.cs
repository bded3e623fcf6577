/*
 * Installs or removes C# and VB project and item templates for each Visual Studio version found in
 * the registry, and registers "Register Extension" and "Unregister Extension" external tools. Main
 * reads the mode and a base directory into the shared baseDir field, which every copy path is
 * built from, so it must be set before Install or WriteExternalTools runs. For each version,
 * GetVSPath locates the install root under HKLM, and the recursive Copy overloads place the
 * template folders beneath it. External tools are added under HKCU. Exceptions that escape any
 * step end the whole run silently in Main's catch.
 */
namespace InstallTemplates
{
	using System;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using System.IO;

	enum vSLang : long
		{
		vc, vb
		}
		
	enum vSVersion : long
		{
		vs02, vs03, vs05, vs08, vs10, vs12, vs13, vs15
		}
	
	class InstallTemplates
	{
		/// <summary>
		/// Source root from the command line. It is concatenated directly with names such as
		/// "8.0\C#", so it needs a trailing backslash: "C:\X\" with vs05 gives "C:\X\8.0\C#".
		/// </summary>
		static string baseDir;
		InstallTemplates()
		{
			
		}

		/// <summary>
		/// Maps each enum member to the registry subkey name for that version; a value outside the
		/// enum gets the empty string.
		/// </summary>
		public static string GetVersionString(vSVersion ver)
		{
			string version="" ;
			
			if (ver == vSVersion.vs02)
				version = "7.0";
			else if (ver == vSVersion.vs03)
				version = "7.1";
			else if (ver == vSVersion.vs05)
				version = "8.0";
			else if (ver == vSVersion.vs08)
				version = "9.0";
			else if (ver == vSVersion.vs10)
				version = "10.0";
			else if (ver == vSVersion.vs12)
				version = "11.0";
			else if (ver == vSVersion.vs13)
				version = "12.0";
			else if (ver == vSVersion.vs15)
				version = "14.0";

			return version;
		}

		/// <summary>
		/// Returns null when the version's HKLM key is absent, and callers skip that version.
		/// Otherwise it climbs two folders above the InstallDir value. For example,
		/// "...\Common7\IDE\" becomes "...\Common7\IDE\..\..\", and the ".." segments are resolved
		/// only when the file system uses the path.
		/// </summary>
		public static string GetVSPath(vSVersion vsVer)
		{
			RegistryKey lKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\VisualStudio\" + GetVersionString(vsVer));
			if(lKey == null) return null;
			string lPath = (string) lKey.GetValue("InstallDir");
			lKey.Close();
			lPath += @"..\..\";
			return lPath;
		}

		/// <summary>
		/// Appends "\vb7" for VB and "\vc#" for any other language to the given path.
		/// </summary>
		public static string GetDestDirForVSLang(vSLang vsLg, string Path)
		{
			string lPath = Path;
			if(vsLg == vSLang.vb)
				lPath += @"\vb7";
			else
				lPath += @"\vc#";
			return lPath;
		}

		/// <summary>
		/// Deletes recursively and ignores any failure, so a locked or partly removed folder does
		/// not stop later steps.
		/// </summary>
		static void DeleteDir(string dir)
		{
			if (Directory.Exists(dir))
			{
				try
				{
					Directory.Delete(dir, true);
				}
				catch (Exception)
				{
					//Ignore exceptions.
				}
			}
		}

		/// <summary>
		/// Copies C# templates for one version, and returns quietly if the version or its VC#
		/// folder is missing. A missing source folder under baseDir makes GetFiles throw, and
		/// nothing here catches it.
		/// </summary>
		private static void InstallCS(vSVersion ver)
		{
			string path = GetVSPath(ver);
			if(path == null) return;
			string WizBase = path + @"\VC#\";
			if(!Directory.Exists(WizBase))
				return;
			// Versions from vs05 on take item templates directly under CSharpProjectItems; the
			// older two use its LocalProjectItems subfolder.
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08 || ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
			{
				// Only subfolders named EZShellExtensions are copied, and the same name filter
				// applies at every depth. The "*" file filter also copies the source root's own
				// files into the destination root.
				Copy(baseDir + GetVersionString(ver) + @"\C#", WizBase + @"CSharpProjectItems", "EZShellExtensions", "*", true);
				Copy(baseDir + GetVersionString(ver) + @"\C#", WizBase + @"CSharpProjects", "EZShellExtensionProject", "*", true);
				// The project folder is copied under a temporary name, and any old
				// EZShellExtensions folder is deleted before the rename, because Directory.Move
				// fails when its target exists.
				if (Directory.Exists(WizBase + @"CSharpProjects\EZShellExtensionProject"))
				{
					DeleteDir(WizBase + @"CSharpProjects\EZShellExtensions");
					Directory.Move(WizBase + @"CSharpProjects\EZShellExtensionProject", WizBase + @"CSharpProjects\EZShellExtensions");
				}
			}
			else
			{
				Copy(baseDir + GetVersionString(ver) + @"\C#", WizBase + @"CSharpProjectItems\LocalProjectItems", "EZShellExtensions", "*", true);
				Copy(baseDir + GetVersionString(ver) + @"\C#", WizBase + @"CSharpProjects", "EZShellExtensionProject", "*", true);
				if (Directory.Exists(WizBase + @"CSharpProjects\EZShellExtensionProject"))
				{
					DeleteDir(WizBase + @"CSharpProjects\EZShellExtensions");
					Directory.Move(WizBase + @"CSharpProjects\EZShellExtensionProject", WizBase + @"CSharpProjects\EZShellExtensions");
				}
			}
			// Copies the whole wizard tree with no filters and overwrites existing files.
			Copy(baseDir + @"Templates\C#", WizBase + @"VC#Wizards\", null, null, true);
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08 || ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
			{
				// For vs05 and later, the 80 variant overwrites the default AssemblyInfo.cs that
				// the copy just placed.
				CopyFile(WizBase + @"VC#Wizards\EZShellExtensionsWiz\Templates\1033\AssemblyInfo80.cs", WizBase + @"VC#Wizards\EZShellExtensionsWiz\Templates\1033\AssemblyInfo.cs");
			}
		}

		/// <summary>
		/// Overwrites the target and swallows any error, such as a missing source file.
		/// </summary>
		static void CopyFile(string oldPath, string newPath)
		{
			try
			{
				System.IO.File.Copy(oldPath, newPath, true);
			}
			catch
			{
			}
		}


		/// <summary>
		/// Removes the same folders that InstallCS creates, using the same version split between
		/// item paths. DeleteDir ignores folders that are absent.
		/// </summary>
		private static void UninstallCS(vSVersion ver)
		{
			string path = GetVSPath(ver);
			if(path == null) return;
			string WizBase = path + @"\VC#\";
			if(!Directory.Exists(WizBase))
				return;
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08 || ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
			{
				DeleteDir(WizBase + @"CSharpProjectItems\EZShellExtensions");
				DeleteDir(WizBase + @"CSharpProjects\EZShellExtensions");
			}
			else
			{
				DeleteDir(WizBase + @"CSharpProjectItems\LocalProjectItems\EZShellExtensions");
				DeleteDir(WizBase + @"CSharpProjects\EZShellExtensions");
			}
			string[] subDirs = new string[] { "EZShellExtensionsTemplateWiz", "EZShellExtensionsWiz" };
			foreach (string subDir in subDirs)
			{
				DeleteDir(WizBase + @"VC#Wizards\" + subDir);
			}
		}

		/// <summary>
		/// Each call checks its own version and skips it when it is not installed. An exception
		/// from any call ends the remaining calls, because nothing here catches it.
		/// </summary>
		private static void Install()
		{
			InstallCS(vSVersion.vs02);
			InstallCS(vSVersion.vs03);
			InstallCS(vSVersion.vs05);
			InstallCS(vSVersion.vs08);
			InstallCS(vSVersion.vs10);
			InstallCS(vSVersion.vs12);
			InstallCS(vSVersion.vs13);
			InstallCS(vSVersion.vs15);
			InstallVB(vSVersion.vs02);
			InstallVB(vSVersion.vs03);
			InstallVB(vSVersion.vs05);
			InstallVB(vSVersion.vs08);
			InstallVB(vSVersion.vs10);
			InstallVB(vSVersion.vs12);
			InstallVB(vSVersion.vs13);
			InstallVB(vSVersion.vs15);
		}

		private static void UnInstall()
		{
			UninstallCS(vSVersion.vs02);
			UninstallCS(vSVersion.vs03);
			UninstallCS(vSVersion.vs05);
			UninstallCS(vSVersion.vs08);
			UninstallCS(vSVersion.vs10);
			UninstallCS(vSVersion.vs12);
			UninstallCS(vSVersion.vs13);
			UninstallCS(vSVersion.vs15);
			UninstallVB(vSVersion.vs02);
			UninstallVB(vSVersion.vs03);
			UninstallVB(vSVersion.vs05);
			UninstallVB(vSVersion.vs08);
			UninstallVB(vSVersion.vs10);
			UninstallVB(vSVersion.vs12);
			UninstallVB(vSVersion.vs13);
			UninstallVB(vSVersion.vs15);
		}

		/// <summary>
		/// Mirrors InstallCS for VB, with one difference: vs05 and later use a "VB" root, and the
		/// older versions use "VB7".
		/// </summary>
		private static void InstallVB(vSVersion ver)
		{
			string path = GetVSPath(ver);
			if(path == null) return;
			string WizBase = "";
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08 || ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
				WizBase = path + @"\VB\";
			else
				WizBase = path + @"\VB7\";
			if(!Directory.Exists(WizBase))
				return;
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08 || ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
			{
				Copy(baseDir + GetVersionString(ver) + @"\VB", WizBase + @"VBProjectItems", "EZShellExtensions", "*", true);
				Copy(baseDir + GetVersionString(ver) + @"\VB", WizBase + @"VBProjects", "EZShellExtensionProject", "*", true);
				if (Directory.Exists(WizBase + @"VBProjects\EZShellExtensionProject"))
				{
					DeleteDir(WizBase + @"VBProjects\EZShellExtensions");
					Directory.Move(WizBase + @"VBProjects\EZShellExtensionProject", WizBase + @"VBProjects\EZShellExtensions");
				}
			}
			else
			{
				// The older layout spells this folder with spaces, unlike the C#
				// "LocalProjectItems".
				Copy(baseDir + GetVersionString(ver) + @"\VB", WizBase + @"VBProjectItems\Local Project Items", "EZShellExtensions", "*", true);
				Copy(baseDir + GetVersionString(ver) + @"\VB", WizBase + @"VBProjects", "EZShellExtensionProject", "*", true);
				if (Directory.Exists(WizBase + @"VBProjects\EZShellExtensionProject"))
				{
					DeleteDir(WizBase + @"VBProjects\EZShellExtensions");
					Directory.Move(WizBase + @"VBProjects\EZShellExtensionProject", WizBase + @"VBProjects\EZShellExtensions");
				}
			}
			Copy(baseDir + @"Templates\VB", WizBase + @"VBWizards\", null, null, true);
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08 || ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
			{
				// For vs05 and later, the 80 variants replace both the project file and
				// AssemblyInfo.vb.
				CopyFile(WizBase + @"VBWizards\EZShellExtensionsWiz\Templates\1033\ClassLibrary80.vbproj", WizBase + @"VBWizards\EZShellExtensionsWiz\Templates\1033\ClassLibrary.vbproj");
				CopyFile(WizBase + @"VBWizards\EZShellExtensionsWiz\Templates\1033\AssemblyInfo80.vb", WizBase + @"VBWizards\EZShellExtensionsWiz\Templates\1033\AssemblyInfo.vb");
			}
		}


		private static void UninstallVB(vSVersion ver)
		{
			string path = GetVSPath(ver);
			if(path == null) return;
			string WizBase = "";
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08 || ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
				WizBase = path + @"\VB\";
			else
				WizBase = path + @"\VB7\";
			if(!Directory.Exists(WizBase))
				return;
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08 || ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
			{
				DeleteDir(WizBase + @"VBProjectItems\EZShellExtensions");
				DeleteDir(WizBase + @"VBProjects\EZShellExtensions");
			}
			else
			{
				DeleteDir(WizBase + @"VBProjectItems\Local Project Items\EZShellExtensions");
				DeleteDir(WizBase + @"VBProjects\EZShellExtensions");
			}
			string[] subDirs = new string[] { "EZShellExtensionsTemplateWiz", "EZShellExtensionsWiz" };
			foreach (string subDir in subDirs)
			{
				DeleteDir(WizBase + @"VBWizards\" + subDir);
			}
		}

		/// <summary>
		/// Scans the HKCU External Tools key for a value named ToolTitleN that equals the title and
		/// whose N is below ToolNumKeys. For example, ToolTitle3 matches when ToolNumKeys is 5, but
		/// not when it is 3. A non-numeric suffix, or a missing ToolNumKeys that makes the cast
		/// throw, is caught, and the scan moves on.
		/// </summary>
		static bool ContainsExternalTool(vSVersion ver, string title)
		{
			RegistryKey lKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\VisualStudio\" + GetVersionString(ver)+ @"\External Tools", true);
			if(lKey == null)
			{
				return false;
			}
			try
			{
				string[] values = lKey.GetValueNames();
				foreach (string v in values)
				{
					if (v.StartsWith("ToolTitle"))
					{
						string value = lKey.GetValue(v) as string;
						if (value == title)
						{
							string ns = v.Substring("ToolTitle".Length);
							int n = int.MaxValue;
							try
							{
								n = int.Parse(ns);
								int count = (int)lKey.GetValue("ToolNumKeys");
								if (n < count)
								{
									return true;
								}
							}
							catch
							{
							}
						}
					}
				}
			}
			finally
			{
				lKey.Close();
			}
			return false;
		}

		/// <summary>
		/// Appends one tool at index ToolNumKeys and then increments the count, so entries stay
		/// numbered from 0 to count minus 1. If ToolNumKeys is missing, the cast throws; the
		/// exception is not caught here.
		/// </summary>
		static void WriteExternalTool(vSVersion ver, string title, string commandLine, string args)
		{
			// Bit combination stored as the tool's ToolOpt value.
			const int flag = (0x02 | 0x08 | 0x10);
			RegistryKey lKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\VisualStudio\" + GetVersionString(ver)+ @"\External Tools", true);
			if(lKey == null)
			{
				return;
			}
			try
			{
				int count = (int)lKey.GetValue("ToolNumKeys");
				lKey.SetValue("ToolTitle" + count.ToString(), title);
				lKey.SetValue("ToolCmd" + count.ToString(), commandLine);
				lKey.SetValue("ToolArg" + count.ToString(), args);
				lKey.SetValue("ToolDir" + count.ToString(), string.Empty);
				lKey.SetValue("ToolOpt" + count.ToString(), flag);
				++count;
				lKey.SetValue("ToolNumKeys", count);
			}
			finally
			{
				lKey.Close();
			}
		}

		/// <summary>
		/// The helper executable sits in the parent of baseDir: "C:\X\Templates\" is trimmed to
		/// "C:\X\Templates", whose parent "C:\X" gives "C:\X\RegisterExtensionDotNet40.exe" for
		/// vs10 to vs15.
		/// </summary>
		static void WriteExternalTools(vSVersion ver)
		{
			string appDir = baseDir;
			appDir = appDir.TrimEnd('\\');
			appDir = Path.GetDirectoryName(appDir);
			if (ver == vSVersion.vs05 || ver == vSVersion.vs08)
			{
				appDir = Path.Combine(appDir, "RegisterExtensionDotNet20.exe");
			}
			else if (ver == vSVersion.vs10 || ver == vSVersion.vs12 || ver == vSVersion.vs13 || ver == vSVersion.vs15)
			{
				appDir = Path.Combine(appDir, "RegisterExtensionDotNet40.exe");
			}
			else
			{
				appDir = Path.Combine(appDir, "RegisterExtensionDotNet10.exe");
			}
			// The existence check keeps repeated installs from adding duplicate entries. Both
			// tools run the same program, and unregistering is selected by the "-u" argument.
			if (!ContainsExternalTool(ver, "Register Extension"))
			{
				WriteExternalTool(ver, "Register Extension", appDir, "\"$(TargetPath)\"");
			}
			if (!ContainsExternalTool(ver, "Unregister Extension"))
			{
				WriteExternalTool(ver, "Unregister Extension", appDir, "-u \"$(TargetPath)\"");
			}
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			try
			{
				// Exactly two arguments are required; otherwise the program exits and does
				// nothing.
				if(args.Length != 2)
					return;
				// The flag is matched case-insensitively; any flag other than -i removes the templates.
				bool install=args[0].ToLower()=="-i";
				baseDir = args[1];
				if(install)
				{
					Install();
					WriteExternalTools(vSVersion.vs02);
					WriteExternalTools(vSVersion.vs03);
					WriteExternalTools(vSVersion.vs05);
					WriteExternalTools(vSVersion.vs08);
					WriteExternalTools(vSVersion.vs10);
					WriteExternalTools(vSVersion.vs12);
					WriteExternalTools(vSVersion.vs13);
					WriteExternalTools(vSVersion.vs15);
					// The dialog is reached only if every earlier step completed without throwing.
					ToolBoxInfo ti=new ToolBoxInfo();
					ti.ShowDialog();
				}			
				else
					UnInstall();
			}
			catch
			{
			}
		}
	

	/// <summary>
	/// Copies everything, with no name filters.
	/// </summary>
	public static void Copy(string srcDir, string dstDir, bool Overwrite)
	{
		Copy(new DirectoryInfo(srcDir), new DirectoryInfo(dstDir), null, null, Overwrite);
	}


	
	public static void Copy(string srcDir, string dstDir, string SourceDirectoryFilter, string SourceFileFilter, bool Overwrite)
	{
		Copy(new DirectoryInfo(srcDir), new DirectoryInfo(dstDir), SourceDirectoryFilter, SourceFileFilter, Overwrite);
	}

	/// <summary>
	/// Recursive copy. Both listings are taken before the destination is created, and the directory
	/// filter is passed unchanged to every level. With Overwrite false, CopyTo throws when a file
	/// already exists.
	/// </summary>
	public static void Copy(DirectoryInfo SourceDirectory,
							DirectoryInfo DestinationDirectory,
							string SourceDirectoryFilter,
							string SourceFileFilter,
							bool Overwrite)

	{

		DirectoryInfo[] dirs;
		FileInfo[] fils;
		if (SourceFileFilter != null)
			fils = SourceDirectory.GetFiles(SourceFileFilter.Trim());
		else
			fils = SourceDirectory.GetFiles();

		if (SourceDirectoryFilter != null)
			dirs = SourceDirectory.GetDirectories(SourceDirectoryFilter.Trim());
		else
			dirs = SourceDirectory.GetDirectories();

		if (!DestinationDirectory.Exists)
		{
			DestinationDirectory.Create();
		}
		
		// Subfolders are copied before this level's files. Each target path is built from the
		// destination's full name and the source name.
		foreach(DirectoryInfo subDir in dirs)
		{
			Copy(subDir,
				new DirectoryInfo(DestinationDirectory.FullName + @"\" + subDir.Name),
				SourceDirectoryFilter,
				SourceFileFilter,
				Overwrite);
		}

		foreach(FileInfo file in fils)
		{
			file.CopyTo(DestinationDirectory.FullName + @"\" + file.Name, Overwrite);
		}
	}
	}
}
