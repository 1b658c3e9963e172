using System;
using System.Runtime.InteropServices;

namespace DraraVex.BlueTooth
{
	/// <summary>
	/// BLUETOOTH_DEVICE_SEARCH_PARAMS, filled by BtSearchParams.ToNative.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct BtNativeSearchParams
	{
		/// <summary>size of the structure</summary>
		internal uint jg;
		/// <summary>return authenticated devices</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool jh;
		/// <summary>return remembered devices</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool ji;
		/// <summary>return unknown devices</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool jj;
		/// <summary>return connected devices</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool jk;
		/// <summary>issue a new inquiry</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool jl;
		/// <summary>inquiry timeout in units of 1.28 seconds</summary>
		internal byte jm;
		/// <summary>radio to search on, zero for all</summary>
		internal IntPtr jn;
	}
}
