/*
 * Value types laid out for native interop. Strings marshal as pointers to UTF-16 text, and byte
 * arrays marked ByValArray marshal as 16 inline bytes. Field order and field types fix the native
 * layout, so reordering or retyping a field changes what the native side reads.
 */
namespace DraraVex
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Flags come first, followed by a pointer-sized field that carries Name as UTF-16 text.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct NativeStringRecord
	{
		internal uint Flags;
		[MarshalAs(UnmanagedType.LPWStr)]  internal string Name;
	}

	/// <summary>
	/// These are bit values meant to be ORed together; LUP_RETURN_ALL 0xff0 is the union of every
	/// LUP_RETURN_ bit from 0x10 to 0x800.
	/// </summary>
	internal enum AccessFlags
	{
		LUP_DEEP = 1,
		LUP_CONTAINERS = 2,
		LUP_NOCONTAINERS = 4,
		LUP_NEAREST = 8,
		LUP_RETURN_NAME = 0x10,
		LUP_RETURN_TYPE = 0x20,
		LUP_RETURN_VERSION = 0x40,
		LUP_RETURN_COMMENT = 0x80,
		LUP_RETURN_ADDR = 0x100,
		LUP_RETURN_BLOB = 0x200,
		LUP_RETURN_ALIASES = 0x400,
		LUP_RETURN_QUERY_STRING = 0x800,
		LUP_RETURN_ALL = 0xff0,
		LUP_RES_SERVICE = 0x8000,
		LUP_FLUSHCACHE = 0x1000,
		LUP_FLUSHPREVIOUS = 0x2000
	}

	internal struct EndpointPair
	{
		public SocketAddress First;
		public SocketAddress Second;
		public int Width;
		public int Height;
	}

	/// <summary>
	/// Explicit layout places Value at offset 0, so the struct is 8 bytes that can be read as one
	/// unsigned integer.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct RawValue
	{
		[FieldOffset(0)]
		internal ulong Value;
	}

	internal struct Coordinates
	{
		public int X;
		public int Y;
	}

	/// <summary>
	/// Pack=1 removes padding, so Address follows AddressFamily directly at offset 2 and the
	/// record is 2+8+16+4 = 30 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct DeviceRecord
	{
		public ushort AddressFamily;
		public ulong Address;
		/// <summary>
		/// ServiceClassId must hold exactly 16 bytes when marshalled; a shorter array fails to
		/// marshal.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=0x10)]  public byte[] ServiceClassId;
		public uint Port;
	}

	internal struct RegionPair
	{
		public ServiceAddress First;
		public ServiceAddress Second;
		public int Left;
		public int Top;
	}

	/// <summary>
	/// Each bool marshals as a 4-byte Win32 BOOL and Title as a UTF-16 pointer. The IntPtr-sized
	/// fields make the layout differ between 32-bit and 64-bit processes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct DeviceSearchOptions
	{
		internal uint Size;
		internal uint Reserved;
		internal IntPtr Handle;
		[MarshalAs(UnmanagedType.LPWStr)]  internal string Title;
		internal IntPtr Parent;
		[MarshalAs(UnmanagedType.Bool)]  internal bool UseCache;
		[MarshalAs(UnmanagedType.Bool)]  internal bool ShowDialog;
		[MarshalAs(UnmanagedType.Bool)]  internal bool Cancelable;
		[MarshalAs(UnmanagedType.Bool)]  internal bool IsAsync;
		[MarshalAs(UnmanagedType.Bool)]  internal bool Silent;
		[MarshalAs(UnmanagedType.Bool)]  internal bool Verbose;
		internal SearchFilter Criteria;
		internal IntPtr Context;
		internal uint Timeout;
		internal IntPtr Callback;
	}

	/// <summary>
	/// Data marshals as 16 inline bytes, the same shape as DeviceRecord.ServiceClassId.
	/// </summary>
	internal struct ByteBuffer16
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=0x10)]  public byte[] Data;
	}
}
