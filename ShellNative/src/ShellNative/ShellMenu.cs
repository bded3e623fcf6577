/*
 * Keeps the items added to a menu and gives each one a sequential command id. An item can then be
 * found by id, by index relative to idOffset, or by the submenu handle it owns.
 */
namespace ShellNative {
	using System;
	using System.Collections;
	using System.Runtime.InteropServices;
	using LogicNP.EZNamespaceExtensions;
	
	internal class ShellMenu {
		internal int idOffset;
		
		internal int nextId;
		
		internal IntPtr menuHandle;
		
		internal ArrayList items = new ArrayList();
		
		/// <summary>
		/// With idOffset 100, index 3 looks up id 103.
		/// </summary>
		internal ShellMenuItem FindItemByIndex(int index) {
			return this.FindItemById((index + idOffset));
		}
		
		internal ShellMenuItem FindItemById(int id) {
			for (int i = 0; (i < this.items.Count); i = (i + 1)) {
				ShellMenuItem lItem;
				lItem = this.items[i] as ShellMenuItem;
				if ((lItem.commandId == id)) {
					return lItem;
				}
			}
			return null;
		}
		
		internal void AddItem(ShellMenuItem item) {
			item.commandId = this.nextId;
			this.nextId = (this.nextId + 1);
			this.items.Add(item);
		}
		
		/// <summary>
		/// For each item, asks that item's owner menu for the entry with its command id and
		/// compares the hSubMenu returned; gives null when no item matches.
		/// </summary>
		internal ShellMenuItem FindItemByMenuHandle(IntPtr subMenu) {
			IEnumerator en;
			en = this.items.GetEnumerator();
			try {
				while (en.MoveNext()) {
					ShellMenuItem lItem;
					lItem = ((ShellMenuItem)(en.Current));
					MenuItemInfo lMII;
					lMII = new MenuItemInfo();
					lMII.cbSize = ((uint)(Marshal.SizeOf(lMII)));
					lMII.fMask = 4u;
					NativeMethods.GetMenuItemInfo(lItem.ownerMenu.menuHandle, ((uint)(lItem.commandId)), 0, ref lMII);
					if ((lMII.hSubMenu.Equals(subMenu))) {
						return lItem;
					}
				}
			}
			finally {
				System.IDisposable d = (en as System.IDisposable);
				if ((d != null)) {
					d.Dispose();
				}
			}
			return null;
		}
	}
}
