/*
 * Answers shell column queries for one item of one folder. Only text requests are handled, using
 * the string folder.GetItemText returns for that item. Every other request reports E_NOTIMPL, and
 * GetItems reports success without doing anything.
 */
namespace ShellNative {
	using System;
	using System.Runtime.InteropServices;
	using LogicNP.EZNamespaceExtensions;
	
	internal class ShellColumnProvider : IShellColumnHandler {
		private NSEItem item;
		
		private NSEFolder folder;
		
		internal ShellColumnProvider(NSEItem item, NSEFolder folder) : 
				base() {
			this.item = item;
			this.folder = folder;
		}
		
		int IShellColumnHandler.GetInfo(ColumnQueryFlags cFlags, ColumnRequestKind cId, IntPtr pColumn, IntPtr pBuffer, ref uint cBufferSize) {
			if ((cId == ColumnRequestKind.Text)) {
				string s;
				int size;
				s = folder.GetItemText(item);
				// Counts the bytes for the text plus its terminating null, two bytes per
				// character: "abc" needs (3 + 1) * 2 = 8.
				size = ((s.Length + 1) * ShellMemory.charSize);
				// A null buffer is only a size query, so the needed size is reported with result
				// 1.
				if ((pBuffer == System.IntPtr.Zero)) {
					cBufferSize = ((uint)(size));
					return 1;
				}
				// A short buffer is refused only under the strict-size flag; otherwise
				// CopyStringToBuffer receives the caller's size.
				if ((((cFlags & ColumnQueryFlags.StrictBufferSize) 
							!= 0) 
							&& (size > cBufferSize))) {
					cBufferSize = ((uint)(size));
					return NativeMethods.E_INSUFFICIENT_BUFFER;
				}
				NativeMethods.CopyStringToBuffer(s, pBuffer, cBufferSize);
				// A larger buffer has its reported size trimmed to the bytes actually needed.
				if ((size < cBufferSize)) {
					cBufferSize = ((uint)(size));
				}
				return 0;
			}
			return NativeMethods.E_NOTIMPL;
		}
		
		int IShellColumnHandler.GetItems(ColumnQueryFlags cFlags, IntPtr items, IntPtr count, IntPtr response) {
			return 0;
		}
		
		int IShellColumnHandler.GetValue(ColumnQueryFlags cFlags, ColumnIdentity columnId, IntPtr pVarientData, out IntPtr ppPipeDataItem) {
			ppPipeDataItem = IntPtr.Zero;
			return NativeMethods.E_NOTIMPL;
		}
		
		int IShellColumnHandler.GetData(ColumnQueryFlags cFlags, ColumnValueData data, IntPtr pVarientData, out IntPtr p, ref uint pcb) {
			p = System.IntPtr.Zero;
			pcb = 0;
			return NativeMethods.E_NOTIMPL;
		}
		
		int IShellColumnHandler.GetObject(ColumnQueryFlags cFlags, int index, IntPtr pUnknown, ref Guid iid, IntPtr piface) {
			return NativeMethods.E_NOTIMPL;
		}
	}
}
