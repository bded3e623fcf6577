/*
 * Builds, walks and copies lists held in CoTaskMem memory. Each entry starts with a 16-bit byte
 * count that includes the count itself, and a 16-bit zero ends the list. NextItem, IsEndOfList and
 * ReadUInt16 walk the lists, and GetListByteLength sizes them for the allocating methods. Any
 * non-zero pointer returned by the Alloc, Concatenate or Duplicate methods is a new block that the
 * caller releases with Free.
 */
namespace ShellNative {
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	internal class ShellMemory {
	
		[System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "SHGetMalloc")]
		private static extern int SHGetMalloc(out nint malloc);
	
		/// <summary>
		/// Two bytes, the width of every count field and of the terminator.
		/// </summary>
		internal static int charSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ushort));
	
		internal static void Free(nint ptr) {
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
		}
		
		/// <summary>
		/// Throws OutOfMemoryException instead of returning a zero pointer.
		/// </summary>
		internal static nint Allocate(int size) {
			nint val;
			val = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(size);
			if (val == System.IntPtr.Zero) {
				throw new System.OutOfMemoryException();
			}
			return val;
		}
		
		/// <summary>
		/// The prefix is treated as a whole list, so its trailing 2-byte terminator is dropped, and
		/// each item adds only its first entry. A 10-byte prefix with items of 6 and 4 bytes gives
		/// 2 + 8 + 6 + 4 = 20 bytes.
		/// </summary>
		internal static nint AllocCombinedList(byte[] prefix, nint[] items) {
			int size;
			size = charSize;
			if ((prefix != null)) {
				size = (size + (prefix.Length - charSize));
			}
			nint val;
			nint itemId;
			nint pMem;
			nint pItem;
			int cbItem;
			if (((items != null) 
						&& (items.Length > 0))) {
				for (int i = 0; (i < items.Length); i = (i + 1)) {
					itemId = items[i];
					size = (size + ReadUInt16(itemId));
				}
			}
			val = Allocate(size);
			pMem = val;
			if ((prefix != null)) {
				System.Runtime.InteropServices.Marshal.Copy(prefix, 0, pMem, (prefix.Length - charSize));
				pMem = NativeMethods.OffsetPointer(pMem, (prefix.Length - charSize));
			}
			if (((items != null) 
						&& (items.Length > 0))) {
				for (int i = 0; (i < items.Length); i = (i + 1)) {
					pItem = items[i];
					cbItem = ReadUInt16(pItem);
					NativeMethods.CopyMemory(pMem, pItem, cbItem);
					pMem = NativeMethods.OffsetPointer(pMem, cbItem);
				}
			}
			System.Runtime.InteropServices.Marshal.WriteInt16(pMem, 0);
			return val;
		}
		
		/// <summary>
		/// Wraps the bytes as a one-entry list: a count of data.Length + 2, then the data, then the
		/// terminator. Six data bytes give a 10-byte block with count 8; null data gives a zero
		/// pointer.
		/// </summary>
		internal unsafe static nint AllocLengthPrefixedString(byte[] data) {
			nint val;
			nint pMem;
			if ((data == null)) {
				return System.IntPtr.Zero;
			}
			val = Allocate(((charSize * 2) 
							+ data.Length));
			pMem = val;
			*((ushort*)(void*)(pMem)) = ((ushort)((data.Length 
							+ charSize)));
			pMem = (pMem + charSize);
			System.Runtime.InteropServices.Marshal.Copy(data, 0, pMem, data.Length);
			pMem = (pMem + data.Length);
			*((short*)(void*)(pMem)) = 0;
			return val;
		}
		
		internal static int CountStrings(nint list) {
			if ((list == System.IntPtr.Zero)) {
				return 0;
			}
			int count;
			count = 0;
			while (!IsEndOfList(list)) {
				list = NextItem(list);
				count = (count + 1);
			}
			return count;
		}
		
		/// <summary>
		/// For an empty list, the zero count leaves NextItem in place, so the terminator itself is
		/// returned.
		/// </summary>
		internal static nint GetLastString(nint list) {
			nint pNext;
			if ((list == System.IntPtr.Zero)) {
				return System.IntPtr.Zero;
			}
			pNext = NextItem(list);
			while (!IsEndOfList(pNext)) {
				list = pNext;
				pNext = NextItem(list);
			}
			return list;
		}
		
		internal static byte[] CopyMultiStringBytes(nint list) {
			if ((list == System.IntPtr.Zero)) {
				return null;
			}
			int cbSize;
			cbSize = GetListByteLength(list);
			if ((cbSize <= 0)) {
				return null;
			}
			byte[] Buffer;
			Buffer = new byte[cbSize];
			System.Runtime.InteropServices.Marshal.Copy(list, Buffer, 0, cbSize);
			return Buffer;
		}
		
		/// <summary>
		/// Copies only the first entry, count field included, without the terminator; an empty list
		/// gives null.
		/// </summary>
		internal static byte[] CopyLengthPrefixedBytes(nint list) {
			if ((list == System.IntPtr.Zero)) {
				return null;
			}
			int cbSize;
			cbSize = ReadUInt16(list);
			if ((cbSize <= 0)) {
				return null;
			}
			byte[] Buffer;
			Buffer = new byte[cbSize];
			System.Runtime.InteropServices.Marshal.Copy(list, Buffer, 0, cbSize);
			return Buffer;
		}
		
		/// <summary>
		/// Copies the first entry's payload without its count field; an empty list or an entry with
		/// no payload gives null.
		/// </summary>
		internal static byte[] CopyStringValueBytes(nint list) {
			if ((list == System.IntPtr.Zero)) {
				return null;
			}
			if (IsEndOfList(list)) {
				return null;
			}
			int cbSize;
			cbSize = GetValueLength(list);
			if ((cbSize <= 0)) {
				return null;
			}
			byte[] Buffer;
			Buffer = new byte[cbSize];
			System.Runtime.InteropServices.Marshal.Copy((list + charSize), Buffer, 0, cbSize);
			return Buffer;
		}
		
		/// <summary>
		/// The result holds one terminator, so lists of 12 and 8 bytes give 18. If only one list is
		/// non-zero, it is duplicated, so the result is still a new block.
		/// </summary>
		internal static nint ConcatenateStringLists(nint first, nint second) {
			if ((first == System.IntPtr.Zero)) {
				if ((second == System.IntPtr.Zero)) {
					return System.IntPtr.Zero;
				}
			}
			if ((first == System.IntPtr.Zero)) {
				return DuplicateStringList(second);
			}
			if ((second == System.IntPtr.Zero)) {
				return DuplicateStringList(first);
			}
			int cb1;
			int cb2;
			nint val;
			nint pTmp;
			cb1 = GetListByteLength(first);
			cb2 = GetListByteLength(second);
			val = Allocate(((cb1 + cb2) 
							- charSize));
			pTmp = val;
			NativeMethods.CopyMemory(pTmp, first, (cb1 
							- charSize));
			pTmp = NativeMethods.OffsetPointer(pTmp, (cb1 
						- charSize));
			NativeMethods.CopyMemory(pTmp, second, cb2);
			pTmp = NativeMethods.OffsetPointer(pTmp, (cb2 - charSize));
			System.Runtime.InteropServices.Marshal.WriteInt16(pTmp, 0);
			return val;
		}
		
		internal static nint DuplicateStringList(nint list) {
			if ((list == System.IntPtr.Zero)) {
				return System.IntPtr.Zero;
			}
			nint val;
			int cb;
			cb = GetListByteLength(list);
			val = Allocate(cb);
			NativeMethods.CopyMemory(val, list, cb);
			return val;
		}
		
		internal unsafe static bool IsEndOfList(nint item) {
			return (*((ushort*)(void*)(item)) == 0);
		}
		
		internal static int GetValueLength(nint list) {
			int cb;
			cb = ReadUInt16(list);
			cb = (cb - charSize);
			return cb;
		}
		
		internal unsafe static int ReadUInt16(nint list) {
			return *((ushort*)(void*)(list));
		}
		
		internal static nint NextItem(nint list) {
			return (list + ReadUInt16(list));
		}
		
		/// <summary>
		/// Entries of 8 and 6 bytes give 8 + 6 + 2 = 16; a zero pointer gives 0.
		/// </summary>
		internal static int GetListByteLength(nint list) {
			if ((list == System.IntPtr.Zero)) {
				return 0;
			}
			int size;
			nint pItem;
			size = charSize;
			pItem = list;
			while (!IsEndOfList(pItem)) {
				size = (size + ReadUInt16(pItem));
				pItem = NextItem(pItem);
			}
			return size;
		}
	}
}
