/*
 * Contract for a disposable byte link: send and receive, receive buffer size, send and receive
 * timeouts given in ms, a switch for async mode, and WaitForData to poll for readiness.
 */
namespace DraraVex.Comm
{
	using System;

	public interface Connection : IDisposable
	{
		int GetRecvBuffSize();
		int GetRecvTimeout();
		int GetSendTimeout();
		bool IsAsync();
		byte[] Recv();
		byte[] Recv(uint bytes_count);
		int Send(byte[] data);
		int Send(byte[] data, int offset, int len);
		void SetRecvBuffSize(int bytes);
		void SetRecvTimeout(int ms);
		void SetSendTimeout(int ms);
		void UseAsync(bool bValue);
		bool WaitForData(int ms, bool forRead);
	}
}
