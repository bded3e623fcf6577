namespace LogicNP.EZNamespaceExtensions {
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using ShellNative;
	
	///<summary>
	///Represents a sheet of property pages to be displayed over a user interface.
	///</summary>
	public class NSEPropertySheet {
		private const uint PSH_PROPTITLE = 0x00000001;
	
		private const uint PSH_USEHICON = 0x00000002;
	
		internal string caption;
	
		internal Icon icon;
	
		internal object[] pages;
	
		internal IntPtr hwndParent;
	
		///<summary>
		///Gets or sets the caption of the property sheet.
		///</summary>
		public string Caption {
			get {
				return caption;
			}
			set {
				caption = value;
			}
		}
		
		///<summary>
		///Gets or sets the icon of the property sheet.
		///</summary>
		public Icon Icon {
			get {
				return icon;
			}
			set {
				icon = value;
			}
		}
		
		///<summary>
		///Gets or sets the handles of the property pages to display in the property sheet.
		///</summary>
		public object[] Pages {
			get {
				return pages;
			}
			set {
				pages = value;
			}
		}
		
		///<summary>
		///Gets or sets the window handle of the parent window of the property sheet.
		///</summary>
		public IntPtr HWndParent {
			get {
				return hwndParent;
			}
			set {
				hwndParent = value;
			}
		}
		
		internal IntPtr[] GetPageHandles() {
			System.Collections.ArrayList lItems;
			lItems = new System.Collections.ArrayList();
			foreach (object lPage in pages) {
				IntPtr lHandle = IntPtr.Zero;
				try {
					lHandle = lPage is IntPtr ? (IntPtr)lPage : new IntPtr(Convert.ToInt64(lPage));
				}
				catch {
					lHandle = IntPtr.Zero;
				}
				
				if (lHandle != IntPtr.Zero)
					lItems.Add(lHandle);
			}
			return (IntPtr[])lItems.ToArray(typeof(IntPtr));
		}
		
		///<summary>
		///Displays the property sheet.
		///</summary>
		///<returns>Returns true if the operation succeeded otherwise returns false.</returns>
		public bool Show() {
			try {
				IntPtr[] lPages;
				lPages = GetPageHandles();
				if (lPages.Length == 0)
					return false;
				
				unsafe {
					fixed (IntPtr* lPPages = &lPages[0]) {
						PropertySheetHeader lPSH = new PropertySheetHeader();
						lPSH.dwSize = (uint)Marshal.SizeOf(lPSH);
						lPSH.nPages = (uint)lPages.Length;
						lPSH.phpage = (IntPtr)lPPages;
						if (caption != null) {
							if (caption.Length > 0) {
								lPSH.dwFlags |= PSH_PROPTITLE;
								lPSH.pszCaption = Marshal.StringToCoTaskMemAuto(caption);
							}
						}
						if (icon != null) {
							lPSH.dwFlags |= PSH_USEHICON;
							lPSH.hIcon = icon.Handle;
						}
						lPSH.hwndParent = hwndParent;
						
						IntPtr lResult = NativeMethods.PropertySheet(ref lPSH);
						if (lPSH.pszCaption != IntPtr.Zero) {
							Marshal.FreeCoTaskMem(lPSH.pszCaption);
						}
						return (lResult.ToInt32() != -1);
					}
				}
			}
			catch {
			}
			return false;
		}
	}
}
