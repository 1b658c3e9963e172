/*
 * Wraps a native Winsock socket as the listening side of an RFCOMM link. bind creates the socket
 * in mSock and binds it to the address taken from an ObexIdentity, listen opens it for
 * connections, and accept wraps each new client handle in a BTClientConnection paired with the
 * peer address. Each failing native call becomes a SocketException carrying the last Winsock
 * error. bind has to run first, because the other socket methods read the mSock it sets.
 */
using System;
using System.Net.Sockets;

namespace DraraVex
{
	/// <summary>
	/// Class implementing BT device to act as a Server Device.
	/// </summary>
	public class BTServerConnection : BTConnection, DraraVex.Comm.ServerConnection
	{
		private const int AddressFamilyBluetooth = 32;
		private const int SocketTypeStream = 1;
		private const int ProtocolRfcomm = 3;
		/// <summary>
		/// This is the largest int value, and it is the backlog the parameterless listen passes on.
		/// </summary>
		private const int MaxListenBacklog = 0x7fffffff;
		private static readonly IntPtr InvalidSocketHandle = (IntPtr)(-1);

		internal void bind (ObexIdentity sockaddr)
		{
			mSock = WinsockNative.socket (AddressFamilyBluetooth, SocketTypeStream, ProtocolRfcomm);
			if (mSock == InvalidSocketHandle)
			{
				throw new SocketException(WinsockNative.GetLastSocketError());
			}
			byte[] addr = sockaddr.ToBytes();
			if (WinsockNative.bind(mSock, addr, addr.Length) !=0 ) {
				throw new SocketException(WinsockNative.GetLastSocketError());
			}
		}
		internal ObexIdentity getsockname()
		{
			// len goes in as the size of a buffer for one ObexIdentity payload, which getsockname
			// then fills.
			int len = (int)ObexIdentity.PayloadLength;
			byte[] name = new byte[len];
			if (WinsockNative.getsockname(mSock,name,ref len) != 0) {
				throw new SocketException(WinsockNative.GetLastSocketError());
			}
			return new ObexIdentity(name);

		}
		public void listen(int MaxSocks)
		{
			if (WinsockNative.listen(mSock, MaxSocks) != 0) {
				throw new SocketException(WinsockNative.GetLastSocketError());
			}
		}
		public void listen()
		{
			listen(MaxListenBacklog);
		}

		internal void SetService (IntPtr QuerySet, SendFlags Op, int Flag) 
		{
			if (WinsockNative.WSASetService (QuerySet,Op, Flag) !=0)
				throw new SocketException(WinsockNative.GetLastSocketError());
		}
		/// <summary>
		/// Accpets client connection request and creates ClientData
		/// </summary>
		/// <returns>Returns ClientData containing Client specific data.</returns>
		public BTClientData accept()
		{
			int len = (int)ObexIdentity.PayloadLength;
			byte [] buf = new byte[len];
			// The peer address is written into buf. A failed accept returns the invalid handle and
			// throws rather than returning null.
			IntPtr sock = WinsockNative.accept(mSock, buf, ref len);
			if (sock == InvalidSocketHandle)	
			{
				throw new SocketException(WinsockNative.GetLastSocketError());
			}
			else
			{
				ObexIdentity addr = new ObexIdentity(buf);
				DraraVex.Comm.ClientConnection client = new BTClientConnection(sock);
				return new BTClientData(addr, client);
			}
		}
		internal bool isReadable() 
		{
			// Set up the FdSetArray
			int nfds = 1;
			// This follows the Winsock fd_set layout: element 0 holds the socket count and the
			// handles follow, so one socket needs two slots.
			IntPtr[] readableArrayOfSockets = new IntPtr[nfds + 1];
			TimeVal tv = new TimeVal();

			readableArrayOfSockets[0] = (IntPtr)nfds;
			readableArrayOfSockets[1] = mSock;

			//Set the timeout for blocking read.
			//Note: Timeout is in microseconds.
			tv.tv_usec = recvTimeout * 1000; 

			// select returns the number of ready sockets, so true means mSock became readable
			// within the timeout. A timeout (0) or an error (-1) gives false.
			return (1 == WinsockNative.select(0, readableArrayOfSockets, null, null, ref tv));
		}

	}
}
