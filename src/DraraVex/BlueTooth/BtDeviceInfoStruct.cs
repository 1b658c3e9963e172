/*
 * Sequential Unicode layout matching the native device record that the Bluetooth search and info
 * calls fill.
 */
using System;
using System.Runtime.InteropServices;

namespace DraraVex.BlueTooth
{
	/// <summary>
	/// BLUETOOTH_DEVICE_INFO: dwSize has to hold the size of the structure before a call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct BtDeviceInfoStruct
	{
		/// <summary>
		/// Set to Marshal.SizeOf of the structure, as the BtDeviceInfo constructor does.
		/// </summary>
		internal uint dwSize;
		internal RawValue Address;
		internal uint ulClassofDevice;
		[MarshalAs(UnmanagedType.Bool)]  internal bool fConnected;
		[MarshalAs(UnmanagedType.Bool)]  internal bool fRemembered;
		[MarshalAs(UnmanagedType.Bool)]  internal bool fAuthenticated;
		/// <summary>
		/// Each SystemTime is eight ushorts, 16 bytes inline.
		/// </summary>
		internal SystemTime stLastSeen;
		internal SystemTime stLastUsed;
		/// <summary>
		/// Stored inline as 248 UTF-16 characters, so a longer name is cut off.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=248)]  internal string szName;
	}

	/// <summary>
	/// SYSTEMTIME
	/// </summary>
	internal struct SystemTime
	{
		internal ushort wYear;
		internal ushort wMonth;
		internal ushort wDayOfWeek;
		internal ushort wDay;
		internal ushort wHour;
		internal ushort wMinute;
		internal ushort wSecond;
		internal ushort wMilliseconds;
	}
}
