using System;
using System.Runtime.InteropServices;
using System.Text;

using DraraVex.Comm;

namespace DraraVex.BlueTooth
{
	/// <summary>
	/// A Bluetooth device as the stack describes it; Address is its 48-bit address in decimal.
	/// </summary>
	public class BtDeviceInfo : DeviceInfo
	{
		private BtDeviceInfoStruct m_Info;

		public BtDeviceInfo()
		{
			m_Info = new BtDeviceInfoStruct();
			m_Info.dwSize = (uint) Marshal.SizeOf(m_Info);
		}

		internal BtDeviceInfo(BtDeviceInfoStruct Info)
		{
			m_Info = Info;
			m_Name = Info.szName;
			m_Address = Info.Address.Value.ToString();
		}

		public bool IsAuthenticated
		{
			get { return m_Info.fAuthenticated; }
		}

		public bool IsConnected
		{
			get { return m_Info.fConnected; }
		}

		internal ulong BtAddress
		{
			get { return m_Info.Address.Value; }
		}

		/// <summary>
		/// The address as the stack writes it, "(00:11:22:33:44:55)"; a service lookup takes it
		/// as its context.
		/// </summary>
		internal string GetAddressString()
		{
			DeviceRecord addr = new DeviceRecord();
			addr.AddressFamily = WinsockNative.AfBluetooth;
			addr.Address = m_Info.Address.Value;
			addr.ServiceClassId = new byte[16];
			StringBuilder str = new StringBuilder(64);
			int len = str.Capacity;
			if (WinsockNative.WSAAddressToString(ref addr, Marshal.SizeOf(addr), IntPtr.Zero, str, ref len) != 0)
				throw new System.Net.Sockets.SocketException(WinsockNative.GetLastSocketError());
			return str.ToString();
		}

		/// <summary>
		/// The structure a device search fills, with its size set.
		/// </summary>
		internal BtDeviceInfoStruct ToNative()
		{
			return m_Info;
		}
	}
}
