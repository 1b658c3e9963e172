namespace DraraVex
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Sequential Unicode layout, so Name is marshalled as a pointer to a null-terminated UTF-16
	/// string after the 32-bit Flags field.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct NativeStringRecord
	{
		internal uint Flags;
		[MarshalAs(UnmanagedType.LPWStr)]  internal string Name;
	}

	internal enum AccessFlags
	{
		Bit0 = 1,
		Bit1 = 2,
		Bit2 = 4,
		Bit3 = 8,
		Bit4 = 0x10,
		Bit5 = 0x20,
		Bit6 = 0x40,
		Bit7 = 0x80,
		Bit8 = 0x100,
		Bit9 = 0x200,
		Bit10 = 0x400,
		Bit11 = 0x800,
		/// <summary>
		/// Despite its name this mask covers Bit4 through Bit11 (0xff0), not the low nibble; it
		/// overlaps those single-bit members.
		/// </summary>
		LowNibbleMask = 0xff0,
		HighBit = 0x8000,
		Bit12 = 0x1000,
		Bit13 = 0x2000
	}

	internal struct EndpointPair
	{
		public SocketAddress First;
		public SocketAddress Second;
		public int Width;
		public int Height;
	}

	/// <summary>
	/// Explicit layout lets other fields be overlaid at offset 0 alongside the 64-bit Value.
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
	/// Pack=1 removes padding, so Address follows Kind directly at offset 2 and the record is
	/// 2+8+16+4 = 30 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	internal struct DeviceRecord
	{
		public ushort Kind;
		public ulong Address;
		/// <summary>
		/// Data must hold exactly 16 bytes when marshalled; a shorter array fails to marshal.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=0x10)]  public byte[] Data;
		public uint Size;
	}

	internal struct RegionPair
	{
		public ServiceAddress First;
		public ServiceAddress Second;
		public int Left;
		public int Top;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct DeviceSearchOptions
	{
		/// <summary>
		/// Size is a 32-bit field, presumably set to the marshalled struct size before the call.
		/// </summary>
		internal uint Size;
		internal uint Reserved;
		internal IntPtr Handle;
		[MarshalAs(UnmanagedType.LPWStr)]  internal string Title;
		internal IntPtr Parent;
		/// <summary>
		/// Each Bool field marshals as a 4-byte Win32 BOOL, not a 1-byte C# bool.
		/// </summary>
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

	internal struct ByteBuffer16
	{
		/// <summary>
		/// Fixed 16-byte inline array; callers must allocate exactly 16 elements.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=0x10)]  public byte[] Data;
	}
}
