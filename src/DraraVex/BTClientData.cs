using System;

using DraraVex.Comm;

namespace DraraVex
{
	/// <summary>
	/// A client accepted by a BTServer: its address and the connection to talk to it.
	/// </summary>
	public class BTClientData
	{
		private ObexIdentity m_Address;
		private ClientConnection m_ClientSocket;

		internal BTClientData(ObexIdentity Address, ClientConnection ClientSocket)
		{
			m_Address = Address;
			m_ClientSocket = ClientSocket;
		}

		/// <summary>
		/// The connection to the accepted client.
		/// </summary>
		public ClientConnection ClientSocket
		{
			get { return m_ClientSocket; }
		}
	}
}
