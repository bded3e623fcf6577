/*
 * Declares a flags enum, a request-kind enum, two empty structs and a five-method interface whose
 * calls take those values with raw pointers and return int status codes.
 */
namespace ShellNative {
	using System;
	
	[Flags]
	internal enum ColumnQueryFlags : uint {
		StrictBufferSize = 0x1,
	}
	
	internal enum ColumnRequestKind {
		Text,
	}
	
	internal struct ColumnIdentity {
	}
	
	internal struct ColumnValueData {
	}
	
	internal interface IShellColumnHandler {
		/// <summary>
		/// cBufferSize is passed by reference, so the callee reads it and may write a new size
		/// back.
		/// </summary>
		int GetInfo(ColumnQueryFlags cFlags, ColumnRequestKind cId, IntPtr pColumn, IntPtr pBuffer, ref uint cBufferSize);
		
		int GetItems(ColumnQueryFlags cFlags, IntPtr items, IntPtr count, IntPtr response);
		
		int GetValue(ColumnQueryFlags cFlags, ColumnIdentity columnId, IntPtr pVarientData, out IntPtr ppPipeDataItem);
		
		int GetData(ColumnQueryFlags cFlags, ColumnValueData data, IntPtr pVarientData, out IntPtr p, ref uint pcb);
		
		int GetObject(ColumnQueryFlags cFlags, int index, IntPtr pUnknown, ref Guid iid, IntPtr piface);
	}
}
