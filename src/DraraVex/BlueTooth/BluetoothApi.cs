/*
 * Declares the Windows Bluetooth functions in irprops.cpl. SetLastError lets a caller read the
 * Win32 error after a failure. Devices are enumerated in order: BluetoothFindFirstDevice returns a
 * handle, BluetoothFindNextDevice is called with it until it returns false, then
 * BluetoothFindDeviceClose releases it. The uint results are Win32 error codes, where 0 means
 * success.
 */
using System;
using System.Runtime.InteropServices;

namespace DraraVex.BlueTooth
{
	/// <summary>
	/// Called when a device asks to be paired; the answer goes back through
	/// BluetoothSendAuthenticationResponse.
	/// </summary>
	internal delegate bool AuthenticationCallback(IntPtr param, ref BtDeviceInfoStruct info);

	/// <summary>
	/// The Windows Bluetooth API calls used by the scanner and the device.
	/// </summary>
	internal class BluetoothApi
	{
		[DllImport("irprops.cpl", SetLastError=true)]
		internal static extern IntPtr BluetoothFindFirstDevice(ref BtNativeSearchParams searchParams, ref BtDeviceInfoStruct deviceInfo);

		/// <summary>
		/// BOOL is marshalled as a 4-byte value; false ends the enumeration.
		/// </summary>
		[DllImport("irprops.cpl", SetLastError=true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool BluetoothFindNextDevice(IntPtr findHandle, ref BtDeviceInfoStruct deviceInfo);

		[DllImport("irprops.cpl", SetLastError=true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool BluetoothFindDeviceClose(IntPtr findHandle);

		[DllImport("irprops.cpl", SetLastError=true)]
		internal static extern uint BluetoothGetDeviceInfo(IntPtr radio, ref BtDeviceInfoStruct deviceInfo);

		[DllImport("irprops.cpl", SetLastError=true)]
		internal static extern uint BluetoothRemoveDevice(ref RawValue address);

		/// <summary>
		/// On input serviceCount is the capacity of services; on output it is the number of
		/// services found.
		/// </summary>
		[DllImport("irprops.cpl", SetLastError=true)]
		internal static extern uint BluetoothEnumerateInstalledServices(IntPtr radio, ref BtDeviceInfoStruct deviceInfo, ref uint serviceCount, [Out] Guid[] services);

		/// <summary>
		/// Native code keeps the callback, so the delegate must stay referenced until
		/// BluetoothUnregisterAuthentication is called.
		/// </summary>
		[DllImport("irprops.cpl", SetLastError=true)]
		internal static extern uint BluetoothRegisterForAuthentication(ref BtDeviceInfoStruct deviceInfo, ref IntPtr registration, AuthenticationCallback callback, IntPtr param);

		[DllImport("irprops.cpl", SetLastError=true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool BluetoothUnregisterAuthentication(IntPtr registration);

		/// <summary>
		/// CharSet Unicode passes the passkey as a UTF-16 string.
		/// </summary>
		[DllImport("irprops.cpl", SetLastError=true, CharSet=CharSet.Unicode)]
		internal static extern uint BluetoothSendAuthenticationResponse(IntPtr radio, ref BtDeviceInfoStruct deviceInfo, string passkey);
	}
}
