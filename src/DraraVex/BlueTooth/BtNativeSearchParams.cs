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
		internal uint dwSize;
		/// <summary>return authenticated devices</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool fReturnAuthenticated;
		/// <summary>return remembered devices</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool fReturnRemembered;
		/// <summary>return unknown devices</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool fReturnUnknown;
		/// <summary>return connected devices</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool fReturnConnected;
		/// <summary>issue a new inquiry</summary>
		[MarshalAs(UnmanagedType.Bool)]  internal bool fIssueInquiry;
		/// <summary>inquiry timeout in units of 1.28 seconds</summary>
		internal byte cTimeoutMultiplier;
		/// <summary>radio to search on, zero for all</summary>
		internal IntPtr hRadio;
	}
}
