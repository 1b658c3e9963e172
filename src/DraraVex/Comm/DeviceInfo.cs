namespace DraraVex.Comm
{
	using System;

	/// <summary>
	/// What is known of a remote device: its name and its address as a decimal number string.
	/// </summary>
	public class DeviceInfo
	{
		protected string m_Name;
		protected string m_Address;

		public string Name
		{
			get { return m_Name; }
		}

		public string Address
		{
			get { return m_Address; }
		}
	}
}
