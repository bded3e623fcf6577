/*
 * Declares managed views of native COM interfaces, plus the fixed-layout structs and enums passed
 * through them, so the runtime can build call stubs from each declaration. Each interface is found
 * through QueryInterface by its Guid, derives directly from IUnknown, and maps its methods to
 * vtable slots in declaration order. Most methods use PreserveSig, so they return the native
 * HRESULT as an int that callers must test. The few methods without it let the runtime turn a
 * failing HRESULT into an exception. Pointer parameters need unsafe callers that supply the
 * storage themselves.
 */
namespace ShellNative
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout keeps the fields in the order written. Two ints make an 8-byte block with
    /// Minimum at offset 0 and Maximum at offset 4, so swapping the fields changes what native code
    /// reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    internal struct IntRange
    {
        internal int Minimum;
        internal int Maximum;
    }

    [Guid("BB2E617C-0920-11d1-9A0B-00C04FC2D6C1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IRequestProcessor
    {
        /// <summary>
        /// The HRESULT comes back as an int and is not converted. request is passed by reference,
        /// so the callee reads it and may rewrite it in place. handle is both input and output, so
        /// it needs a defined value before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Execute(IntPtr target, 
                    uint command, 
                    IntPtr options, 
                    ref BindingRequest request, 
                    int mode, 
                    ref int handle);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Validate(IntPtr context);
    }

    /// <summary>
    /// Slot positions follow the declaration order below, after the three IUnknown slots.
    /// Inserting, removing or reordering any method, even one that is never called, shifts every
    /// later call onto the wrong native function.
    /// </summary>
    [Guid("1af3a467-214f-4298-908e-06b03e0b39f9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IDataSession
    {
        /// <summary>
        /// count must point at writable storage for one uint, such as the address of a local in an
        /// unsafe block. The value written there is meaningful only when the returned HRESULT
        /// signals success.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetCount([Out]uint* count);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RemoveEntry(uint entry);
        /// <summary>
        /// result receives a raw interface pointer for riid. Under COM reference rules the caller
        /// owns that reference and must release it, for example with Marshal.Release, once it is
        /// done.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int OpenByGuid(ref Guid riid, 
                    [Out]IntPtr* result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetSlot(int slot, IntPtr value);
        /// <summary>
        /// value has no Out attribute but is a raw pointer, so the callee still writes through the
        /// address supplied. It must therefore point at valid int storage.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetFlags(uint index, int* value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int OpenSlot(uint index, ref Guid riid, 
                    [Out]IntPtr* result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetTotal([Out]int* value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetActive([Out]int* value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Connect(IntPtr source, IntPtr target);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Disconnect(IntPtr target);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Detach(IntPtr target);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Flush();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetLimit(int kind, uint flags);
        /// <summary>
        /// items must point at caller-allocated storage for at least count IntPtr elements. Nothing
        /// on the managed side checks that length against count.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int ReadBatch(
                    uint count, 
                    IntPtr* items, 
                    IntPtr buffer, uint flags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Seek(IntPtr position, int origin);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CopyTo(IntPtr copySource, IntPtr copyTarget);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Merge(IntPtr source, IntPtr other, IntPtr output);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Intersect(IntPtr source, IntPtr other, IntPtr intersection);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Append(IntPtr source, IntPtr item);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Prepend(IntPtr source, IntPtr item);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Rename(int entryIndex, string name);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Resize(uint size, uint flags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Lock(IntPtr handle);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Unlock(IntPtr lockHandle);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Write(IntPtr buffer, int length);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Read(IntPtr buffer, int length);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OpenWithKey(int kind, ref Guid riid, IntPtr result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Scan(int start, int end, IntPtr value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip(int start, IntPtr value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Peek(int offset, IntPtr buffer);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Bind(IntPtr source, IntPtr handle);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Close(IntPtr session);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Compare(int left, int right);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Swap(IntPtr first, IntPtr second);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Wait(uint timeout);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Commit(IntPtr changes);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Cancel(int reason);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Reset();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Refresh();
    }

    /// <summary>
    /// Two uints laid out back to back take 8 bytes with no padding. The unsigned type carries
    /// values above int.MaxValue without a sign change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    internal struct IdRange
    {
        public uint Low;
        public uint High;
    }

    /// <summary>
    /// Six ints with no padding make a 24-byte block, from FirstValue at offset 0 to SixthValue at
    /// offset 20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    internal struct MetricBlock
    {
        internal int FirstValue;
        internal int SecondValue;
        internal int ThirdValue;
        internal int FourthValue;
        internal int FifthValue;
        internal int SixthValue;
    }

    /// <summary>
    /// Same 24-byte shape as MetricBlock, with Width at offset 0 and Margin at offset 20. Field
    /// order is the contract with native code.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    internal struct SizeRecord
    {
        internal int Width;
        internal int Height;
        internal int Depth;
        internal int Stride;
        internal int Pitch;
        internal int Margin;
    }

    /// <summary>
    /// Pack=8 lets the IntPtr fields align to their own size. On 64-bit, the three uints fill
    /// offsets 0 to 11, four padding bytes follow, BaseAddress sits at 16, EndAddress at 24, and
    /// the total size is 32. On 32-bit there is no padding: BaseAddress sits at 12, EndAddress at
    /// 16, and the total size is 20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    internal struct ResourceInfo
    {
        internal uint Identifier;
        internal uint Length;
        internal uint Capacity;
        internal IntPtr BaseAddress;
        internal IntPtr EndAddress;
    }

    /// <summary>
    /// Only three methods are declared, and they take the first three slots after IUnknown in this
    /// order. Renaming them is harmless, but reordering them is not.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214E4-0000-0000-C000-000000000046"), ComImport]
    internal interface IRenderTarget
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Render(IntPtr handle, int position, int firstId, int lastId, uint options);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Dismiss(IntPtr info);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Paint(IntPtr id, int type, IntPtr reserved, IntPtr buffer, int size);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("7d688a70-c613-11d0-999b-00c04fd655e1")]
    internal interface IStreamCounter
    {
        /// <summary>
        /// The out int is written straight into the caller's variable. Its content should be used
        /// only when the returned HRESULT signals success.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSize(IntPtr source, out int value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetOffset(IntPtr source, out int value);
    }

    [ComImport, Guid("a3b14589-9174-49a8-89a3-06a1ae2b9ba7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IObjectCache
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Attach(IntPtr handle, uint flags);
        /// <summary>
        /// SizeParamIndex=0 ties the array's element count to the count argument, so count should
        /// equal handles.Length.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReadHandles(int count, 
                    [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] IntPtr[] handles, 
                    IntPtr context);
        /// <summary>
        /// value is passed by reference, so the callee can read it and write it back in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Lookup(int id, ref ValueHandle value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Register(CacheItem item, int first, int second);
    }

    /// <summary>
    /// The underlying type is a 32-bit int and every member has an explicit number. Renumbering
    /// changes the meaning of any value already stored or exchanged.
    /// </summary>
    internal enum WorkState : int
    {
        Idle = 0,
        Busy = 1,
        Paused = 2,
        Closed = 3,
        Faulted = 4,
    }

    [ComImport, Guid("64961751-0835-43c0-8ffe-d57686530e64"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IObjectBinder
    {
        /// <summary>
        /// result is a caller-supplied slot that receives an interface pointer for riid. The caller
        /// owns the returned reference and releases it after a successful call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetObject(IntPtr source, ref Guid riid, IntPtr* result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int BindByIdentifier(ref Guid identifier, ref Guid riid, IntPtr* result);
    }

    [ComImport, Guid("00000121-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ILinkControl
    {
        /// <summary>
        /// MarshalAs U4 sends the int as an unsigned 32-bit value with the same bits. A negative
        /// argument such as -1 therefore arrives natively as 0xFFFFFFFF.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetMode(int mode, [In][MarshalAs(UnmanagedType.U4)] int value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetLevel([In][MarshalAs(UnmanagedType.U4)] int level);
    }

    /// <summary>
    /// Only the first two methods keep PreserveSig. The rest return void and let the runtime raise
    /// a COMException when the native HRESULT signals failure, so calls to them need exception
    /// handling rather than result checks.
    /// </summary>
    [ComImport, Guid("0000000c-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IByteStream
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReadAt(IntPtr buffer, int count, 
                    IntPtr bytesRead);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int WriteAt(IntPtr buffer, int count, 
                    IntPtr bytesWritten);
        /// <summary>
        /// newPosition is a raw pointer the callee may write the resulting position through.
        /// Failure surfaces as an exception rather than a return value.
        /// </summary>
        void Reposition(long offset, int origin, IntPtr newPosition);
        void SetLength(long length);
        /// <summary>
        /// destination is passed as a managed interface reference, so the runtime hands native code
        /// the matching interface pointer for that object.
        /// </summary>
        void CopyBytes(IByteStream destination, 
                    long count, IntPtr bytesRead, IntPtr bytesWritten);
        void Commit(int commitFlags);
        void Revert();
        void LockRegion(long offset, long count, int lockType);
        void UnlockRegion(long offset, long count, int lockType);
        /// <summary>
        /// The runtime fills the whole STATSTG on return. A failing HRESULT throws before stat can
        /// be used.
        /// </summary>
        void Stat(
                    out System.Runtime.InteropServices.STATSTG stat, int statFlag);
        void Clone(out StreamHandle clone);
    }

    [ComImport, Guid("a08ce4d0-fa25-44ab-b57c-c7b1c323e0b9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INodeNavigator
    {
        /// <summary>
        /// store is passed as a managed interface reference and child is a caller-supplied slot.
        /// Test the returned HRESULT before reading the slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetChild(INodeStore store, [Out]IntPtr* child);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetParent(INodeStore store, 
                    [Out]IntPtr* parent);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetSibling(INodeStore store, [Out]IntPtr* sibling);
        /// <summary>
        /// identity must point at 16 bytes of writable storage, such as the address of a local
        /// Guid.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetIdentity(Guid* identity);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetAttribute(INodeStore store, int attribute, [Out]int* value);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetOwner(INodeStore store, IntPtr owner);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetCount([Out]int* count);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetRoot([Out]IntPtr* root);
    }

    /// <summary>
    /// As with the other interfaces, method order fixes the native slot each call reaches.
    /// </summary>
    [Guid("b63ea76d-1f85-456f-a19c-48159efa858b"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INodeStore
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OpenPair(IntPtr owner, ref Guid service, ref Guid riid, IntPtr result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OpenById(int length, ref Guid riid, IntPtr result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OpenNode(IntPtr node, ref Guid riid, IntPtr result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CreateEntry(int kind, 
                    int flags, IntPtr result);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        unsafe int GetHandle([Out]uint* handle);
        /// <summary>
        /// info is passed by reference, so the callee fills or updates the caller's struct in
        /// place.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int FetchInfo(uint index, ref StorageInfo info);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Remove(IntPtr node);
    }

    /// <summary>
    /// Explicit int values, starting from Default at 0, fix each member's number independently of
    /// declaration order.
    /// </summary>
    internal enum ApplyMode : int
    {
        Default = 0,
        Append = 1,
        Replace = 2,
    }
}

namespace ShellNative
{
    internal struct BindingRequest
    {
    }

    internal struct ValueHandle
    {
    }

    internal struct CacheItem
    {
    }

    internal struct StreamHandle
    {
    }

    internal struct StorageInfo
    {
    }
}
