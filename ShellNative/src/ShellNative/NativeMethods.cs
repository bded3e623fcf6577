namespace ShellNative {
	using System;
	using System.Runtime.InteropServices;
	
	///<summary>
	///user32's MENUITEMINFOW.
	///</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct MenuItemInfo {
		internal uint cbSize;
		internal uint fMask;
		internal uint fType;
		internal uint fState;
		internal uint wID;
		internal IntPtr hSubMenu;
		internal IntPtr hbmpChecked;
		internal IntPtr hbmpUnchecked;
		internal IntPtr dwItemData;
		internal IntPtr dwTypeData;
		internal uint cch;
		internal IntPtr hbmpItem;
	}
	
	///<summary>
	///comctl32's PROPSHEETHEADERW; each union is held in its first member.
	///</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct PropertySheetHeader {
		internal uint dwSize;
		internal uint dwFlags;
		internal IntPtr hwndParent;
		internal IntPtr hInstance;
		internal IntPtr hIcon;
		internal IntPtr pszCaption;
		internal uint nPages;
		internal IntPtr nStartPage;
		internal IntPtr phpage;
		internal IntPtr pfnCallback;
		internal IntPtr hbmWatermark;
		internal IntPtr hplWatermark;
		internal IntPtr hbmHeader;
	}
	
	internal class NativeMethods {
		internal const int E_NOTIMPL = unchecked((int)0x80004001);
		
		internal const int E_INSUFFICIENT_BUFFER = unchecked((int)0x8007007A);
		
		[DllImport("user32.dll", EntryPoint = "GetMenuItemInfoW", CharSet = CharSet.Unicode)]
		internal static extern bool GetMenuItemInfo(IntPtr hMenu, uint item, int fByPosition, ref MenuItemInfo lpmii);
		
		[DllImport("comctl32.dll", EntryPoint = "PropertySheetW", CharSet = CharSet.Unicode)]
		internal static extern IntPtr PropertySheet(ref PropertySheetHeader psh);
		
		///<summary>
		///Copies the text and its terminating null as UTF-16 into a buffer of bufferSize bytes, cut
		///to fit; returns the number of bytes copied.
		///</summary>
		internal static int CopyStringToBuffer(string s, IntPtr buffer, uint bufferSize) {
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(s + "\0");
			int count = (int)Math.Min((uint)bytes.Length, bufferSize);
			Marshal.Copy(bytes, 0, buffer, count);
			return count;
		}
		
		internal static nint OffsetPointer(nint ptr, int offset) {
			return ptr + offset;
		}
		
		internal unsafe static void CopyMemory(nint dest, nint src, int count) {
			Buffer.MemoryCopy((void*)src, (void*)dest, count, count);
		}
	}
}
