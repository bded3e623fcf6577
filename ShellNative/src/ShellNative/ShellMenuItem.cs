/*
 * Pairs a menu command identifier with the ShellMenu holding it.
 */
namespace ShellNative {
	
	internal class ShellMenuItem {
		internal int commandId;
		
		internal ShellMenu ownerMenu;
	}
}
