namespace DraraVex.Comm
{
	using System;

	/// <summary>
	/// A device found by a scanner: its services and a way to connect to one of them.
	/// </summary>
	public abstract class RemoteDevice
	{
		/// <summary>
		/// Asked for the PIN when the device has to be paired before a connection.
		/// </summary>
		public delegate string DevicePassword(DeviceInfo DevInfo);

		public DevicePassword OnDeviceAuthRequest;

		private DeviceInfo m_DeviceInfo;

		public DeviceInfo DeviceInfo
		{
			get { return m_DeviceInfo; }
			set { m_DeviceInfo = value; }
		}

		public string Name
		{
			get { return m_DeviceInfo.Name; }
		}

		public abstract bool IsAuthorized();
		public abstract bool IsConnected();
		public abstract ClientConnection ConnectToService(Guid ServiceID);
		public abstract ServiceInfo[] GetServiceList();
		public abstract Guid[] GetServices();
	}
}
