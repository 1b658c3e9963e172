using System;
using System.Net.Sockets;

using DraraVex.Comm;

namespace DraraVex
{
	/// <summary>
	/// Byte transport over a Bluetooth socket handle, shared by the client and the server side.
	/// A receive timeout of 0 waits for ever; any other value bounds each wait for data.
	/// </summary>
	public class BTConnection : Connection, IDisposable
	{
		protected IntPtr mSock = new IntPtr(WinsockNative.InvalidSocket);
		protected bool isAsync;
		protected int recvTimeout;

		public BTConnection()
		{
		}

		internal BTConnection(IntPtr theSock)
		{
			mSock = theSock;
		}

		#region Connection

		public int GetRecvBuffSize()
		{
			return GetOption(SocketOptionName.ReceiveBuffer);
		}

		public void SetRecvBuffSize(int bytes)
		{
			SetOption(SocketOptionName.ReceiveBuffer, bytes);
		}

		public int GetRecvTimeout()
		{
			return recvTimeout;
		}

		public void SetRecvTimeout(int ms)
		{
			recvTimeout = ms;
		}

		public int GetSendTimeout()
		{
			return GetOption(SocketOptionName.SendTimeout);
		}

		public void SetSendTimeout(int ms)
		{
			SetOption(SocketOptionName.SendTimeout, ms);
		}

		public bool IsAsync()
		{
			return isAsync;
		}

		public void UseAsync(bool bValue)
		{
			isAsync = bValue;
		}

		/// <summary>
		/// Returns what one read gives, at most the receive buffer size; null when nothing came
		/// within the receive timeout or the peer closed.
		/// </summary>
		public byte[] Recv()
		{
			if (recvTimeout > 0 && !WaitForData(recvTimeout, true))
				return null;
			byte[] buf = new byte[GetRecvBuffSize()];
			int r = WinsockNative.recv(mSock, buf, buf.Length, SocketFlags.None);
			if (r < 0)
				throw new SocketException(WinsockNative.GetLastSocketError());
			if (r == 0)
				return null;
			byte[] ret = new byte[r];
			Array.Copy(buf, 0, ret, 0, r);
			return ret;
		}

		/// <summary>
		/// Returns exactly bytes_count bytes, or null when they did not all come within the
		/// receive timeout, the peer closed first or the socket is closed.
		/// </summary>
		public byte[] Recv(uint bytes_count)
		{
			byte[] ret = new byte[bytes_count];
			byte[] chunk = new byte[bytes_count];
			int got = 0;
			while (got < bytes_count)
			{
				if (recvTimeout > 0 && !WaitForData(recvTimeout, true))
					return null;
				int r = WinsockNative.recv(mSock, chunk, (int)bytes_count - got, SocketFlags.None);
				// A closed socket reads as a peer that is gone.
				if (r <= 0)
					return null;
				Array.Copy(chunk, 0, ret, got, r);
				got += r;
			}
			return ret;
		}

		public int Send(byte[] data)
		{
			return Send(data, 0, data.Length);
		}

		public int Send(byte[] data, int offset, int len)
		{
			byte[] chunk = data;
			if (offset != 0)
			{
				chunk = new byte[len];
				Array.Copy(data, offset, chunk, 0, len);
			}
			int r = WinsockNative.send(mSock, chunk, len, SocketFlags.None);
			if (r < 0)
				throw new SocketException(WinsockNative.GetLastSocketError());
			return r;
		}

		/// <summary>
		/// Waits at most ms for the socket to become readable (forRead) or writable.
		/// </summary>
		public bool WaitForData(int ms, bool forRead)
		{
			IntPtr[] sockets = new IntPtr[2];
			sockets[0] = (IntPtr)1;
			sockets[1] = mSock;
			TimeVal tv = new TimeVal();
			tv.tv_sec = ms / 1000;
			tv.tv_usec = (ms % 1000) * 1000;
			int r;
			if (forRead)
				r = WinsockNative.select(0, sockets, null, null, ref tv);
			else
				r = WinsockNative.select(0, null, sockets, null, ref tv);
			if (r < 0)
				throw new SocketException(WinsockNative.GetLastSocketError());
			return r > 0;
		}

		#endregion //Connection

		public void Dispose()
		{
			if (mSock != new IntPtr(WinsockNative.InvalidSocket))
			{
				WinsockNative.closesocket(mSock);
				mSock = new IntPtr(WinsockNative.InvalidSocket);
			}
		}

		private int GetOption(SocketOptionName option)
		{
			int val;
			int len = 4;
			if (WinsockNative.getsockopt(mSock, SocketOptionLevel.Socket, option, out val, ref len) != 0)
				throw new SocketException(WinsockNative.GetLastSocketError());
			return val;
		}

		private void SetOption(SocketOptionName option, int val)
		{
			if (WinsockNative.setsockopt(mSock, SocketOptionLevel.Socket, option, ref val, 4) != 0)
				throw new SocketException(WinsockNative.GetLastSocketError());
		}
	}
}
