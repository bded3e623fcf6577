// Stand-in for the .NET Framework's RegistrationServices, the Windows host's COM registration,
// which Mono leaves unimplemented. The RegisterExtension programs compile it in, under the same
// name, only when not building on Windows. It writes each COM class's keys under HKCR\CLSID as
// regasm does and runs the assembly's register and unregister functions.
namespace System.Runtime.InteropServices
{
	using System.Collections.Generic;
	using System.Reflection;
	using Microsoft.Win32;

	internal class RegistrationServices
	{
		/// <summary>
		/// Registers each public, creatable class with a [Guid] that is not [ComVisible(false)], then
		/// runs its [ComRegisterFunction] methods; false when there is no such class.
		/// </summary>
		public bool RegisterAssembly(Assembly assembly, AssemblyRegistrationFlags flags)
		{
			List<Type> types = GetComClasses(assembly);
			foreach (Type type in types)
			{
				using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(ClassKey(type)))
				{
					key.SetValue("", type.FullName);
					using (RegistryKey server = key.CreateSubKey("InprocServer32"))
					{
						server.SetValue("", "mscoree.dll");
						server.SetValue("Class", type.FullName);
						server.SetValue("Assembly", assembly.FullName);
						server.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
						if ((flags & AssemblyRegistrationFlags.SetCodeBase) != 0)
							server.SetValue("CodeBase", assembly.CodeBase);
					}
				}
				CallFunctions(type, typeof(ComRegisterFunctionAttribute));
			}
			return types.Count > 0;
		}

		/// <summary>
		/// Runs the [ComUnregisterFunction] methods of each class that RegisterAssembly registers and
		/// deletes its keys; false when there is no such class.
		/// </summary>
		public bool UnregisterAssembly(Assembly assembly)
		{
			List<Type> types = GetComClasses(assembly);
			foreach (Type type in types)
			{
				CallFunctions(type, typeof(ComUnregisterFunctionAttribute));
				Registry.ClassesRoot.DeleteSubKeyTree(ClassKey(type), false);
			}
			return types.Count > 0;
		}

		static List<Type> GetComClasses(Assembly assembly)
		{
			List<Type> types = new List<Type>();
			foreach (Type type in assembly.GetExportedTypes())
			{
				ComVisibleAttribute visible = (ComVisibleAttribute)Attribute.GetCustomAttribute(type, typeof(ComVisibleAttribute), false);
				if (type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
					&& type.GetConstructor(Type.EmptyTypes) != null
					&& Attribute.IsDefined(type, typeof(GuidAttribute), false)
					&& (visible == null || visible.Value))
					types.Add(type);
			}
			return types;
		}

		static string ClassKey(Type type)
		{
			return @"CLSID\" + type.GUID.ToString("B").ToUpperInvariant();
		}

		/// <summary>Calls the static methods of the class and its bases that carry the attribute.</summary>
		static void CallFunctions(Type type, Type attribute)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.IsDefined(attribute, false))
						method.Invoke(null, new object[] { type });
				}
			}
		}
	}
}
