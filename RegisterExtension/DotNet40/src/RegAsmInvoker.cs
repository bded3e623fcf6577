/*
 * Registers or unregisters .NET assemblies for COM interop from the command line, working in the
 * current process. Main hooks assembly resolution, parses the arguments into static fields, fills
 * the skip list and the search directories, then handles each listed file in order. The search
 * directories are the folders of the listed files plus two install folders read from the current
 * user's registry, and the resolve handler probes them for missing dependencies. Unless -nofixup
 * is given, a path under obj\<config> is redirected to the matching bin folder before loading.
 * ProcessArguments must run before InitCodeBases, because the directories are derived from the
 * parsed files.
 */
namespace RegisterExtension
{
    using System;
    using System.IO;
    using System.Security;
    using System.Reflection;
    using Microsoft.Win32;
    using System.Windows.Forms;
    using System.Collections.Specialized;
    using System.Runtime.InteropServices;

    internal class RegAsmInvoker
    {
        /// <summary>
        /// Full paths of the assemblies to process; bare file names are resolved against the
        /// startup folder.
        /// </summary>
        private static StringCollection files = new StringCollection();
        /// <summary>
        /// Distinct folders probed by MyResolveEventHandler, in insertion order.
        /// </summary>
        private static StringCollection codeBases = new StringCollection();
        /// <summary>
        /// Lower-case file names that Main skips instead of registering.
        /// </summary>
        private static StringCollection knownFiles = new StringCollection();
        private static StringCollection typesToRegister = new StringCollection();

        private static bool install;
        /// <summary>
        /// ProcessArguments sets this to true and no argument clears it, so registration always
        /// passes SetCodeBase.
        /// </summary>
        private static bool useCodeBase;
        private static bool noFixup;

        private static void RegasmAssembly(string assembly)
        {
            try
            {
                RegistrationServices rs = new RegistrationServices();
                Assembly myAssembly = Assembly.LoadFrom(assembly);
                try
                {
                    // Reading every custom attribute loads the attribute types, which may raise
                    // resolve events for dependencies; any failure is ignored so registration
                    // still goes ahead.
                    myAssembly.GetCustomAttributes(true);
                }
                catch { }
                // SetCodeBase records the assembly's file location with its COM entries, so COM
                // can load it from that folder.
                AssemblyRegistrationFlags flags = useCodeBase ?
                    AssemblyRegistrationFlags.SetCodeBase : AssemblyRegistrationFlags.None;
                // A false result means registration did not succeed, which is reported separately
                // from an exception.
                bool ret = rs.RegisterAssembly(myAssembly, flags);
                if (ret)
                    Console.WriteLine("Assembly registered for COM Interop");
                else
                    Console.WriteLine("COM Interop registeration of assembly failed!");
            }
            catch (Exception ex)
            {
                Console.WriteLine("COM Interop registeration of assembly failed!" + ex.ToString());
            }
        }

        private static void UnRegasmAssembly(string assembly)
        {
            try
            {
                RegistrationServices rs = new RegistrationServices();
                Assembly myAssembly = Assembly.LoadFrom(assembly);
                bool ret = rs.UnregisterAssembly(myAssembly);
                if (ret)
                    Console.WriteLine("Assembly unregistered from COM Interop");
                else
                    Console.WriteLine("COM Interop unregisteration of assembly failed!");
            }
            catch (Exception ex)
            {
                Console.WriteLine("COM Interop unregisteration of assembly failed!" + ex.ToString());
            }
        }

        private static Assembly MyResolveEventHandler(object sender, ResolveEventArgs e)
        {
            Assembly asm = null;
            string name = e.Name;
            string[] pieces = name.Split(new char[] {','});
            string dllName = pieces[0] + ".dll";
            foreach (string codeBase in codeBases)
            {
                string path = Path.Combine(codeBase, dllName);
                try
                {
                    if (File.Exists(path))
                        asm = Assembly.LoadFrom(path);
                }
                catch {}
                if (asm != null)
                    return asm;
            }
            return null;
        }

        /// <summary>
        /// Returns the InstallDir string from a per-user registry key, or null when the key is
        /// missing or the value is not a string.
        /// </summary>
        private static string GetEZNSEInstallDir()
        {
            string installDir = null;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(
                @"SOFTWARE\DrabeTor\EZNamespaceExtensions.Net"))
            {
                if (key != null)
                {
                    installDir = key.GetValue("InstallDir") as String;
                }
            }
            return installDir;
        }

