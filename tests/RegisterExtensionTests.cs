/*
 * Starts each RegisterExtension program through Program.Run and checks what it prints and the keys
 * it leaves under HKEY_CLASSES_ROOT. SampleExtension is the COM class the programs register: its
 * register and unregister functions print lines the tests match, including the type names found in
 * the app domain's "TypesToRegister" data. Each test gets its own random temporary root, and
 * Dispose removes both the class key and that folder, so one case leaves nothing for the next.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	/// <summary>A COM class for the RegisterExtension programs to register.</summary>
	[ComVisible(true), Guid("5C1D6E2A-7F3B-4E8D-9A61-2B4C8D0E7F13")]
	public class SampleExtension
	{
		[ComRegisterFunction]
		static void Register(Type type)
		{
			// If that data is missing or not a StringCollection, names stays empty and the line
			// ends in "types " followed by nothing, which is what the DotNet20 row expects.
			var types = AppDomain.CurrentDomain.GetData("TypesToRegister") as StringCollection;
			string[] names = new string[types == null ? 0 : types.Count];
			types?.CopyTo(names, 0);
			Console.WriteLine("Register " + type.Name + " from " + type.Assembly.Location + " types " + string.Join(";", names));
		}

		[ComUnregisterFunction]
		static void Unregister(Type type)
		{
			Console.WriteLine("Unregister " + type.Name);
		}
	}

	public class RegisterExtensionTests : IDisposable
	{
		/// <summary>
		/// Holds the same GUID as SampleExtension's attribute, so the two must change together.
		/// </summary>
		const string ClassKey = @"CLSID\{5C1D6E2A-7F3B-4E8D-9A61-2B4C8D0E7F13}";
		static readonly string Tests = typeof(SampleExtension).Assembly.Location;
		/// <summary>
		/// xUnit builds a new instance for each test case, so every theory row gets a fresh folder.
		/// </summary>
		readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public void Dispose()
		{
			// Passing false lets Dispose run even when the key was never made or was already
			// unregistered.
			Registry.ClassesRoot.DeleteSubKeyTree(ClassKey, false);
			if (Directory.Exists(root))
				Directory.Delete(root, true);
		}

		[Theory]
		[InlineData("RegisterExtensionDotNet20.exe", "")]
		[InlineData("RegisterExtensionDotNet40.exe", "Tests.SampleExtension;Other")]
		public void RegistersAndUnregistersAnAssemblyForComInterop(string exe, string types)
		{
			// Only the DotNet40 row passes "types=", so its Register line must end with "types
			// Tests.SampleExtension;Other" and a newline.
			string output = types == "" ? Program.Run(exe, Tests) : Program.Run(exe, "types=" + types, Tests);
			Assert.Contains("Register SampleExtension from " + Tests + " types " + types + "\n", output);
			Assert.Contains("Assembly registered for COM Interop", output);
			using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(ClassKey + @"\InprocServer32"))
			{
				Assert.Equal("mscoree.dll", key.GetValue(""));
				Assert.Equal("Tests.SampleExtension", key.GetValue("Class"));
				Assert.Equal(typeof(SampleExtension).Assembly.FullName, key.GetValue("Assembly"));
				// Both sides go through Uri, so the check holds whether CodeBase is stored as a
				// file URI or as a path.
				Assert.Equal(new Uri(Tests).AbsoluteUri, new Uri((string)key.GetValue("CodeBase")).AbsoluteUri);
			}

			// After "-u", the whole class key has to be gone, not just its values.
			output = Program.Run(exe, "-u", Tests);
			Assert.Contains("Unregister SampleExtension", output);
			Assert.Contains("Assembly unregistered from COM Interop", output);
			Assert.Null(Registry.ClassesRoot.OpenSubKey(ClassKey));
		}

		[Theory]
		[InlineData("RegisterExtensionDotNet20.exe")]
		[InlineData("RegisterExtensionDotNet40.exe")]
		public void ReportsWhatItCannotRegister(string exe)
		{
			Assert.Contains("COM Interop registeration of assembly failed!", Program.Run(exe, typeof(Assert).Assembly.Location));
			Assert.Contains("COM Interop unregisteration of assembly failed!", Program.Run(exe, "-u", typeof(Assert).Assembly.Location));
			// With no file argument, the error must be the very last thing printed.
			Assert.EndsWith("ERROR : No files specified in commandline\n", Program.Run(exe));
			Assert.EndsWith("ERROR : File not found\n", Program.Run(exe, Path.Combine(root, "Missing.dll")));
			// The library's own files are skipped.
			string library = typeof(LogicNP.EZNamespaceExtensions.NSEPropertySheet).Assembly.Location;
			// The output has to end right after the Processing line, so nothing is registered or
			// reported for that file.
			Assert.EndsWith("Processing file : " + library + "\n", Program.Run(exe, library));
		}

		[Theory]
		[InlineData("RegisterExtensionDotNet20.exe")]
		[InlineData("RegisterExtensionDotNet40.exe")]
		public void RegistersTheBinCopyOfAnObjOutput(string exe)
		{
			// Given the obj\Debug copy, the program must register the matching bin\Debug copy
			// unless -nofixup is passed.
			string obj = Copy(Path.Combine("p", "obj", "Debug")), bin = Copy(Path.Combine("p", "bin", "Debug"));
			Assert.Contains("from " + bin + " ", Program.Run(exe, obj));
			Assert.Contains("from " + obj + " ", Program.Run(exe, "-nofixup", obj));
			// Without a bin\<config> copy, the one in bin is taken.
			obj = Copy(Path.Combine("q", "obj", "Release"));
			Assert.Contains("from " + Copy(Path.Combine("q", "bin")) + " ", Program.Run(exe, obj));
		}

		/// <summary>Copies the test assembly into a folder under the temporary root.</summary>
		string Copy(string folder)
		{
			// Gives, for example, root/p/obj/Debug/Tests.dll; File.Copy throws if that file is
			// already there, so each folder is copied only once per test.
			string path = Path.Combine(root, folder, "Tests.dll");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.Copy(Tests, path);
			return path;
		}
	}
}
