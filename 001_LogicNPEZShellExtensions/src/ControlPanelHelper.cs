using System;
using System.Reflection;

namespace LogicNP.EZShellExtensions {
	
  class ControlPanelHelper {

    [STAThread]
    static void Main(string[] args) {

      try	{

        string[] s = args[0].Split(new Char [] {','});
        Assembly assembly = Assembly.LoadFrom(s[0]);
        Type type = assembly.GetType(s[1]);
        object type_object = Activator.CreateInstance(type);
        type.GetMethod("OnOpen").Invoke(type_object, null);
      }
      catch {
      }
    }
	}

}