        private static string GetEZSEInstallDir()
        {
            string installDir = null;

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(
                @"SOFTWARE\DrabeTor\EZShellExtensions.Net"))
            {
                if (key != null)
                {
                    installDir = key.GetValue("InstallDir") as String;
                }
            }
            return installDir;
        }

        /// <summary>
        /// Adds the folders of the listed files first, then the two install folders, skipping exact
        /// duplicates.
        /// </summary>
        private static void InitCodeBases()
        {
            foreach (string file in files)
            {
                string codeBase = Path.GetDirectoryName(file);
                if (!codeBases.Contains(codeBase))
                    codeBases.Add(codeBase);
            }
            
            string dir = GetEZNSEInstallDir();
            if (dir != null && !codeBases.Contains(dir))
                codeBases.Add(dir);
            dir = GetEZSEInstallDir();
            if (dir != null && !codeBases.Contains(dir))
                codeBases.Add(dir);
        }

        private static void ProcessArguments(string[] args)
        {
            // Defaults are reset on each call: install, code base on, fix-up on.
            useCodeBase = true;
            install = true;
            noFixup = false;

            foreach (string arg in args)
            {
                if (arg == null || arg == String.Empty)
                    continue;
                // Switches are matched case-insensitively; when both -i and -u appear, the later
                // one wins.
                string s = arg.ToLower();

                if (s == "-i")
                    install = true;
                else if (s == "-u")
                    install = false;
                else if (s == "-nofixup")
                    noFixup = true;
                else if (s.StartsWith("types="))
                {
                    // The type list is cut from the original argument, not the lowered copy, so
                    // type names keep their case. Empty segments, such as after a trailing ';',
                    // are added as empty strings.
                    s = arg.Substring(6);
                    string[] types = s.Split(new char[] {';'});
                    foreach (string type in types)
                        typesToRegister.Add(type);
	                // Each types= argument appends to the same collection and stores it again in
	                // the app domain data under "TypesToRegister".
	                AppDomain.CurrentDomain.SetData("TypesToRegister", typesToRegister);
                }
                else
                {
                    // Any other argument is a file path. A bare name yields an empty directory and
                    // is placed in the folder of the running executable, not the working
                    // directory; a relative path with folders is kept as given.
                    string directoryName = Path.GetDirectoryName(arg);
                    // if its a relative path let us recalculate file path 
                    if (directoryName == null || directoryName == String.Empty)
                    {
                        string file = Path.Combine(Application.StartupPath, arg);
                        files.Add(file);
                    }
                    else
                        files.Add(arg);
                }
            }
        }

        /// <summary>
        /// Maps C:\Proj\obj\Debug\Ext.dll to C:\Proj\bin\Debug\Ext.dll, or to C:\Proj\bin\Ext.dll
        /// when the first does not exist; the fallback is returned without its own existence check.
        /// Paths not two levels under an "obj" folder come back unchanged.
        /// </summary>
        private static string FixupPath(string path)
        {
            string newPath = path;
            try 
            {
                string fileName = Path.GetFileName(newPath);
                string directoryName = Path.GetDirectoryName(newPath);
                string buildConfiguration = Path.GetFileName(directoryName);
                directoryName = Path.GetDirectoryName(directoryName);

                string lastDir = Path.GetFileName(directoryName);
                if (lastDir.ToLower() == "obj") 
                {
                    directoryName = Path.GetDirectoryName(directoryName);
                    newPath = Path.Combine(directoryName, "bin");
                    newPath = Path.Combine(newPath, buildConfiguration);
                    newPath = Path.Combine(newPath, fileName);
                    if (!File.Exists(newPath)) 
                    {
                        newPath = Path.Combine(directoryName, "bin");
                        newPath = Path.Combine(newPath, fileName);
                    }
                }
            }
            catch 
            {
                newPath = path;
            }
            return newPath;
        }

        private static void InitKnownFiles()
        {
            // Four library file names, stored lower case so IsKnownFile can compare after
            // lowering.
            knownFiles.Add("logicnp.eznamespaceextensions.dll");
            knownFiles.Add("logicnp.ezshellextensions.dll");
            knownFiles.Add("logicnp.ezshellextensions20.dll");
            knownFiles.Add("logicnp.propsheetextensionhelper.dll");
        }

        private static bool IsKnownFile(string assembly)
        {
            string name = Path.GetFileName(assembly);
            return (knownFiles.Contains(name.ToLower()));
        }
        
        [STAThread]
        static void Main(string[] args) 
        {
            try
            {
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // The handler is attached before any assembly is loaded, so every later load can
                // probe the code bases.
                currentDomain.AssemblyResolve += new ResolveEventHandler(MyResolveEventHandler);

                ProcessArguments(args);

                InitKnownFiles();

                InitCodeBases();

                // Pointer size shows whether the process is 32- or 64-bit, which decides the
                // registry view that receives the COM entries.
                Console.WriteLine("Running as : " + (IntPtr.Size==4?"32-bit":"64-bit"));

                if (files.Count == 0)
                {
                    Console.WriteLine("ERROR : No files specified in commandline");
                    return;
                }

                foreach (string file in files)
                {
                    string assembly = file;

                    Console.WriteLine("\nProcessing file : " + assembly);

                    // Skip-list files are skipped after the "Processing file" line, with no
                    // further message.
                    if (IsKnownFile(assembly))
                        continue;

                    // Existence is checked on the path as given, before any obj-to-bin fix-up.
                    if (!File.Exists(assembly))
                    {
                        Console.WriteLine("ERROR : File not found");
                        continue;
                    }

                    if (!noFixup)
                        assembly = FixupPath(assembly);

                    if (install)
                        RegasmAssembly(assembly);
                    else
                        UnRegasmAssembly(assembly);
                }
            }
            catch (Exception ex)
            {
                // Failures inside the per-file methods are caught there; this catches errors from
                // setup and the loop itself.
                Console.WriteLine("Exception occurred while running!\n" + ex.ToString());
            }
        }
    }
}
