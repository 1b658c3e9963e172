namespace DraraVex
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// WSADATA as WSAStartup fills it on a 64-bit system.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
	internal struct WsaData
	{
		internal short wVersion;
		internal short wHighVersion;
		internal short iMaxSockets;
		internal short iMaxUdpDg;
		internal IntPtr lpVendorInfo;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=257)]  internal string szDescription;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=129)]  internal string szSystemStatus;
	}

	/// <summary>
	/// WSAQUERYSET: a service lookup query, a lookup result and a service registration.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	internal struct ServiceQueryStruct
	{
		internal int dwSize;
		[MarshalAs(UnmanagedType.LPWStr)]  internal string lpszServiceInstanceName;
		internal IntPtr lpServiceClassId;
		internal IntPtr lpVersion;
		internal IntPtr lpszComment;
		internal int dwNameSpace;
		internal IntPtr lpNSProviderId;
		[MarshalAs(UnmanagedType.LPWStr)]  internal string lpszContext;
		internal int dwNumberOfProtocols;
		internal IntPtr lpafpProtocols;
		internal IntPtr lpszQueryString;
		internal int dwNumberOfCsAddrs;
		internal IntPtr lpcsaBuffer;
		internal int dwOutputFlags;
		internal IntPtr lpBlob;
	}

	/// <summary>
	/// BLOB: a byte count and the bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct SdpRecordStruct
	{
		internal uint cbSize;
		internal IntPtr pBlobData;
	}

	/// <summary>
	/// BTH_SET_SERVICE without its record bytes, which follow at Marshal.SizeOf of this header.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeBlobHeader
	{
		internal IntPtr pSdpVersion;
		internal IntPtr pRecordHandle;
		internal uint fCodService;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=5)]  internal uint[] Reserved;
		internal uint ulRecordLength;
	}

	internal enum SendFlags
	{
		SERVICE_REGISTER = 0
	}

	/// <summary>
	/// timeval: seconds and microseconds, both 32-bit.
	/// </summary>
	internal struct TimeVal
	{
		internal int tv_sec;
		internal int tv_usec;
	}

	internal struct SocketAddress
	{
	}

	internal struct ServiceAddress
	{
	}

	internal struct SearchFilter
	{
	}
}
