/*
 * Unit tests for the native shell helpers. They cover NSEPropertySheet.Show with pages passed in
 * several numeric forms, and ShellColumnProvider's size-then-fill answer to text requests. They
 * also check how ShellMemory builds, copies and reads lists of length-prefixed entries in
 * unmanaged memory, and how ShellMenu numbers and finds items. Tests that allocate unmanaged
 * memory free it in finally blocks.
 */
using System;
using System.Runtime.InteropServices;
using LogicNP.EZNamespaceExtensions;
using ShellNative;
using Xunit;

namespace Tests
{
	public class NSEPropertySheetTests
	{
		[Fact]
		public void ShowsPagesGivenAsHandlesAndAnswersFalseWithoutPages()
		{
			var sheet = new NSEPropertySheet { Caption = "Sheet", Pages = new object[] { new IntPtr(0x1001), new IntPtr(0x1002) } };
			Assert.True(sheet.Show());
			// Int and long handles must work as well as IntPtr, and an empty page array makes Show
			// return false.
			sheet.Pages = new object[] { 0x1001, 0x1002L };
			Assert.True(sheet.Show());
			sheet.Pages = new object[0];
			Assert.False(sheet.Show());
		}
	}

	public class ShellColumnProviderTests
	{
		class Folder : NSEFolder
		{
			public override string GetItemText(NSEItem item)
			{
				return "Name";
			}
		}

		readonly IShellColumnHandler provider = new ShellColumnProvider(new NSEItem(), new Folder());

		[Fact]
		public void AnswersTheItemsTextAndTheSizeItNeeds()
		{
			uint size = 0;
			// With no buffer, size receives the bytes needed: "Name" is 4 UTF-16 characters plus a
			// terminator, so 5 × 2 = 10.
			Assert.Equal(1, provider.GetInfo(0, ColumnRequestKind.Text, IntPtr.Zero, IntPtr.Zero, ref size));
			Assert.Equal(10u, size);

			IntPtr buffer = Marshal.AllocHGlobal(64);
			try
			{
				size = 4;
				// A 4-byte buffer is below the 10 needed, so the call fails but still reports 10.
				Assert.Equal(NativeMethods.E_INSUFFICIENT_BUFFER, provider.GetInfo(ColumnQueryFlags.StrictBufferSize, ColumnRequestKind.Text, IntPtr.Zero, buffer, ref size));
				Assert.Equal(10u, size);

				size = 64;
				Assert.Equal(0, provider.GetInfo(ColumnQueryFlags.StrictBufferSize, ColumnRequestKind.Text, IntPtr.Zero, buffer, ref size));
				Assert.Equal(10u, size);
				Assert.Equal("Name", Marshal.PtrToStringUni(buffer));
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		[Fact]
		public void AnswersNotImplementedForOtherRequests()
		{
			uint size = 0;
			// Any kind other than Text, here 1, is refused.
			Assert.Equal(NativeMethods.E_NOTIMPL, provider.GetInfo(0, (ColumnRequestKind)1, IntPtr.Zero, IntPtr.Zero, ref size));
		}
	}

	public class ShellMemoryTests
	{
		[Fact]
		public void BuildsAndReadsItemLists()
		{
			// The expected bytes show the layout: each entry has a two-byte length that counts
			// itself ({1,2,3} gives 5,0,1,2,3 and {4} gives 3,0,4), and a list ends with 0,0.
			nint first = ShellMemory.AllocLengthPrefixedString(new byte[] { 1, 2, 3 });
			nint second = ShellMemory.AllocLengthPrefixedString(new byte[] { 4 });
			nint both = ShellMemory.ConcatenateStringLists(first, second);
			nint combined = ShellMemory.AllocCombinedList(ShellMemory.CopyMultiStringBytes(first), new nint[] { second });
			nint copy = ShellMemory.DuplicateStringList(both);
			// A zero first list yields a copy of the second alone, and two zero lists yield zero.
			nint onlySecond = ShellMemory.ConcatenateStringLists(IntPtr.Zero, second);
			try
			{
				byte[] expected = { 5, 0, 1, 2, 3, 3, 0, 4, 0, 0 };
				Assert.Equal(expected, ShellMemory.CopyMultiStringBytes(both));
				Assert.Equal(expected, ShellMemory.CopyMultiStringBytes(combined));
				Assert.Equal(expected, ShellMemory.CopyMultiStringBytes(copy));
				// The duplicate must be a separate allocation with the same bytes.
				Assert.NotEqual(both, copy);
				Assert.Equal(new byte[] { 3, 0, 4, 0, 0 }, ShellMemory.CopyMultiStringBytes(onlySecond));
				Assert.Equal((nint)0, ShellMemory.ConcatenateStringLists(IntPtr.Zero, IntPtr.Zero));

				Assert.Equal(2, ShellMemory.CountStrings(both));
				// Skipping the 5-byte first entry reaches the last one; a one-entry list's last
				// entry is the list itself.
				Assert.Equal(both + 5, ShellMemory.GetLastString(both));
				Assert.Equal(first, ShellMemory.GetLastString(first));
				Assert.Equal(new byte[] { 5, 0, 1, 2, 3 }, ShellMemory.CopyLengthPrefixedBytes(both));
				// The first call keeps the entry's length prefix and the second returns only its
				// data.
				Assert.Equal(new byte[] { 1, 2, 3 }, ShellMemory.CopyStringValueBytes(both));
			}
			finally
			{
				foreach (nint list in new[] { first, second, both, combined, copy, onlySecond })
					ShellMemory.Free(list);
			}
		}
	}

	public class ShellMenuTests
	{
		[Fact]
		public void NumbersAddedItemsAndFindsThem()
		{
			// Starting nextId at 10 gives the items 10, 11 and 12, so 13 finds nothing and index 2
			// is the third item.
			var menu = new ShellMenu { nextId = 10, idOffset = 10 };
			var items = new[] { new ShellMenuItem(), new ShellMenuItem(), new ShellMenuItem() };
			foreach (ShellMenuItem item in items)
				menu.AddItem(item);

			Assert.Equal(new[] { 10, 11, 12 }, Array.ConvertAll(items, item => item.commandId));
			Assert.Same(items[1], menu.FindItemById(11));
			Assert.Same(items[2], menu.FindItemByIndex(2));
			Assert.Null(menu.FindItemById(13));
		}
	}
}
