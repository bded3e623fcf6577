/*
 * Loads the assembly named in the first argument, creates the named type and calls its public
 * parameterless OnOpen method.
 */
using System;
using System.Reflection;

namespace LogicNP.EZShellExtensions
{
	class ControlPanelHelper
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Any failure ends silently, such as a missing argument, file, type or method.
			try
			{
				string strObjectInfo = args[0];
				// Expects "assemblyPath,typeName"; only the first two comma-separated parts are
				// read.
				string[] strObjectArray = strObjectInfo.Split(',');
				Assembly assembly = Assembly.LoadFrom(strObjectArray[0]);
				if(assembly != null)
				{

					Type objType = assembly.GetType(strObjectArray[1]);
					if(objType != null)
					{
						object obj = Activator.CreateInstance(objType);
						if(obj != null)
							objType.GetMethod("OnOpen").Invoke(obj, null);
					}
				}
			}
			catch
			{
			}
		}
	}
}
