/*
 * Registers or unregisters .NET assemblies for COM interop through RegistrationServices, driven by
 * command-line arguments. Main hooks a dependency-resolve handler first, parses arguments into the
 * shared static file list and mode flags, then fills the skip list and the probe directory list
 * before handling each file. A dependency that fails to load is probed by simple name plus ".dll"
 * in each input file's directory and in two install directories read from HKCU. Listed library
 * files are skipped, missing files are reported, and paths under an obj folder are redirected to
 * the matching bin output unless -nofixup is given.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

namespace RegisterExtension
{
  class ComInteropRegistrar
  {
    /// <summary>
    /// Full paths from the command line, in argument order; duplicates are kept and processed
    /// twice.
    /// </summary>
    private static StringCollection files = new StringCollection ();
    /// <summary>
    /// Distinct probe directories in insertion order, so input file directories are searched before
    /// the registry install directories.
    /// </summary>
    private static StringCollection codeBases = new StringCollection ();
    /// <summary>
    /// Lowercase bare file names that Main skips without registering.
    /// </summary>
    private static StringCollection knownFiles = new StringCollection ();
    private static bool install;
    /// <summary>
    /// ProcessArguments sets this to true and no switch clears it, so SetCodeBase is passed on
    /// every registration.
    /// </summary>
    private static bool useCodeBase;
    private static bool noFixup;

    private static void RegasmAssembly 
    (
      string assembly
    )
    {
      try 
      {
        RegistrationServices regService = new RegistrationServices ();
        Assembly asm = Assembly.LoadFrom (assembly);

        // SetCodeBase records the assembly's file location in the registry so COM can load it from
        // its own directory rather than the GAC.
        AssemblyRegistrationFlags arFlags = useCodeBase ? 
          AssemblyRegistrationFlags.SetCodeBase : 
          AssemblyRegistrationFlags.None;

        // False means the assembly had no types eligible for COM registration, not that an
        // exception occurred.
        bool result = regService.RegisterAssembly (asm, arFlags);
        if (result)
        {
          Console.WriteLine ("Assembly registered for COM Interop");
        }
        else
        {
          Console.WriteLine ("COM Interop registeration of assembly failed!");
        }
      }
      catch (Exception ex)
      {
        // Load or registration errors are printed instead of rethrown, so the remaining files are
        // still processed.
        Console.WriteLine ("COM Interop registeration of assembly failed!" + 
          ex.ToString());
      }
    }

    private static void UnRegasmAssembly 
    (
      string assembly
    )
    {
      try 
      {
        RegistrationServices regService = new RegistrationServices ();
        Assembly asm = Assembly.LoadFrom (assembly);
        bool result = regService.UnregisterAssembly (asm);

        if (result)
        {
          Console.WriteLine ("Assembly unregistered from COM Interop");
        }
        else
        {
          Console.WriteLine ("COM Interop unregisteration of assembly failed!");
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine ("COM Interop unregisteration of assembly failed!" + 
          ex.ToString());
      }
    }

    private static Assembly MyResolveEventHandler 
    (
      object sender, 
      ResolveEventArgs e
    )
    {
      Assembly result = null;
      string[] eName = e.Name.Split (new char [] { ',' });
      string assemblyToResolve = eName [0] + ".dll";

      foreach (string codeBase in codeBases)
      {
        string aPath = Path.Combine (codeBase, assemblyToResolve);
        // A file that exists but fails to load is ignored, and the next directory is tried.
        try 
        {
          if (File.Exists (aPath))
          {
            result = Assembly.LoadFrom (aPath);
          }
        }
        catch {}

        if (result != null)
        {
          return result;
        }
      }

      // Returning null lets the runtime raise its usual load failure.
      return null;
    }

    private static string GetEZNSEInstallDir()
    {
      string installDir = null;
      // A missing key leaves installDir null, which InitCodeBases treats as "no directory to add".
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey
        ("SOFTWARE\\LogicNPSoftware\\EZNamespaceExtensions.Net"))
      {
        if (key != null)
        {
          installDir = key.GetValue ("InstallDir") as string;
        }
      }
      return installDir;
    }

    private static string GetEZSEInstallDir()
    {
      string installDir = null;
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey
        ("SOFTWARE\\LogicNPSoftware\\EZShellExtensions.Net"))
      {
        if (key != null)
        {
          installDir = key.GetValue ("InstallDir") as string;
        }
      }
      return installDir;
    }
    /// <summary>
    /// Reads files, so it must run after ProcessArguments.
    /// </summary>
    private static void InitCodeBases()
    {
      foreach (string aPath in files)
      {
        string codeBase = Path.GetDirectoryName (aPath);
        if (!codeBases.Contains (codeBase))
        {
          codeBases.Add (codeBase);
        }
      }

      // also add the *extension* installation directories
      {
        string codeBase = GetEZNSEInstallDir();
        if (codeBase != null && !codeBases.Contains (codeBase))
        {
          codeBases.Add (codeBase);
        }

        codeBase = GetEZSEInstallDir();
        if (codeBase != null && !codeBases.Contains (codeBase))
        {
          codeBases.Add (codeBase);
        }
      }
    }

    private static void ProcessArguments (string [] args)
    {
      // Defaults are set here; when both -i and -u are given, the later one wins.
      useCodeBase = true;
      install = true;
      noFixup = false;

      foreach (string arg in args)
      {
        if ((arg == null) || (arg == String.Empty))
        {
          continue;
        }

        // Switches match case-insensitively, but file arguments keep their original casing.
        string sArg = arg.ToLower();
        if (sArg == "-i")
        {
          install = true;
          continue;
        }

        if (sArg == "-u")
        {
          install = false;
          continue;
        }

        if (sArg == "-nofixup")
        {
          noFixup = true;
          continue;
        }

        // A bare name like "Ext.dll" becomes StartupPath\Ext.dll; a relative path with a directory
        // part is kept and resolves against the current directory.
        string dirname = Path.GetDirectoryName (arg);
        if ((dirname == null) || (dirname == String.Empty))
        {
          string fullName = Path.Combine (System.Windows.Forms.Application.StartupPath, arg);
          files.Add (fullName);
        }
        else
        {
          files.Add (arg);
        }
      }
    }

    /// <summary>
    /// Example: C:\Proj\obj\Debug\Ext.dll gives assemblyDir "Debug" and directory C:\Proj, so it
    /// maps to C:\Proj\bin\Debug\Ext.dll, or to C:\Proj\bin\Ext.dll if that file is absent; the
    /// fallback path is returned even if it does not exist.
    /// </summary>
    private static string FixupPath (string path)
    {
      string result = path;
      try
      {
        string assembly = Path.GetFileName (result);
        string directory = Path.GetDirectoryName (result);
        string assemblyDir = Path.GetFileName (directory);
        directory = Path.GetDirectoryName (directory);
        string classDir = Path.GetFileName (directory);

        // On a path too shallow to have a grandparent folder, classDir is null, ToLower throws,
        // and the catch returns the input unchanged.
        if (classDir.ToLower() == "obj")
        {
          directory = Path.GetDirectoryName (directory);
          result = Path.Combine (directory, "bin");
          result = Path.Combine (result, assemblyDir);
          result = Path.Combine (result, assembly);

          if (!File.Exists (result))
          {
            result = Path.Combine (directory, "bin");
            result = Path.Combine (result, assembly);
          }
        }
      }
      catch
      {
        result = path;
      }

      return result;
    }

    private static void InitKnownFiles()
    {
      knownFiles.Add ("logicnp.eznamespaceextensions.dll");
      knownFiles.Add ("logicnp.ezshellextensions.dll");
      knownFiles.Add ("logicnp.ezshellextensions20.dll");
	   knownFiles.Add ("logicnp.propsheetextensionhelper.dll");
    }

    private static bool IsKnownFile (string assembly)
    {
      string asmName = Path.GetFileName (assembly);
      // Only the file name is compared, so a listed library is skipped from any directory.
      return knownFiles.Contains (asmName.ToLower());
    }

    [STAThread]
    static void Main(string[] args)
    {
      try
      {
        // Registered before any assembly is loaded, so dependency lookups during registration
        // reach the probe directories.
        AppDomain.CurrentDomain.AssemblyResolve += 
          new ResolveEventHandler (MyResolveEventHandler);

        ProcessArguments (args);
        InitKnownFiles();
        InitCodeBases ();

        // The process bitness decides which registry view receives the registration.
        Console.WriteLine ("Running as : " + (IntPtr.Size == 4 ? "32-bit" : "64-bit"));
        if (files.Count == 0)
        {
          Console.WriteLine ("ERROR : No files specified in commandline");
          return;
        }

        foreach (string file in files)
        {
          string aFile = file;
          Console.WriteLine ("\nProcessing file : " + aFile);
          // Skipped before the existence check, so a listed file is never reported as missing.
          if (IsKnownFile (aFile))
          {
            continue;
          }

          if (!File.Exists (aFile))
          {
            Console.WriteLine ("ERROR : File not found");
            continue;
          }

          if (!noFixup)
          {
            // The fixed-up path is not rechecked here; if it is missing, the load in
            // RegasmAssembly or UnRegasmAssembly fails and the error is printed.
            aFile = FixupPath (aFile);
          }

          if (install)
          {
            RegasmAssembly (aFile);
          }
          else
          {
            UnRegasmAssembly (aFile);
          }
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine ("Exception occurred while running!\n" + 
          ex.ToString());
      }
    }
  }
}
