using System;

using DraraVex.Comm;
using DraraVex;
using System.Net.Sockets;

namespace DraraVex
{
	/// <summary>
	/// Implementiones the client connection interface on a sockets API.
	/// </summary>
	public class BTClientConnection : BTConnection, ClientConnection
	{
		private const int AF_BTH = 32;
		private const int SOCK_STREAM = 1;
		private const int BTHPROTO_RFCOMM = 3;
		private const int SD_BOTH = 2;
		private static readonly IntPtr INVALID_SOCKET = new IntPtr(-1);

		private ObexIdentity   mBtAddress;

		internal ObexIdentity BtAddress
		{
			get
			{
				return mBtAddress;
			}
			set
			{
				mBtAddress = value;
			}
		}

		public BTClientConnection () {}
		
		internal BTClientConnection (IntPtr theSock) : base(theSock) {}
		
		internal BTClientConnection (ObexIdentity BtAddress)
		{
			mBtAddress = BtAddress;
		}
		#region ClientConnection

		void ClientConnection.connect() 
		{
			isAsync = false;
			if (mSock == INVALID_SOCKET ) {
				// first time connect we need to get a socket
				mSock = WinsockNative.socket( AF_BTH, SOCK_STREAM, BTHPROTO_RFCOMM );

				if (mSock == INVALID_SOCKET)
					throw (new SocketException(WinsockNative.GetLastSocketError()));
			}

			byte[]  myb = mBtAddress.ToBytes();
			int  r = WinsockNative.connect( mSock, myb, myb.Length );
			if (r != 0) {
				// A socket whose connect failed is closed, so a retry starts on a new one.
				SocketException error = new SocketException(WinsockNative.GetLastSocketError());
				WinsockNative.closesocket( mSock );
				mSock = INVALID_SOCKET;
				throw (error);
			}
		}

		void ClientConnection.disconnect() 
		{
			if (mSock != INVALID_SOCKET ) {
				WinsockNative.shutdown(mSock, SD_BOTH );
				WinsockNative.closesocket( mSock );
				mSock = INVALID_SOCKET;
			}
		}

		#endregion //ClientConnection
	}

}
