namespace DraraVex.Comm
{
	public abstract class DeviceScanner
	{
		private bool mReturnAuth;
		private bool mReturnRemem;
		private bool mReturnUnk;
		private bool mReturnConn;
		private double mTimeOut;
		

		public abstract RemoteDevice GetDeviceByAddress(string address);
		public abstract RemoteDevice[] GetDeviceList();
		public abstract RemoteDevice[] GetDeviceByName(string name);
		/// <summary>
		/// Gets/Sets whether GetDeviceList or GetDeviceByName calls returns authenticated devices.
		/// </summary>
		public bool ReturnAuthenticated
		{            
			get { return mReturnAuth; }
			set { mReturnAuth = value; }
		}
        /// <summary>
        /// Gets/Sets whether GetDeviceList or GetDeviceByName calls return remembered devices (not paired).
        /// </summary>
		public bool ReturnRemembered
		{
			get { return mReturnRemem; }
			set { mReturnRemem = value; }
		}
        /// <summary>
        /// Gets/Sets whether GetDeviceList or GetDeviceByName calls returns devices not yet connected to.
        /// </summary>
		public bool ReturnUnknown
		{
			get { return mReturnUnk; }
			set { mReturnUnk = value; }
		}
        /// <summary>
        /// Gets/Sets whether GetDeviceList or GetDeviceByName calls returns devices that are currently connected to.
        /// </summary>
		public bool ReturnConnected
		{
			get { return mReturnConn; }
			set { mReturnConn = value; }
		}
        /// <summary>
        /// Gets/Sets the timeout to be used by GetDeviceList or GetDeviceByName.
        /// </summary>
		public double SearchTimeOut
		{
			get { return mTimeOut; }
			set { mTimeOut = value; }
		}
	}
}
