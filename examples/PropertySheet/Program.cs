using System;
using LogicNP.EZNamespaceExtensions;

// Shows a property sheet of two pages given as handles, and prints Show()'s answer.
class Program
{
	static void Main()
	{
		NSEPropertySheet sheet = new NSEPropertySheet();
		sheet.Caption = "Example";
		sheet.Pages = new object[] { new IntPtr(0x1001), new IntPtr(0x1002) };
		Console.WriteLine("Show() answered " + sheet.Show());
	}
}
